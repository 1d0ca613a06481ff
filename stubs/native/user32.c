/* Stand-in for the user32 call of setup.exe on Linux: SendMessage has no window to reach and
   returns 0 (BufferedTreeView's double-buffer style). */
#include <stdint.h>

intptr_t SendMessage(void *window, int message, intptr_t wParam, intptr_t lParam) { return 0; }
