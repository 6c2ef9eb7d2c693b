/* Stand-in for the INI-file calls Sitef imports from the Windows kernel32 library, which Mono
   lacks (OnlinePayment.dll.config maps kernel32.dll to this libKernel32.so). It really writes the
   INI file; a '\' in a path is a folder separator. */
#include <errno.h>
#include "ini.h"

static unsigned last_error;

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    if (ini_set(file, section, key, value)) return 1;
    last_error = errno;
    return 0;
}

unsigned GetLastError(void)
{
    return last_error;
}

unsigned FormatMessage(unsigned flags, void *source, unsigned id, unsigned language, char *buffer, unsigned size, char **arguments)
{
    snprintf(buffer, size, "%s", strerror(id));
    return strlen(buffer);
}
