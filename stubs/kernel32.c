/* Stand-in for the Windows API (kernel32.dll) under Mono: SetEnvironmentVariable only. */
#include <stdlib.h>

int SetEnvironmentVariable(const char *name, const char *value)
{
    return setenv(name, value, 1) == 0;
}
