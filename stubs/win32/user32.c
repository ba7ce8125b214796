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

/* DSLib's window helpers (GUtilCtrl, ZenraraTaskbarNotifier). Mono's windows are not user32
   windows, so these answer as a desktop without a taskbar or system menus: nothing flashes,
   there is no system menu to change, and a window shown this way stays as it is. */
int32_t FlashWindow(void *hWnd, int32_t bInvert)
{
    return 0;
}

intptr_t GetSystemMenu(int32_t hWnd, int32_t bRevert)
{
    return 0;
}

intptr_t GetMenuItemCount(int32_t hMenu)
{
    return -1;
}

intptr_t EnableMenuItem(int32_t hMenu, int32_t uIDEnableItem, int64_t uEnable)
{
    return -1;
}

intptr_t DrawMenuBar(int32_t hWnd)
{
    return 0;
}

int32_t ShowWindow(void *hWnd, int32_t nCmdShow)
{
    return 0;
}

/* 019 DSUI: its start declares the process DPI-aware; there is no scaling to set here. */
/* 003 DSAgent: its start path. The process asks to be DPI aware; its message thread's queue,
   which no window of this desktop ever posts to, answers WM_QUIT (GetMessage 0: the thread
   ends; a call blocked in here would also keep Mono from ending the process); its global
   keyboard and mouse hooks are accepted and never called (there is no keyboard or mouse input
   to report); the desktop has no top-level windows to enumerate. */
int32_t SetProcessDPIAware(void)
{
    return 1;
}

int32_t GetMessage(void *lpMsg, void *hWnd, uint32_t wMsgFilterMin, uint32_t wMsgFilterMax)
{
    return 0;
}

int32_t TranslateMessage(const void *lpMsg)
{
    return 0;
}

intptr_t DispatchMessage(const void *lpMsg)
{
    return 0;
}

void *SetWindowsHookEx(int32_t idHook, void *lpfn, void *hmod, uint32_t dwThreadId)
{
    static intptr_t next = 0x100;
    return (void *)(next++);
}

int32_t UnhookWindowsHookEx(void *hhk)
{
    return 1;
}

intptr_t CallNextHookEx(void *hhk, int32_t nCode, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

int32_t EnumWindows(void *lpEnumFunc, intptr_t lParam)
{
    return 1;
}

/* 019 DSUI, login and session jobs: the server-event history window (DSLib FormFlashCtrl) asks
   for the foreground window and flashes its own taskbar button. Mono's windows are not user32
   windows and there is no taskbar: no user32 window is in the foreground, and nothing flashes
   (FlashWindowEx answers "was not active", as for a window that never flashed). */
void *GetForegroundWindow(void)
{
    return NULL;
}

int32_t FlashWindowEx(void *pfwi)
{
    return 0;
}
