/* Stand-in for the two Windows kernel32 entries that the program calls on its start path, for
   running under Mono on Linux. src/App.config maps them here. */
#include <stdio.h>

int IsDebuggerPresent(void)
{
    return 0;
}

void OutputDebugString(const char *message)
{
    fprintf(stderr, "%s\n", message ? message : "");
}
