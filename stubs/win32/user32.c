/* Plain stand-in for Windows' user32.dll: the window-lookup entry points that the project's
   programs call, answering as a desktop that has no such window. Built into out/libuser32.so. */
#include <stddef.h>
#include <stdint.h>

void *FindWindow(const void *lpClassName, const void *lpWindowName)
{
    return NULL;
}

void *FindWindowEx(void *hwndParent, void *hwndChildAfter, const void *lpszClass, const void *lpszWindow)
{
    return NULL;
}

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *lpdwProcessId)
{
    if (lpdwProcessId != NULL)
        *lpdwProcessId = 0;
    return 0;
}
