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

/* ---------- 027 LorviTo: its context menu ---------- */

#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;

/* Menus are kept as lists of items; a menu's handle is its number (1, 2, ...). Explorer builds a
   popup menu, the extension inserts its items into it, and Explorer reads them back by position. */
#define MF_BYPOSITION 0x00000400
#define MF_POPUP 0x00000010

typedef struct
{
    uint32_t flags;
    uintptr_t id;
    WCHAR *text;
} MenuItem;

typedef struct
{
    int used;
    MenuItem *items;
    uint32_t count;
} Menu;

static Menu *menus;
static int menuCount;

static Menu *menu_of(void *hMenu)
{
    intptr_t h = (intptr_t)hMenu;
    return (h >= 1 && h <= menuCount && menus[h - 1].used) ? &menus[h - 1] : NULL;
}

static int item_at(Menu *m, uint32_t item, uint32_t flags)
{
    if (flags & MF_BYPOSITION)
        return item < m->count ? (int)item : -1;
    for (uint32_t i = 0; i < m->count; i++)
        if (!(m->items[i].flags & MF_POPUP) && m->items[i].id == item)
            return (int)i;
    return -1;
}

void *CreatePopupMenu(void)
{
    menus = realloc(menus, (menuCount + 1) * sizeof(Menu));
    menus[menuCount].used = 1;
    menus[menuCount].items = NULL;
    menus[menuCount].count = 0;
    menuCount++;
    return (void *)(intptr_t)menuCount;
}

int32_t DestroyMenu(void *hMenu)
{
    Menu *m = menu_of(hMenu);
    if (m == NULL)
        return 0;
    for (uint32_t i = 0; i < m->count; i++)
    {
        if (m->items[i].flags & MF_POPUP)
            DestroyMenu((void *)m->items[i].id);
        free(m->items[i].text);
    }
    free(m->items);
    m->used = 0;
    return 1;
}

/* Inserts before the item at uPosition (by position or by command id), or at the end when
   there is none there. */
int32_t InsertMenuW(void *hMenu, uint32_t uPosition, uint32_t uFlags, uintptr_t uIDNewItem, const WCHAR *lpNewItem)
{
    Menu *m = menu_of(hMenu);
    if (m == NULL)
        return 0;
    int at = item_at(m, uPosition, uFlags);
    if (at < 0)
        at = (int)m->count;
    m->items = realloc(m->items, (m->count + 1) * sizeof(MenuItem));
    memmove(&m->items[at + 1], &m->items[at], (m->count - at) * sizeof(MenuItem));
    MenuItem *it = &m->items[at];
    it->flags = uFlags & ~MF_BYPOSITION;
    it->id = uIDNewItem;
    it->text = NULL;
    if (lpNewItem != NULL)
    {
        size_t n = 0;
        while (lpNewItem[n] != 0)
            n++;
        it->text = malloc((n + 1) * sizeof(WCHAR));
        memcpy(it->text, lpNewItem, (n + 1) * sizeof(WCHAR));
    }
    m->count++;
    return 1;
}

/* The item's flags (a popup's item count in the high byte), or -1 when there is no such item. */
uint32_t GetMenuState(void *hMenu, uint32_t uId, uint32_t uFlags)
{
    Menu *m = menu_of(hMenu);
    int at = m ? item_at(m, uId, uFlags) : -1;
    if (at < 0)
        return (uint32_t)-1;
    MenuItem *it = &m->items[at];
    if (it->flags & MF_POPUP)
    {
        Menu *sub = menu_of((void *)it->id);
        return (it->flags & 0xFF) | ((sub ? sub->count : 0) << 8);
    }
    return it->flags;
}

/* The item's command id; -1 for a popup, a separator or no item. */
uint32_t GetMenuItemID(void *hMenu, int32_t nPos)
{
    Menu *m = menu_of(hMenu);
    if (m == NULL || nPos < 0 || (uint32_t)nPos >= m->count || (m->items[nPos].flags & MF_POPUP) || m->items[nPos].text == NULL)
        return (uint32_t)-1;
    return (uint32_t)m->items[nPos].id;
}

void *GetSubMenu(void *hMenu, int32_t nPos)
{
    Menu *m = menu_of(hMenu);
    if (m == NULL || nPos < 0 || (uint32_t)nPos >= m->count || !(m->items[nPos].flags & MF_POPUP))
        return NULL;
    return (void *)m->items[nPos].id;
}

/* Copies the item's text (cut to cchMax - 1 characters); returns its length, 0 for none. */
int32_t GetMenuStringW(void *hMenu, uint32_t uIDItem, WCHAR *lpString, int32_t cchMax, uint32_t flags)
{
    Menu *m = menu_of(hMenu);
    int at = m ? item_at(m, uIDItem, flags) : -1;
    if (at < 0 || m->items[at].text == NULL)
    {
        if (lpString != NULL && cchMax > 0)
            lpString[0] = 0;
        return 0;
    }
    const WCHAR *t = m->items[at].text;
    int32_t n = 0;
    while (t[n] != 0)
        n++;
    if (lpString == NULL || cchMax <= 0)
        return n;
    int32_t c = n < cchMax - 1 ? n : cchMax - 1;
    memcpy(lpString, t, c * sizeof(WCHAR));
    lpString[c] = 0;
    return c;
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
