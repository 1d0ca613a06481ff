/*
 * Turns on native double buffering for a tree view each time its window handle is created.
 */
using System;
using System.Windows.Forms;

namespace MainProg
{
    class BufferedTreeView : TreeView
    {
        const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
        const int TVM_GETEXTENDEDSTYLE = 0x1100 + 45;

        const int TVS_EX_DOUBLEBUFFER = 0x0004;

        protected override void OnHandleCreated(EventArgs e)
        {
            // wParam is the mask and lParam the new bits, so only the double-buffer style changes
            // and other extended styles are left alone.
            NativeMethods.SendMessage(
                Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER,
                (IntPtr)TVS_EX_DOUBLEBUFFER);

            base.OnHandleCreated(e);

        }
    }
}
