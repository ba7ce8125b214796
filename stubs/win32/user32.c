/* Plain stand-in for Windows' user32.dll: the window entry points that the project's programs
   call, over the desktop's windows (the section "the desktop's windows" below). Built into
   out/libuser32.so. */
#include <stddef.h>
#include <stdint.h>

/* DSAgent: a window of the desktop's X display answers its process (see the section "the
   desktop's windows" below); no window, 0. */
static uint32_t desktop_window_pid(void *hWnd);

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *lpdwProcessId)
{
    uint32_t pid = desktop_window_pid(hWnd);
    if (lpdwProcessId != NULL)
        *lpdwProcessId = pid;
    return pid;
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

intptr_t EnableMenuItem(int32_t hMenu, int32_t uIDEnableItem, uint32_t uEnable)
{
    return -1;
}

intptr_t DrawMenuBar(int32_t hWnd)
{
    return 0;
}

/* DSAgent: a window of the desktop's X display is shown or hidden (see the section "the
   desktop's windows" below); any other handle, nothing. */
static int32_t desktop_show_window(void *hWnd, int32_t nCmdShow);

int32_t ShowWindow(void *hWnd, int32_t nCmdShow)
{
    return desktop_show_window(hWnd, nCmdShow);
}

/* DSUI: its start declares the process DPI-aware; there is no scaling to set here. */
/* DSAgent: its start path. The process asks to be DPI aware; its message thread's queue,
   which no window of this desktop ever posts to, answers WM_QUIT (GetMessage 0: the thread
   ends; a call blocked in here would also keep Mono from ending the process); its global
   keyboard and mouse hooks are accepted and never called (there is no keyboard or mouse input
   to report); the desktop's top-level windows are enumerated as the section "the desktop's
   windows" below finds them. */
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

static int32_t desktop_enum_windows(void *lpEnumFunc, intptr_t lParam);

int32_t EnumWindows(void *lpEnumFunc, intptr_t lParam)
{
    return desktop_enum_windows(lpEnumFunc, lParam);
}

/* ---------- LorviTo: its context menu ---------- */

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

/* ---------- DSAgent: the desktop's windows ---------- */

/* DSAgent's screen watermark scans the desktop's windows (which belong to which process, where
   they are, which is in front) and puts its watermark on a layered window over them. Here the
   desktop is the X display the process runs on ($DISPLAY, e.g. Xvfb): a window handle is an X
   window id (as Mono's own window handles are), the top-level windows are the root window's
   children, top first, a window's process is its _NET_WM_PID (the window's, or its nearest
   ancestor's), its class WM_CLASS, its text _NET_WM_NAME or WM_NAME, its rectangle its place on
   the root window, and the foreground window the focused top-level window or, with no window
   manager to give the focus, the topmost mapped one. One monitor: the root window. A layered
   window's bitmap (a GDI+ bitmap selected into a DC of the gdi32 stand-in, as Mono's
   Bitmap.GetHbitmap makes it) is kept as the window's X background, and the window is shaped to the
   bitmap's non-transparent pixels, so what lies under the rest shows through (no compositing: a
   half-transparent pixel is drawn as its colour). Without a display every call answers as an
   empty desktop. ShowWindow maps and unmaps such windows, SetWindowPos moves and raises
   them. libX11 and libXext are loaded when first needed. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>

typedef unsigned long XID;
typedef XID XWindow;
typedef unsigned long XAtom;
typedef struct {
    int x, y, width, height, border_width, depth;
    void *visual;
    XWindow root;
    int klass, bit_gravity, win_gravity, backing_store;
    unsigned long backing_planes, backing_pixel;
    int save_under;
    XID colormap;
    int map_installed, map_state;
    long all_event_masks, your_event_mask, do_not_propagate_mask;
    int override_redirect;
    void *screen;
} XWinAttrs;
typedef struct {
    int type;
    void *display;
    XID resourceid;
    unsigned long serial;
    unsigned char error_code, request_code, minor_code;
} XErrEvent;
typedef struct { short x, y; unsigned short width, height; } XRect;
typedef int (*XErrHandler)(void *, XErrEvent *);

static struct {
    void *(*OpenDisplay)(const char *);
    int (*InitThreads)(void);
    int (*DefaultScreen)(void *);
    XWindow (*RootWindow)(void *, int);
    int (*DisplayWidth)(void *, int);
    int (*DisplayHeight)(void *, int);
    void *(*DefaultVisual)(void *, int);
    int (*DefaultDepth)(void *, int);
    int (*QueryTree)(void *, XWindow, XWindow *, XWindow *, XWindow **, unsigned int *);
    int (*GetWindowAttributes)(void *, XWindow, XWinAttrs *);
    int (*TranslateCoordinates)(void *, XWindow, XWindow, int, int, int *, int *, XWindow *);
    XAtom (*InternAtom)(void *, const char *, int);
    int (*GetWindowProperty)(void *, XWindow, XAtom, long, long, int, XAtom, XAtom *, int *, unsigned long *, unsigned long *, unsigned char **);
    int (*GetInputFocus)(void *, XWindow *, int *);
    int (*Free)(void *);
    int (*Sync)(void *, int);
    int (*Flush)(void *);
    XErrHandler (*SetErrorHandler)(XErrHandler);
    void *(*CreateImage)(void *, void *, unsigned int, int, int, char *, unsigned int, unsigned int, int, int);
    int (*DestroyImage)(void *);
    void *(*CreateGC)(void *, XID, unsigned long, void *);
    int (*FreeGC)(void *, void *);
    int (*PutImage)(void *, XID, void *, void *, int, int, int, int, unsigned int, unsigned int);
    int (*MoveResizeWindow)(void *, XWindow, int, int, unsigned int, unsigned int);
    int (*MapRaised)(void *, XWindow);
    int (*RaiseWindow)(void *, XWindow);
    int (*MapWindow)(void *, XWindow);
    int (*UnmapWindow)(void *, XWindow);
    void (*ShapeCombineRectangles)(void *, XWindow, int, int, int, XRect *, int, int, int);
    XID (*CreatePixmap)(void *, XID, unsigned int, unsigned int, unsigned int);
    int (*FreePixmap)(void *, XID);
    int (*SetWindowBackgroundPixmap)(void *, XWindow, XID);
    int (*ClearWindow)(void *, XWindow);
} X;

static void *dpy;
static int screen_no;
static XWindow root_window;
static XErrHandler previous_error_handler;
static pthread_mutex_t desktop_lock = PTHREAD_MUTEX_INITIALIZER;

/* X errors of this connection (a window that went away between two calls) are ignored; those of
   the process's other connections go to the handler that was there before. */
static int desktop_error(void *d, XErrEvent *e)
{
    if (d == dpy)
        return 0;
    return previous_error_handler != NULL ? previous_error_handler(d, e) : 0;
}

#define XSYM(lib, name) (*(void **)(&X.name) = dlsym(lib, "X" #name))

/* The display, or NULL when the process has none; under the lock. */
static void *desktop(void)
{
    static int tried = 0;
    if (tried)
        return dpy;
    tried = 1;
    if (getenv("DISPLAY") == NULL)
        return NULL;
    void *lib = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
    void *ext = dlopen("libXext.so.6", RTLD_NOW | RTLD_GLOBAL);
    if (lib == NULL)
        return NULL;
    XSYM(lib, OpenDisplay); XSYM(lib, InitThreads); XSYM(lib, DefaultScreen); XSYM(lib, RootWindow);
    XSYM(lib, DisplayWidth); XSYM(lib, DisplayHeight); XSYM(lib, DefaultVisual); XSYM(lib, DefaultDepth);
    XSYM(lib, QueryTree); XSYM(lib, GetWindowAttributes); XSYM(lib, TranslateCoordinates); XSYM(lib, InternAtom);
    XSYM(lib, GetWindowProperty); XSYM(lib, GetInputFocus); XSYM(lib, Free); XSYM(lib, Sync); XSYM(lib, Flush);
    XSYM(lib, SetErrorHandler); XSYM(lib, CreateImage); XSYM(lib, DestroyImage); XSYM(lib, CreateGC);
    XSYM(lib, FreeGC); XSYM(lib, PutImage); XSYM(lib, MoveResizeWindow); XSYM(lib, MapRaised); XSYM(lib, RaiseWindow);
    XSYM(lib, MapWindow); XSYM(lib, UnmapWindow); XSYM(lib, CreatePixmap); XSYM(lib, FreePixmap);
    XSYM(lib, SetWindowBackgroundPixmap); XSYM(lib, ClearWindow);
    if (ext != NULL)
        XSYM(ext, ShapeCombineRectangles);
    if (X.OpenDisplay == NULL || X.QueryTree == NULL || X.GetWindowAttributes == NULL)
        return NULL;
    void *d = X.OpenDisplay(NULL);
    if (d == NULL)
        return NULL;
    screen_no = X.DefaultScreen(d);
    root_window = X.RootWindow(d, screen_no);
    dpy = d;
    previous_error_handler = X.SetErrorHandler(desktop_error);
    return dpy;
}

/* The top-level windows, top first (the caller frees the list). */
static XWindow *top_levels(unsigned int *count)
{
    XWindow r, p, *children = NULL;
    *count = 0;
    if (!X.QueryTree(dpy, root_window, &r, &p, &children, count) || children == NULL)
        return NULL;
    XWindow *list = malloc(*count * sizeof(XWindow));
    for (unsigned int i = 0; i < *count; i++)
        list[i] = children[*count - 1 - i];
    X.Free(children);
    return list;
}

static XWindow parent_of(XWindow w)
{
    XWindow r = 0, p = 0, *children = NULL;
    unsigned int n = 0;
    if (w == 0 || w == root_window || !X.QueryTree(dpy, w, &r, &p, &children, &n))
        return 0;
    if (children != NULL)
        X.Free(children);
    return p;
}

static XWindow top_level_of(XWindow w)
{
    for (XWindow p = parent_of(w); p != 0 && p != root_window; p = parent_of(w))
        w = p;
    return w;
}

static int is_window(XWindow w)
{
    XWinAttrs a;
    return w != 0 && X.GetWindowAttributes(dpy, w, &a) != 0;
}

/* A property's value (the caller frees it), NULL when the window has none. */
static unsigned char *property(XWindow w, const char *name, unsigned long *items)
{
    XAtom type;
    int format;
    unsigned long n = 0, after;
    unsigned char *data = NULL;
    if (X.GetWindowProperty(dpy, w, X.InternAtom(dpy, name, 0), 0, 1 << 16, 0, 0 /* AnyPropertyType */,
            &type, &format, &n, &after, &data) != 0 || data == NULL || n == 0)
    {
        if (data != NULL)
            X.Free(data);
        return NULL;
    }
    if (items != NULL)
        *items = n;
    return data;
}

static uint32_t desktop_window_pid(void *hWnd)
{
    uint32_t pid = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL)
    {
        for (XWindow w = (XWindow)hWnd; w != 0 && w != root_window && pid == 0; w = parent_of(w))
        {
            unsigned char *data = property(w, "_NET_WM_PID", NULL);
            if (data != NULL)
            {
                pid = (uint32_t)*(unsigned long *)data;
                X.Free(data);
            }
        }
    }
    pthread_mutex_unlock(&desktop_lock);
    return pid;
}

typedef int32_t (*WindowCallback)(intptr_t hwnd, intptr_t lParam);

static int32_t desktop_enum_windows(void *lpEnumFunc, intptr_t lParam)
{
    unsigned int n = 0;
    XWindow *list = NULL;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL)
        list = top_levels(&n);
    pthread_mutex_unlock(&desktop_lock);
    for (unsigned int i = 0; i < n; i++)
        if (!((WindowCallback)lpEnumFunc)((intptr_t)list[i], lParam))
            break;
    free(list);
    return 1;
}

static void add_descendants(XWindow w, XWindow **list, unsigned int *count)
{
    XWindow r, p, *children = NULL;
    unsigned int n = 0;
    if (!X.QueryTree(dpy, w, &r, &p, &children, &n) || children == NULL)
        return;
    for (unsigned int i = n; i-- > 0;)
    {
        *list = realloc(*list, (*count + 1) * sizeof(XWindow));
        (*list)[(*count)++] = children[i];
        add_descendants(children[i], list, count);
    }
    X.Free(children);
}

int32_t EnumChildWindows(void *hWndParent, void *lpEnumFunc, intptr_t lParam)
{
    unsigned int n = 0;
    XWindow *list = NULL;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL && hWndParent != NULL)
        add_descendants((XWindow)hWndParent, &list, &n);
    pthread_mutex_unlock(&desktop_lock);
    for (unsigned int i = 0; i < n; i++)
        if (!((WindowCallback)lpEnumFunc)((intptr_t)list[i], lParam))
            break;
    free(list);
    return 1;
}

static int32_t copy_text(const char *text, char *buf, int32_t max)
{
    int32_t n = 0;
    if (buf == NULL || max <= 0)
        return 0;
    if (text != NULL)
        for (; text[n] != 0 && n < max - 1; n++)
            buf[n] = text[n];
    buf[n] = 0;
    return n;
}

/* WM_CLASS's class part (the second string). */
int32_t GetClassName(void *hWnd, char *lpClassName, int32_t nMaxCount)
{
    int32_t n = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL)
    {
        unsigned long len = 0;
        unsigned char *data = property((XWindow)hWnd, "WM_CLASS", &len);
        if (data != NULL)
        {
            size_t first = strnlen((char *)data, len);
            n = copy_text(first + 1 < len ? (char *)data + first + 1 : (char *)data, lpClassName, nMaxCount);
            X.Free(data);
        }
        else
            copy_text("", lpClassName, nMaxCount);
    }
    else
        copy_text("", lpClassName, nMaxCount);
    pthread_mutex_unlock(&desktop_lock);
    return n;
}

/* CheckReady, DSAux: the first window, top first, whose class (see GetClassName) is
   lpszClass, among hwndParent's children or, for NULL, the top-level windows. The callers pass the
   class as an ANSI string (UTF-8 under Mono), no title and no hwndChildAfter. */
void *FindWindowEx(void *hwndParent, void *hwndChildAfter, const char *lpszClass, const char *lpszWindow)
{
    XWindow r, p, *children = NULL, found = 0;
    unsigned int n = 0;
    char name[256];
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL)
        X.QueryTree(dpy, hwndParent != NULL ? (XWindow)hwndParent : root_window, &r, &p, &children, &n);
    pthread_mutex_unlock(&desktop_lock);
    for (unsigned int i = n; i-- > 0 && found == 0;)
        if (GetClassName((void *)children[i], name, sizeof(name)) > 0 && strcmp(name, lpszClass) == 0)
            found = children[i];
    if (children != NULL)
        X.Free(children);
    return (void *)found;
}

void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    return FindWindowEx(NULL, NULL, lpClassName, lpWindowName);
}

static char *window_text(XWindow w)
{
    unsigned char *data = property(w, "_NET_WM_NAME", NULL);
    if (data == NULL)
        data = property(w, "WM_NAME", NULL);
    if (data == NULL)
        return NULL;
    char *s = strdup((char *)data);
    X.Free(data);
    return s;
}

int32_t GetWindowText(void *hWnd, char *lpString, int32_t nMaxCount)
{
    int32_t n;
    pthread_mutex_lock(&desktop_lock);
    char *text = (hWnd != NULL && desktop() != NULL) ? window_text((XWindow)hWnd) : NULL;
    pthread_mutex_unlock(&desktop_lock);
    n = copy_text(text, lpString, nMaxCount);
    free(text);
    return n;
}

int32_t GetWindowTextLength(void *hWnd)
{
    int32_t n = 0;
    pthread_mutex_lock(&desktop_lock);
    char *text = (hWnd != NULL && desktop() != NULL) ? window_text((XWindow)hWnd) : NULL;
    pthread_mutex_unlock(&desktop_lock);
    if (text != NULL)
        n = (int32_t)strlen(text);
    free(text);
    return n;
}

/* A window is visible when it and its ancestors are mapped (X's viewable). */
int32_t IsWindowVisible(void *hWnd)
{
    XWinAttrs a;
    int visible = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL && X.GetWindowAttributes(dpy, (XWindow)hWnd, &a))
        visible = a.map_state == 2 /* IsViewable */;
    pthread_mutex_unlock(&desktop_lock);
    return visible;
}

typedef struct { int32_t left, top, right, bottom; } WinRect;
typedef struct { int32_t x, y; } WinPoint;

static int window_rect(XWindow w, WinRect *r)
{
    XWinAttrs a;
    XWindow child;
    int x = 0, y = 0;
    if (w == 0 || !X.GetWindowAttributes(dpy, w, &a))
        return 0;
    X.TranslateCoordinates(dpy, w, root_window, 0, 0, &x, &y, &child);
    r->left = x;
    r->top = y;
    r->right = x + a.width;
    r->bottom = y + a.height;
    return 1;
}

int32_t GetWindowRect(void *hWnd, WinRect *lpRect)
{
    int ok = 0;
    pthread_mutex_lock(&desktop_lock);
    if (lpRect != NULL && desktop() != NULL)
        ok = window_rect((XWindow)hWnd, lpRect);
    pthread_mutex_unlock(&desktop_lock);
    return ok;
}

static XWindow foreground(void)
{
    XWindow focus = 0;
    int revert;
    unsigned char *data = property(root_window, "_NET_ACTIVE_WINDOW", NULL);
    if (data != NULL)
    {
        focus = (XWindow)*(unsigned long *)data;
        X.Free(data);
    }
    if (focus == 0 && X.GetInputFocus != NULL)
    {
        X.GetInputFocus(dpy, &focus, &revert);
        if (focus <= 1 /* None, PointerRoot */)
            focus = 0;
    }
    if (focus != 0 && focus != root_window)
        return top_level_of(focus);
    unsigned int n = 0;
    XWindow *list = top_levels(&n), found = 0;
    for (unsigned int i = 0; i < n && found == 0; i++)
    {
        XWinAttrs a;
        if (X.GetWindowAttributes(dpy, list[i], &a) && a.map_state == 2 && a.width > 1 && a.height > 1)
            found = list[i];
    }
    free(list);
    return found;
}

void *GetForegroundWindow(void)
{
    XWindow w = 0;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL)
        w = foreground();
    pthread_mutex_unlock(&desktop_lock);
    return (void *)w;
}

/* The window's parent; a top-level window has none. */
void *GetParent(void *hWnd)
{
    XWindow p = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL)
    {
        p = parent_of((XWindow)hWnd);
        if (p == root_window)
            p = 0;
    }
    pthread_mutex_unlock(&desktop_lock);
    return (void *)p;
}

/* GA_PARENT 1 (the desktop for a top-level window), GA_ROOT 2 and GA_ROOTOWNER 3 (its top-level window). */
void *GetAncestor(void *hwnd, uint32_t gaFlags)
{
    XWindow w = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hwnd != NULL && desktop() != NULL && is_window((XWindow)hwnd))
        w = gaFlags == 1 ? parent_of((XWindow)hwnd) : top_level_of((XWindow)hwnd);
    pthread_mutex_unlock(&desktop_lock);
    return (void *)w;
}

/* GW_HWNDFIRST 0, GW_HWNDLAST 1, GW_HWNDNEXT 2 (below), GW_HWNDPREV 3 (above), GW_OWNER 4 (none),
   GW_CHILD 5 (the top child). */
void *GetWindow(void *hWnd, uint32_t uCmd)
{
    XWindow found = 0, w = (XWindow)hWnd, r, p, *children = NULL;
    unsigned int n = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL && uCmd != 4)
    {
        XWindow of = uCmd == 5 ? w : parent_of(w);
        if (of != 0 && X.QueryTree(dpy, of, &r, &p, &children, &n) && children != NULL)
        {
            int at = -1;
            for (unsigned int i = 0; i < n; i++)
                if (children[i] == w)
                    at = (int)i;
            if (uCmd == 5 || uCmd == 0)
                found = n > 0 ? children[n - 1] : 0;
            else if (uCmd == 1)
                found = children[0];
            else if (uCmd == 2 && at > 0)
                found = children[at - 1];
            else if (uCmd == 3 && at >= 0 && at + 1 < (int)n)
                found = children[at + 1];
            X.Free(children);
        }
    }
    pthread_mutex_unlock(&desktop_lock);
    return (void *)found;
}

static int contains(XWindow w, int x, int y)
{
    WinRect r;
    XWinAttrs a;
    return X.GetWindowAttributes(dpy, w, &a) && a.map_state == 2 && window_rect(w, &r) &&
        x >= r.left && x < r.right && y >= r.top && y < r.bottom;
}

/* The deepest mapped window at the point, in the topmost top-level window there. */
void *WindowFromPoint(WinPoint point)
{
    XWindow found = 0;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL)
    {
        unsigned int n = 0;
        XWindow *list = top_levels(&n);
        for (unsigned int i = 0; i < n && found == 0; i++)
            if (contains(list[i], point.x, point.y))
                found = list[i];
        free(list);
        while (found != 0)
        {
            XWindow r, p, *children = NULL, inner = 0;
            unsigned int m = 0;
            if (X.QueryTree(dpy, found, &r, &p, &children, &m) && children != NULL)
            {
                for (unsigned int i = m; i-- > 0 && inner == 0;)
                    if (contains(children[i], point.x, point.y))
                        inner = children[i];
                X.Free(children);
            }
            if (inner == 0)
                break;
            found = inner;
        }
    }
    pthread_mutex_unlock(&desktop_lock);
    return (void *)found;
}

typedef struct {
    int32_t cbSize, flags;
    void *hwndActive, *hwndFocus, *hwndCapture, *hwndMenuOwner, *hwndMoveSize, *hwndCaret;
    WinRect rcCaret;
} GuiThreadInfo;

/* Every thread's active and focus window is the foreground window. */
int32_t GetGUIThreadInfo(uint32_t idThread, GuiThreadInfo *lpgui)
{
    if (lpgui == NULL)
        return 0;
    void *fore = GetForegroundWindow();
    lpgui->flags = 0;
    lpgui->hwndActive = fore;
    lpgui->hwndFocus = fore;
    lpgui->hwndCapture = lpgui->hwndMenuOwner = lpgui->hwndMoveSize = lpgui->hwndCaret = NULL;
    memset(&lpgui->rcCaret, 0, sizeof(WinRect));
    return fore != NULL;
}

static void screen_size(int *w, int *h)
{
    *w = 1024;
    *h = 768;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL)
    {
        *w = X.DisplayWidth(dpy, screen_no);
        *h = X.DisplayHeight(dpy, screen_no);
    }
    pthread_mutex_unlock(&desktop_lock);
}

/* One monitor, handle 1. */
void *MonitorFromWindow(void *hwnd, uint32_t dwFlags)
{
    return (void *)1;
}

typedef struct {
    int32_t cbSize;
    WinRect rcMonitor, rcWork;
    uint32_t dwFlags;
    char szDevice[32];
} MonitorInfoEx;

int32_t GetMonitorInfo(void *hMonitor, MonitorInfoEx *lpmi)
{
    int w, h;
    if (lpmi == NULL)
        return 0;
    screen_size(&w, &h);
    lpmi->rcMonitor.left = lpmi->rcMonitor.top = 0;
    lpmi->rcMonitor.right = w;
    lpmi->rcMonitor.bottom = h;
    lpmi->rcWork = lpmi->rcMonitor;
    lpmi->dwFlags = 1; /* MONITORINFOF_PRIMARY */
    copy_text("DISPLAY1", lpmi->szDevice, sizeof(lpmi->szDevice));
    return 1;
}

typedef struct {
    char dmDeviceName[32];
    int16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int32_t dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    int16_t dmLogPixels;
    int32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    int32_t dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DevMode;

/* The current mode (ENUM_CURRENT_SETTINGS -1, or mode 0) of the one display: its size, 32 bits, 96 dpi. */
int32_t EnumDisplaySettings(const char *lpszDeviceName, int32_t iModeNum, DevMode *lpDevMode)
{
    int w, h;
    if (lpDevMode == NULL || (iModeNum != -1 && iModeNum != -2 && iModeNum != 0))
        return 0;
    screen_size(&w, &h);
    memset(lpDevMode, 0, sizeof(DevMode));
    copy_text("DISPLAY1", lpDevMode->dmDeviceName, sizeof(lpDevMode->dmDeviceName));
    lpDevMode->dmSize = (int16_t)sizeof(DevMode);
    lpDevMode->dmFields = 0x00040000 | 0x00080000 | 0x00100000; /* BITSPERPEL, PELSWIDTH, PELSHEIGHT */
    lpDevMode->dmLogPixels = 96;
    lpDevMode->dmBitsPerPel = 32;
    lpDevMode->dmPelsWidth = w;
    lpDevMode->dmPelsHeight = h;
    lpDevMode->dmDisplayFrequency = 60;
    return 1;
}

/* No per-monitor scaling: logical and physical points are the same. */
int32_t LogicalToPhysicalPointForPerMonitorDPI(void *hWnd, WinPoint *lpPoint)
{
    return 1;
}

int32_t PhysicalToLogicalPointForPerMonitorDPI(void *hWnd, WinPoint *lpPoint)
{
    return 1;
}

/* SW_HIDE 0 unmaps the window's top-level X window; the other commands map the window and the
   X windows it lies in (a window made with a parent, as DSAgent's first watermark engine makes
   its layered window, is an X child of that parent's window) and raise the top-level one. Answers
   whether it was visible before. */
static int32_t desktop_show_window(void *hWnd, int32_t nCmdShow)
{
    XWinAttrs a;
    int32_t was = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL && is_window((XWindow)hWnd))
    {
        XWindow top = top_level_of((XWindow)hWnd);
        was = X.GetWindowAttributes(dpy, top, &a) && a.map_state == 2;
        if (nCmdShow == 0)
            X.UnmapWindow(dpy, top);
        else
        {
            for (XWindow w = (XWindow)hWnd; w != top && w != 0; w = parent_of(w))
                X.MapWindow(dpy, w);
            X.MapRaised(dpy, top);
        }
        X.Sync(dpy, 0);
    }
    pthread_mutex_unlock(&desktop_lock);
    return was;
}

/* Moves and sizes a window's top-level X window (SWP_NOMOVE 2, SWP_NOSIZE 1 keep those) and, for
   HWND_TOPMOST without SWP_NOZORDER (4), raises it above the others, as DSAgent's first watermark
   engine keeps its layered window on top at each update. */
int32_t SetWindowPos(void *hWnd, void *hWndInsertAfter, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t uFlags)
{
    XWinAttrs a;
    int32_t ok = 0;
    pthread_mutex_lock(&desktop_lock);
    if (hWnd != NULL && desktop() != NULL && is_window((XWindow)hWnd))
    {
        XWindow top = top_level_of((XWindow)hWnd);
        if ((uFlags & 3) != 3 && X.GetWindowAttributes(dpy, top, &a))
            X.MoveResizeWindow(dpy, top, (uFlags & 2) ? a.x : x, (uFlags & 2) ? a.y : y,
                (unsigned)((uFlags & 1) ? a.width : cx), (unsigned)((uFlags & 1) ? a.height : cy));
        if (!(uFlags & 4) && (intptr_t)hWndInsertAfter == -1)
            X.RaiseWindow(dpy, top);
        X.Sync(dpy, 0);
        ok = 1;
    }
    pthread_mutex_unlock(&desktop_lock);
    return ok;
}

/* The screen's DC: a token for the gdi32 stand-in, which has nothing to draw into. */
void *GetDC(void *hWnd)
{
    return (void *)(intptr_t)0x5344; /* "DS" */
}

int32_t ReleaseDC(void *hWnd, void *hDC)
{
    return 1;
}

/* A memory DC of the gdi32 stand-in (stubs/win32/gdi32.c): the object selected into it. */
typedef struct {
    uint32_t magic;
    void *selected;
} MemoryDC;
#define MEMORY_DC_MAGIC 0x47444443u

typedef struct { uint32_t Width, Height; int32_t Stride, PixelFormat; void *Scan0; uintptr_t Reserved; } GdipBitmapData;
typedef struct { int32_t X, Y, Width, Height; } GdipRect;

/* Puts the source DC's bitmap (its part at src, size big) on the window at dst on the screen:
   the window's top-level X window moves there, is shaped to the bitmap's non-transparent pixels,
   and the bitmap becomes the window's background, so the X server draws it again wherever the
   window is exposed or cleared (Windows keeps a layered window's image shown until the next
   update; drawn once, it was painted over with the window's background colour). */
static int32_t layered_update(void *hwnd, const WinPoint *dst, const int32_t *size, void *hdcSrc, const WinPoint *src)
{
    MemoryDC *dc = (MemoryDC *)hdcSrc;
    if (hwnd == NULL || size == NULL || dc == NULL || dc->magic != MEMORY_DC_MAGIC || dc->selected == NULL)
        return 0;
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_NOLOAD);
    if (gdiplus == NULL)
        gdiplus = dlopen("libgdiplus.so", RTLD_NOW | RTLD_NOLOAD);
    int (*lock_bits)(void *, GdipRect *, uint32_t, int32_t, GdipBitmapData *) = gdiplus ? dlsym(gdiplus, "GdipBitmapLockBits") : NULL;
    int (*unlock_bits)(void *, GdipBitmapData *) = gdiplus ? dlsym(gdiplus, "GdipBitmapUnlockBits") : NULL;
    if (lock_bits == NULL || unlock_bits == NULL)
        return 0;
    GdipRect area = { src ? src->x : 0, src ? src->y : 0, size[0], size[1] };
    GdipBitmapData data;
    if (lock_bits(dc->selected, &area, 1 /* ImageLockModeRead */, 0x26200A /* 32bppARGB */, &data) != 0)
        return 0;

    int32_t ok = 0;
    pthread_mutex_lock(&desktop_lock);
    if (desktop() != NULL && X.CreateImage != NULL && X.PutImage != NULL)
    {
        XWindow win = (XWindow)hwnd, top = top_level_of(win);
        if (dst != NULL)
            X.MoveResizeWindow(dpy, top, dst->x, dst->y, (unsigned)size[0], (unsigned)size[1]);
        if (X.ShapeCombineRectangles != NULL)
        {
            int count = 0, capacity = 256;
            XRect *spans = malloc(capacity * sizeof(XRect));
            for (int y = 0; y < size[1]; y++)
            {
                const uint32_t *row = (const uint32_t *)((const char *)data.Scan0 + (size_t)y * data.Stride);
                for (int x = 0; x < size[0];)
                {
                    if ((row[x] >> 24) == 0) { x++; continue; }
                    int start = x;
                    while (x < size[0] && (row[x] >> 24) != 0)
                        x++;
                    if (count == capacity)
                        spans = realloc(spans, (capacity *= 2) * sizeof(XRect));
                    spans[count++] = (XRect){ (short)start, (short)y, (unsigned short)(x - start), 1 };
                }
            }
            X.ShapeCombineRectangles(dpy, top, 0 /* ShapeBounding */, 0, 0, spans, count, 0 /* ShapeSet */, 0 /* Unsorted */);
            free(spans);
        }
        void *image = X.CreateImage(dpy, X.DefaultVisual(dpy, screen_no), (unsigned)X.DefaultDepth(dpy, screen_no), 2 /* ZPixmap */, 0,
            (char *)data.Scan0, (unsigned)size[0], (unsigned)size[1], 32, data.Stride);
        if (image != NULL)
        {
            XID pixmap = X.CreatePixmap(dpy, win, (unsigned)size[0], (unsigned)size[1], (unsigned)X.DefaultDepth(dpy, screen_no));
            void *gc = X.CreateGC(dpy, pixmap, 0, NULL);
            X.PutImage(dpy, pixmap, gc, image, 0, 0, 0, 0, (unsigned)size[0], (unsigned)size[1]);
            X.FreeGC(dpy, gc);
            X.SetWindowBackgroundPixmap(dpy, win, pixmap);
            X.FreePixmap(dpy, pixmap); /* the window keeps it as its background */
            X.ClearWindow(dpy, win);
            *(char **)((char *)image + 4 * sizeof(int)) = NULL; /* image->data: the bitmap's, not the image's */
            X.DestroyImage(image);
            ok = 1;
        }
        X.Sync(dpy, 0);
    }
    pthread_mutex_unlock(&desktop_lock);
    unlock_bits(dc->selected, &data);
    return ok;
}

int32_t UpdateLayeredWindow(void *hwnd, void *hdcDst, WinPoint *pptDst, int32_t *psize, void *hdcSrc, WinPoint *pptSrc,
    int32_t crKey, void *pblend, uint32_t dwFlags)
{
    return layered_update(hwnd, pptDst, psize, hdcSrc, pptSrc);
}

typedef struct {
    int32_t cbSize;
    void *hdcDst;
    WinPoint *pptDst;
    int32_t *psize;
    void *hdcSrc;
    WinPoint *pptSrc;
    int32_t crKey;
    void *pblend;
    uint32_t dwFlags;
    WinRect *prcDirty;
} UpdateLayeredWindowInfo;

int32_t UpdateLayeredWindowIndirect(void *hwnd, UpdateLayeredWindowInfo *info)
{
    return info == NULL ? 0 : layered_update(hwnd, info->pptDst, info->psize, info->hdcSrc, info->pptSrc);
}

/* DSUI, login and session jobs: the server-event history window (DSLib FormFlashCtrl) asks
   for the foreground window (answered by DSAgent's section "the desktop's windows" above: the
   display's foreground window, none without a display) and flashes its own taskbar button.
   There is no taskbar: nothing flashes (FlashWindowEx answers "was not active", as for a window
   that never flashed). */
int32_t FlashWindowEx(void *pfwi)
{
    return 0;
}
