/* Plain stand-in for Windows' shell32.dll: SHGetFileInfoW, which DSLib's ShellUtilities calls for
   the file lists and the overwrite dialog. It answers as a desktop where no file type is
   registered: the type name is worked out from the name as Windows does for an unknown type
   ("TXT File", "File", "File folder"), and there are no icons. Built into out/libshell32.so. */
#include <stddef.h>
#include <stdint.h>
#include <string.h>

typedef uint16_t WCHAR;

typedef struct
{
    void *hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    WCHAR szDisplayName[260];
    WCHAR szTypeName[80];
} SHFILEINFOW;

#define SHGFI_ICON 0x000000100
#define SHGFI_TYPENAME 0x000000400
#define SHGFI_SYSICONINDEX 0x000004000
#define FILE_ATTRIBUTE_DIRECTORY 0x00000010

static void copyAscii(WCHAR *dst, const char *src, size_t max)
{
    size_t i = 0;
    for (; src[i] != 0 && i + 1 < max; i++)
        dst[i] = (WCHAR)(unsigned char)src[i];
    dst[i] = 0;
}

uintptr_t SHGetFileInfoW(const WCHAR *pszPath, uint32_t dwFileAttributes, SHFILEINFOW *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
    if (pszPath == NULL || psfi == NULL)
        return 0;
    if (uFlags & (SHGFI_ICON | SHGFI_SYSICONINDEX))
        return 0;
    memset(psfi, 0, sizeof(SHFILEINFOW));
    if (uFlags & SHGFI_TYPENAME)
    {
        if (dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY)
        {
            copyAscii(psfi->szTypeName, "File folder", 80);
            return 1;
        }
        size_t len = 0, dot = (size_t)-1;
        for (; pszPath[len] != 0; len++)
        {
            if (pszPath[len] == '.')
                dot = len;
            else if (pszPath[len] == '\\' || pszPath[len] == '/')
                dot = (size_t)-1;
        }
        if (dot == (size_t)-1 || dot + 1 == len || len - dot - 1 > 70)
        {
            copyAscii(psfi->szTypeName, "File", 80);
            return 1;
        }
        size_t n = 0;
        for (size_t i = dot + 1; i < len; i++)
        {
            WCHAR c = pszPath[i];
            psfi->szTypeName[n++] = (c >= 'a' && c <= 'z') ? (WCHAR)(c - 'a' + 'A') : c;
        }
        const char *suffix = " File";
        for (size_t i = 0; suffix[i] != 0; i++)
            psfi->szTypeName[n++] = (WCHAR)suffix[i];
        psfi->szTypeName[n] = 0;
    }
    return 1;
}

/* ---------- LorviTo: change notices, and the files of a drop (the context menu's selection) ---------- */

/* No folder window is open to redraw an item in. */
void SHChangeNotify(int32_t wEventId, uint32_t uFlags, const void *dwItem1, const void *dwItem2)
{
}

/* An HDROP is a DROPFILES block: the offset of the names, a point, two flags (the last: names in
   UTF-16), then the names one after another, each ended by a zero, and a final zero. */
typedef struct
{
    uint32_t pFiles;
    int32_t x, y;
    int32_t fNC;
    int32_t fWide;
} DROPFILES;

/* 0xFFFFFFFF: the number of files; otherwise the length of file iFile, copied into lpszFile when
   given (cut to cch - 1 characters). */
uint32_t DragQueryFileW(const void *hDrop, uint32_t iFile, WCHAR *lpszFile, uint32_t cch)
{
    if (hDrop == NULL)
        return 0;
    const DROPFILES *df = hDrop;
    const unsigned char *p = (const unsigned char *)hDrop + df->pFiles;
    size_t unit = df->fWide ? 2 : 1;
    uint32_t index = 0;
    for (;;)
    {
        size_t n = 0;
        while (unit == 2 ? (p[2 * n] | p[2 * n + 1]) != 0 : p[n] != 0)
            n++;
        if (n == 0)
            return iFile == 0xFFFFFFFF ? index : 0;
        if (index == iFile)
        {
            if (lpszFile != NULL && cch > 0)
            {
                size_t c = n < cch - 1 ? n : cch - 1;
                for (size_t i = 0; i < c; i++)
                    lpszFile[i] = unit == 2 ? (WCHAR)(p[2 * i] | (p[2 * i + 1] << 8)) : (WCHAR)p[i];
                lpszFile[c] = 0;
                return (uint32_t)c;
            }
            return (uint32_t)n;
        }
        p += (n + 1) * unit;
        index++;
    }
}

/* DSUI (exchange mode's build client ID): ShellExecuteW opens a file or folder with its
   program on Windows; there is no desktop shell here, so nothing is opened: the result is the
   shell's success (above 32) for an existing path and SE_ERR_FNF (2) for a missing one. */
#include <sys/stat.h>

intptr_t ShellExecuteW(void *hwnd, const WCHAR *lpOperation, const WCHAR *lpFile, const WCHAR *lpParameters, const WCHAR *lpDirectory, int32_t nShowCmd)
{
    char path[4096];
    size_t o = 0;
    (void)hwnd; (void)lpOperation; (void)lpParameters; (void)lpDirectory; (void)nShowCmd;
    if (lpFile == NULL)
        return 2;
    for (size_t i = 0; lpFile[i] != 0 && o + 4 < sizeof(path); i++)
    {
        unsigned c = lpFile[i];
        if (c == '\\')
            c = '/';
        if (c < 0x80)
            path[o++] = (char)c;
        else if (c < 0x800)
        {
            path[o++] = (char)(0xC0 | (c >> 6));
            path[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            path[o++] = (char)(0xE0 | (c >> 12));
            path[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    path[o] = 0;
    struct stat st;
    return stat(path, &st) == 0 ? 42 : 2;
}
