/* Plain stand-in for Windows' mapi32.dll (the Simple MAPI stub library that hands mail to the
   desktop's default mail program), for DSUI: MAPISendMail, which opens the mail program's
   window for a message. This machine has no mail program registered, so the stub library has
   nothing to route the call to and fails with MAPI_E_FAILURE; no window opens.
   Built into out/libmapi32.so. */
#include <stdint.h>

#define MAPI_E_FAILURE 2

uint32_t MAPISendMail(void *lhSession, void *ulUIParam, void *lpMessage, uint32_t flFlags, uint32_t ulReserved)
{
    return MAPI_E_FAILURE;
}
