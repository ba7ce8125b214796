/* Plain stand-in for Windows' gdi32.dll, for DSAgent's screen watermark: the memory DC that
   its layered windows are updated from, and the screen's size. A memory DC holds the object
   selected into it (the bitmap of Mono's Bitmap.GetHbitmap, a GDI+ bitmap of libgdiplus), which
   the user32 stand-in's UpdateLayeredWindow draws (the DC layout below is shared with
   stubs/win32/user32.c). DeleteObject disposes of such a bitmap. The screen is the X display of
   $DISPLAY (1024x768 without one). Built into out/libgdi32.so. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

typedef struct {
    uint32_t magic;
    void *selected;
} MemoryDC;
#define MEMORY_DC_MAGIC 0x47444443u

void *CreateCompatibleDC(void *hDC)
{
    MemoryDC *dc = calloc(1, sizeof(MemoryDC));
    dc->magic = MEMORY_DC_MAGIC;
    return dc;
}

void *SelectObject(void *hDC, void *hObject)
{
    MemoryDC *dc = (MemoryDC *)hDC;
    if (dc == NULL || dc->magic != MEMORY_DC_MAGIC)
        return NULL;
    void *previous = dc->selected;
    dc->selected = hObject;
    return previous;
}

int32_t DeleteDC(void *hDC)
{
    MemoryDC *dc = (MemoryDC *)hDC;
    if (dc == NULL || dc->magic != MEMORY_DC_MAGIC)
        return 0;
    dc->magic = 0;
    free(dc);
    return 1;
}

int32_t DeleteObject(void *hObject)
{
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_NOLOAD);
    if (gdiplus == NULL)
        gdiplus = dlopen("libgdiplus.so", RTLD_NOW | RTLD_NOLOAD);
    int (*dispose)(void *) = gdiplus != NULL ? (int (*)(void *))dlsym(gdiplus, "GdipDisposeImage") : NULL;
    if (hObject == NULL || dispose == NULL)
        return 0;
    return dispose(hObject) == 0;
}

/* HORZRES 8, VERTRES 10, DESKTOPHORZRES 118, DESKTOPVERTRES 117 (no scaling: the same), LOGPIXELSX 88 / Y 90 (96). */
int32_t GetDeviceCaps(void *hdc, int32_t nIndex)
{
    static int width = 0, height = 0;
    if (width == 0)
    {
        void *lib = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
        void *(*open_display)(const char *) = lib ? (void *(*)(const char *))dlsym(lib, "XOpenDisplay") : NULL;
        int (*default_screen)(void *) = lib ? (int (*)(void *))dlsym(lib, "XDefaultScreen") : NULL;
        int (*display_width)(void *, int) = lib ? (int (*)(void *, int))dlsym(lib, "XDisplayWidth") : NULL;
        int (*display_height)(void *, int) = lib ? (int (*)(void *, int))dlsym(lib, "XDisplayHeight") : NULL;
        int (*close_display)(void *) = lib ? (int (*)(void *))dlsym(lib, "XCloseDisplay") : NULL;
        void *d = (open_display != NULL && getenv("DISPLAY") != NULL) ? open_display(NULL) : NULL;
        if (d != NULL)
        {
            width = display_width(d, default_screen(d));
            height = display_height(d, default_screen(d));
            close_display(d);
        }
        else
        {
            width = 1024;
            height = 768;
        }
    }
    switch (nIndex)
    {
    case 8: case 118: return width;
    case 10: case 117: return height;
    case 88: case 90: return 96;
    default: return 0;
    }
}
