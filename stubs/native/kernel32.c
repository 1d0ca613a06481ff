/* Stand-in for the kernel32 calls of setup.exe on Linux: AttachConsole, and a process snapshot
   read from /proc for CreateToolhelp32Snapshot, Process32First, Process32Next and CloseHandle. */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    uint32_t dwSize, cntUsage, th32ProcessID;
    uintptr_t th32DefaultHeapID;
    uint32_t th32ModuleID, cntThreads, th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[260];
} PROCESSENTRY32;

typedef struct {
    int count, next;
    PROCESSENTRY32 *entries;
} Snapshot;

/* The process keeps the console it was started from. */
int AttachConsole(int processId) { return 1; }

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t processId)
{
    Snapshot *snapshot = calloc(1, sizeof(Snapshot));
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    while (proc && (entry = readdir(proc)) != NULL) {
        char path[300], line[512];
        if (!isdigit((unsigned char)entry->d_name[0]))
            continue;
        snprintf(path, sizeof path, "/proc/%s/status", entry->d_name);
        FILE *status = fopen(path, "r");
        if (!status)
            continue;
        PROCESSENTRY32 process = { sizeof(PROCESSENTRY32) };
        process.th32ProcessID = (uint32_t)atoi(entry->d_name);
        while (fgets(line, sizeof line, status)) {
            if (strncmp(line, "Name:", 5) == 0)
                sscanf(line + 5, " %259[^\n]", process.szExeFile);
            else if (strncmp(line, "PPid:", 5) == 0)
                process.th32ParentProcessID = (uint32_t)atoi(line + 5);
            else if (strncmp(line, "Threads:", 8) == 0)
                process.cntThreads = (uint32_t)atoi(line + 8);
        }
        fclose(status);
        snapshot->entries = realloc(snapshot->entries, (snapshot->count + 1) * sizeof(PROCESSENTRY32));
        snapshot->entries[snapshot->count++] = process;
    }
    if (proc)
        closedir(proc);
    return snapshot;
}

int Process32Next(void *handle, PROCESSENTRY32 *process)
{
    Snapshot *snapshot = handle;
    if (snapshot->next >= snapshot->count)
        return 0;
    *process = snapshot->entries[snapshot->next++];
    return 1;
}

int Process32First(void *handle, PROCESSENTRY32 *process)
{
    ((Snapshot *)handle)->next = 0;
    return Process32Next(handle, process);
}

int CloseHandle(void *handle)
{
    Snapshot *snapshot = handle;
    free(snapshot->entries);
    free(snapshot);
    return 1;
}
