/* Plain stand-in for Windows' kernel32.dll: the INI profile functions, which read and write the
   INI file for real (sections, keys, defaults, section and key lists, delete by null key or
   value), as the client's programs call them to read their settings. Built into
   out/libkernel32.so.

   Widths: the plain names take 8-bit strings. Mono passes CharSet.Ansi and CharSet.Auto strings
   as UTF-8 here and tries the plain name first; NativeIniCtrl_Encode passes byte arrays in its
   own encoding. CharSet.Unicode declarations (UTF-16) find the ...W names first: those convert
   to UTF-8, do the same work and answer in UTF-16. The file's bytes are used as they are (no
   BOM, no code page). Names of sections and keys match ignoring ASCII case; backslashes in the
   file name are taken as '/'.
   Mono's own config maps the name "kernel32.dll" to a few internal helpers and then finds
   nothing else: an assembly that imports "kernel32.dll" (not "kernel32") reaches this file only
   through a dllmap to "kernel32" in its <assembly>.config, as DSShared.dll.config has. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;

/* ---------- the file as a list of lines ---------- */

typedef struct {
    char **lines;
    int count;
    const char *eol;
} IniFile;

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* Reads the file; 0 when it can't be read (then ini is empty). */
static int ini_read(const char *path, IniFile *ini)
{
    char *upath = unix_path(path);
    FILE *f = fopen(upath, "rb");
    long len;
    char *data, *p, *start;

    free(upath);
    ini->lines = NULL;
    ini->count = 0;
    ini->eol = "\r\n";
    if (f == NULL)
        return 0;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(len + 1);
    len = (long)fread(data, 1, len, f);
    fclose(f);
    data[len] = 0;
    if (len > 0 && strstr(data, "\r\n") == NULL)
        ini->eol = "\n";

    start = data;
    for (p = data;; p++) {
        if (*p == '\n' || *p == 0) {
            size_t n = p - start;
            if (n > 0 && start[n - 1] == '\r')
                n--;
            if (*p != 0 || n > 0) {
                ini->lines = realloc(ini->lines, sizeof(char *) * (ini->count + 1));
                ini->lines[ini->count] = malloc(n + 1);
                memcpy(ini->lines[ini->count], start, n);
                ini->lines[ini->count][n] = 0;
                ini->count++;
            }
            if (*p == 0)
                break;
            start = p + 1;
        }
    }
    free(data);
    return 1;
}

static int ini_write(const char *path, IniFile *ini)
{
    char *upath = unix_path(path);
    FILE *f = fopen(upath, "wb");
    int i;

    free(upath);
    if (f == NULL)
        return 0;
    for (i = 0; i < ini->count; i++) {
        fputs(ini->lines[i], f);
        fputs(ini->eol, f);
    }
    fclose(f);
    return 1;
}

static void ini_free(IniFile *ini)
{
    int i;
    for (i = 0; i < ini->count; i++)
        free(ini->lines[i]);
    free(ini->lines);
}

static void ini_insert(IniFile *ini, int at, char *line)
{
    ini->lines = realloc(ini->lines, sizeof(char *) * (ini->count + 1));
    memmove(ini->lines + at + 1, ini->lines + at, sizeof(char *) * (ini->count - at));
    ini->lines[at] = line;
    ini->count++;
}

static void ini_remove(IniFile *ini, int at, int n)
{
    int i;
    for (i = at; i < at + n; i++)
        free(ini->lines[i]);
    memmove(ini->lines + at, ini->lines + at + n, sizeof(char *) * (ini->count - at - n));
    ini->count -= n;
}

/* The text between begin and end without the spaces around it, as a new string. */
static char *trimmed(const char *begin, const char *end)
{
    char *s;
    while (begin < end && isspace((unsigned char)*begin))
        begin++;
    while (end > begin && isspace((unsigned char)end[-1]))
        end--;
    s = malloc(end - begin + 1);
    memcpy(s, begin, end - begin);
    s[end - begin] = 0;
    return s;
}

/* The name of a "[name]" line, or NULL when the line is no section header. */
static char *section_name(const char *line)
{
    const char *b = line, *e;
    while (isspace((unsigned char)*b))
        b++;
    if (*b != '[')
        return NULL;
    e = strchr(b, ']');
    if (e == NULL)
        e = b + strlen(b);
    return trimmed(b + 1, e);
}

static int is_comment_or_empty(const char *line)
{
    while (isspace((unsigned char)*line))
        line++;
    return *line == 0 || *line == ';';
}

/* The key of a "key=value" line (NULL for a line without '='), and its value. */
static char *line_key(const char *line)
{
    const char *eq = strchr(line, '=');
    if (eq == NULL || is_comment_or_empty(line))
        return NULL;
    return trimmed(line, eq);
}

static char *line_value(const char *line)
{
    const char *eq = strchr(line, '=');
    char *v = trimmed(eq + 1, eq + 1 + strlen(eq + 1));
    size_t n = strlen(v);
    /* a value in matching quotes is given without them */
    if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) {
        memmove(v, v + 1, n - 2);
        v[n - 2] = 0;
    }
    return v;
}

/* Index of the section's header line, -1 when there is none. */
static int find_section(IniFile *ini, const char *section)
{
    int i;
    for (i = 0; i < ini->count; i++) {
        char *name = section_name(ini->lines[i]);
        if (name != NULL) {
            int same = strcasecmp(name, section) == 0;
            free(name);
            if (same)
                return i;
        }
    }
    return -1;
}

/* Index of the line after the section's last line. */
static int section_end(IniFile *ini, int header)
{
    int i;
    for (i = header + 1; i < ini->count; i++) {
        char *name = section_name(ini->lines[i]);
        if (name != NULL) {
            free(name);
            break;
        }
    }
    return i;
}

static int find_key(IniFile *ini, int header, const char *key)
{
    int i, end = section_end(ini, header);
    for (i = header + 1; i < end; i++) {
        char *k = line_key(ini->lines[i]);
        if (k != NULL) {
            int same = strcasecmp(k, key) == 0;
            free(k);
            if (same)
                return i;
        }
    }
    return -1;
}

/* The value of section/key, NULL when the file, section or key is missing. */
static char *ini_get(const char *path, const char *section, const char *key)
{
    IniFile ini;
    char *value = NULL;
    int s, k;
    ini_read(path, &ini);
    s = find_section(&ini, section);
    if (s >= 0 && (k = find_key(&ini, s, key)) >= 0)
        value = line_value(ini.lines[k]);
    ini_free(&ini);
    return value;
}

/* ---------- answers in the caller's buffer ---------- */

/* A list of strings, each ended by a 0 and the list by another 0. Returns the characters copied
   without the last 0, or size - 2 when the buffer was too small. */
typedef struct {
    char *buf;
    unsigned size;
    unsigned used;
    int full;
} ListOut;

static void list_add(ListOut *out, const char *s)
{
    size_t n = strlen(s);
    if (out->full || out->size < 2)
        return;
    if (out->used + n + 2 > out->size) {
        n = out->size - 2 - out->used;
        out->full = 1;
    }
    memcpy(out->buf + out->used, s, n);
    out->used += (unsigned)n;
    out->buf[out->used++] = 0;
    if (out->full)
        out->used = out->size - 1;
}

static unsigned list_end(ListOut *out)
{
    if (out->size < 2) {
        if (out->size == 1)
            out->buf[0] = 0;
        return 0;
    }
    if (out->full) {
        out->buf[out->size - 2] = 0;
        out->buf[out->size - 1] = 0;
        return out->size - 2;
    }
    out->buf[out->used] = 0;
    if (out->used == 0)
        out->buf[1] = 0;
    return out->used;
}

static unsigned list_sections(IniFile *ini, char *buf, unsigned size)
{
    ListOut out = { buf, size, 0, 0 };
    int i;
    for (i = 0; i < ini->count; i++) {
        char *name = section_name(ini->lines[i]);
        if (name != NULL) {
            list_add(&out, name);
            free(name);
        }
    }
    return list_end(&out);
}

static unsigned list_keys(IniFile *ini, int header, char *buf, unsigned size)
{
    ListOut out = { buf, size, 0, 0 };
    int i, end;
    if (header >= 0) {
        end = section_end(ini, header);
        for (i = header + 1; i < end; i++) {
            char *k = line_key(ini->lines[i]);
            if (k != NULL) {
                list_add(&out, k);
                free(k);
            }
        }
    }
    return list_end(&out);
}

/* ---------- the profile functions (8-bit strings) ---------- */

int32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                char *buf, uint32_t size, const char *file)
{
    IniFile ini;
    unsigned n;
    char *value, *d;

    if (buf == NULL || size == 0)
        return 0;
    if (section == NULL || key == NULL) {
        ini_read(file, &ini);
        n = section == NULL ? list_sections(&ini, buf, size) : list_keys(&ini, find_section(&ini, section), buf, size);
        ini_free(&ini);
        return (int32_t)n;
    }

    value = ini_get(file, section, key);
    if (value == NULL) {
        /* the default, without trailing spaces */
        d = def == NULL ? "" : (char *)def;
        n = (unsigned)strlen(d);
        while (n > 0 && d[n - 1] == ' ')
            n--;
        value = malloc(n + 1);
        memcpy(value, d, n);
        value[n] = 0;
    }
    n = (unsigned)strlen(value);
    if (n > size - 1)
        n = size - 1;
    memcpy(buf, value, n);
    buf[n] = 0;
    free(value);
    return (int32_t)n;
}

/* The value read as an integer ("0x" for hex); def when the key is missing or empty, 0 when it
   is no number. */
uint32_t GetPrivateProfileInt(const char *section, const char *key, int32_t def, const char *file)
{
    char *value, *p;
    long long result = 0;
    int negative = 0;

    if (section == NULL || key == NULL)
        return (uint32_t)def;
    value = ini_get(file, section, key);
    if (value == NULL || value[0] == 0) {
        free(value);
        return (uint32_t)def;
    }
    p = value;
    if (*p == '-' || *p == '+')
        negative = *p++ == '-';
    if (p[0] == '0' && (p[1] == 'x' || p[1] == 'X')) {
        for (p += 2; isxdigit((unsigned char)*p); p++)
            result = result * 16 + (isdigit((unsigned char)*p) ? *p - '0' : (tolower((unsigned char)*p) - 'a' + 10));
    } else {
        for (; isdigit((unsigned char)*p); p++)
            result = result * 10 + (*p - '0');
    }
    free(value);
    return (uint32_t)(negative ? -result : result);
}

/* Sets section/key to value. A NULL value deletes the key, a NULL key the whole section; the
   file and the section are made when missing. */
int32_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                  const char *file)
{
    IniFile ini;
    int s, k, end, ok;
    char *line;

    if (section == NULL)
        return 0;
    ini_read(file, &ini);
    s = find_section(&ini, section);

    if (key == NULL) {
        if (s >= 0)
            ini_remove(&ini, s, section_end(&ini, s) - s);
    } else if (value == NULL) {
        if (s >= 0 && (k = find_key(&ini, s, key)) >= 0)
            ini_remove(&ini, k, 1);
    } else {
        line = malloc(strlen(key) + strlen(value) + 2);
        sprintf(line, "%s=%s", key, value);
        if (s < 0) {
            char *header = malloc(strlen(section) + 3);
            sprintf(header, "[%s]", section);
            ini_insert(&ini, ini.count, header);
            ini_insert(&ini, ini.count, line);
        } else if ((k = find_key(&ini, s, key)) >= 0) {
            free(ini.lines[k]);
            ini.lines[k] = line;
        } else {
            /* after the section's last entry, before the empty lines that close it */
            end = section_end(&ini, s);
            while (end > s + 1 && is_comment_or_empty(ini.lines[end - 1]) && strchr(ini.lines[end - 1], ';') == NULL)
                end--;
            ini_insert(&ini, end, line);
        }
    }
    ok = ini_write(file, &ini);
    ini_free(&ini);
    return ok;
}

uint32_t GetPrivateProfileSectionNames(char *buf, uint32_t size, const char *file)
{
    IniFile ini;
    unsigned n;
    if (buf == NULL)
        return 0;
    ini_read(file, &ini);
    n = list_sections(&ini, buf, size);
    ini_free(&ini);
    return n;
}

/* The section's lines ("key=value", comments and empty lines left out), in the list format. */
uint32_t GetPrivateProfileSection(const char *section, char *buf, uint32_t size, const char *file)
{
    IniFile ini;
    ListOut out = { buf, size, 0, 0 };
    int s, i, end;
    unsigned n;

    if (buf == NULL || section == NULL)
        return 0;
    ini_read(file, &ini);
    s = find_section(&ini, section);
    if (s >= 0) {
        end = section_end(&ini, s);
        for (i = s + 1; i < end; i++) {
            char *k, *v, *entry;
            if (is_comment_or_empty(ini.lines[i]))
                continue;
            k = line_key(ini.lines[i]);
            if (k == NULL) {
                entry = trimmed(ini.lines[i], ini.lines[i] + strlen(ini.lines[i]));
            } else {
                v = trimmed(strchr(ini.lines[i], '=') + 1, ini.lines[i] + strlen(ini.lines[i]));
                entry = malloc(strlen(k) + strlen(v) + 2);
                sprintf(entry, "%s=%s", k, v);
                free(v);
                free(k);
            }
            list_add(&out, entry);
            free(entry);
        }
    }
    n = list_end(&out);
    ini_free(&ini);
    return n;
}

/* ---------- UTF-16 (...W) forms ---------- */

static char *utf16_to_utf8(const WCHAR *w)
{
    size_t len = 0, i = 0;
    char *s, *p;
    if (w == NULL)
        return NULL;
    while (w[len])
        len++;
    s = p = malloc(len * 3 + 1);
    for (i = 0; i < len; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) {
            *p++ = (char)c;
        } else if (c < 0x800) {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return s;
}

/* Converts n bytes of UTF-8 (zeros included) to UTF-16 in out; returns the units written. */
static unsigned utf8_to_utf16(const char *s, unsigned n, WCHAR *out, unsigned max)
{
    const unsigned char *p = (const unsigned char *)s, *e = p + n;
    unsigned used = 0;
    while (p < e && used < max) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p + 2 < e) {
            c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        } else if (c >= 0xE0 && p + 1 < e) {
            c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
            p += 2;
        } else if (c >= 0xC0 && p < e) {
            c = ((c & 0x1F) << 6) | (p[0] & 0x3F);
            p += 1;
        }
        if (c >= 0x10000) {
            if (used + 2 > max)
                break;
            out[used++] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
            out[used++] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else {
            out[used++] = (WCHAR)c;
        }
    }
    return used;
}

/* The UTF-16 form of GetPrivateProfileSection: size and the answer count UTF-16 units. */
uint32_t GetPrivateProfileSectionW(const WCHAR *section, WCHAR *buf, uint32_t size, const WCHAR *file)
{
    char *s8 = utf16_to_utf8(section), *f8 = utf16_to_utf8(file);
    char *tmp;
    uint32_t n, units;
    int truncated;

    if (buf == NULL || size == 0 || s8 == NULL || f8 == NULL) {
        free(s8);
        free(f8);
        return 0;
    }
    /* UTF-8 needs up to 3 bytes for each UTF-16 unit */
    tmp = malloc((size_t)size * 3 + 2);
    n = GetPrivateProfileSection(s8, tmp, size * 3 + 2, f8);
    truncated = n == size * 3;
    units = utf8_to_utf16(tmp, n, buf, size);
    if (truncated || units >= size) {
        if (size >= 2) {
            buf[size - 2] = 0;
            buf[size - 1] = 0;
            units = size - 2;
        } else {
            buf[0] = 0;
            units = 0;
        }
    } else {
        buf[units] = 0;
        if (units == 0 && size >= 2)
            buf[1] = 0;
    }
    free(tmp);
    free(s8);
    free(f8);
    return units;
}

/* 003 DSAgent: its debug console. The agent's process already has its standard streams (the
   terminal or the pipes it was started with), which serve as the console it allocates: the
   allocation succeeds and the standard handles are those of the process's streams, in the
   handle values Mono gives them (0 input, 1 output, 2 error). */
int32_t AllocConsole(void)
{
    return 1;
}

intptr_t GetStdHandle(int32_t nStdHandle)
{
    switch (nStdHandle) {
    case -10: return 0;
    case -11: return 1;
    case -12: return 2;
    default: return -1;
    }
}

int32_t SetStdHandle(int32_t nStdHandle, intptr_t hHandle)
{
    return 1;
}

/* 019 DSUI: the kind of drive a path's root is on (DSUI's vault paths ask it), worked out from
   the path as this machine has it: 1 DRIVE_NO_ROOT_DIR for a root that does not exist,
   4 DRIVE_REMOTE for a \\server\share path, 3 DRIVE_FIXED otherwise. The declaration passes
   the path as an 8-bit string. */
#include <sys/stat.h>

uint32_t GetDriveType(const char *lpRootPathName)
{
    struct stat st;
    char path[4096];
    size_t i;
    if (lpRootPathName == NULL || lpRootPathName[0] == 0)
        return 3;
    if ((lpRootPathName[0] == '\\' && lpRootPathName[1] == '\\') || (lpRootPathName[0] == '/' && lpRootPathName[1] == '/'))
        return 4;
    for (i = 0; lpRootPathName[i] != 0 && i < sizeof(path) - 1; i++)
        path[i] = lpRootPathName[i] == '\\' ? '/' : lpRootPathName[i];
    path[i] = 0;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
        return 1;
    return 3;
}

/* ---------- 027 LorviTo: the colours of its debug log, loading a library ---------- */

#include <dlfcn.h>

/* Explorer has no console: no text colours to set. */
int32_t SetConsoleTextAttribute(void *hConsoleOutput, uint16_t wAttributes)
{
    return 0;
}

/* The library of a path (a Windows path: the drive letter dropped, '\' read as '/'), or NULL
   when there is none there. */
void *LoadLibraryW(const WCHAR *fileName)
{
    char *name = utf16_to_utf8(fileName);
    char *path, *p;
    void *h;
    if (name == NULL)
        return NULL;
    p = (((name[0] | 0x20) >= 'a' && (name[0] | 0x20) <= 'z') && name[1] == ':') ? name + 2 : name;
    path = unix_path(p);
    h = dlopen(path, RTLD_NOW);
    free(path);
    free(name);
    return h;
}

void *GetProcAddress(void *hModule, const char *procName)
{
    return (hModule == NULL || procName == NULL) ? NULL : dlsym(hModule, procName);
}

/* GetModuleHandle(NULL): the program itself. */
void *GetModuleHandle(const char *moduleName)
{
    return moduleName == NULL ? dlopen(NULL, RTLD_NOW) : NULL;
}
