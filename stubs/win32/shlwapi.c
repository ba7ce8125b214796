/* Plain stand-in for Windows' shlwapi.dll: the path tests that the project's programs call,
   working on the path text as Windows does. Mono passes the string as UTF-8. Built into
   out/libshlwapi.so. */
#include <stdint.h>

/* DSDeployService (WJIPMgr) and DSShared: a UNC path ("\\server\share", also written
   with slashes) is on the network; this machine maps no network drives. */
int32_t PathIsNetworkPath(const char *pszPath)
{
    if (pszPath == 0)
        return 0;
    return (pszPath[0] == '\\' || pszPath[0] == '/') && pszPath[1] == pszPath[0]
        && pszPath[2] != '\0' && pszPath[2] != '\\' && pszPath[2] != '/';
}
