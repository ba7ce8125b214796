/* Plain stand-in for Windows' mpr.dll (network connections), for DSUI: WNetGetConnection,
   the share a mapped drive letter stands for. This machine maps no drive letters to network
   shares, so every drive answers ERROR_NOT_CONNECTED with an empty name.
   Built into out/libmpr.so. */
#include <stdint.h>
#include <stddef.h>

#define ERROR_NOT_CONNECTED 2250

uint32_t WNetGetConnection(const void *lpLocalName, void *lpRemoteName, int32_t *lpnLength)
{
    if (lpRemoteName != NULL && lpnLength != NULL && *lpnLength > 0)
        *(char *)lpRemoteName = 0;
    return ERROR_NOT_CONNECTED;
}

/* The wide-character name, for declarations that pass UTF-16 strings. */
uint32_t WNetGetConnectionW(const void *lpLocalName, void *lpRemoteName, int32_t *lpnLength)
{
    if (lpRemoteName != NULL && lpnLength != NULL && *lpnLength > 0)
        *(uint16_t *)lpRemoteName = 0;
    return ERROR_NOT_CONNECTED;
}
