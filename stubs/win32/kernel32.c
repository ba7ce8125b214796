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
#include <sys/stat.h>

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

/* Reads the file; 0 when it can't be read or is no file, e.g. a folder (then ini is empty, and
   ini_write fails on a folder too: the profile functions answer the default and 0 as Windows'). */
static int ini_read(const char *path, IniFile *ini)
{
    char *upath = unix_path(path);
    struct stat st;
    FILE *f = stat(upath, &st) == 0 && S_ISREG(st.st_mode) ? fopen(upath, "rb") : NULL;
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

/* DSAgent: its debug console. The agent's process already has its standard streams (the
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

/* DSUI: the kind of drive a path's root is on (DSUI's vault paths ask it), worked out from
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

/* DSAgent: the short and long forms of a path (its trigger encryption asks for the file's
   "physical" path). This file system has no short names: both forms of an existing path are the
   path as given. Answers as Windows does: the length copied (without the terminating zero), the
   size needed (with it) when the buffer is too small, 0 for a path that does not exist. The
   declarations pass 8-bit strings. */
static uint32_t same_path(const char *path, char *buf, uint32_t size)
{
    struct stat st;
    char *p;
    size_t n;
    if (path == NULL)
        return 0;
    p = unix_path(path);
    if (stat(p, &st) != 0) {
        free(p);
        return 0;
    }
    free(p);
    n = strlen(path);
    if (buf == NULL || size < n + 1)
        return (uint32_t)(n + 1);
    memcpy(buf, path, n + 1);
    return (uint32_t)n;
}

uint32_t GetShortPathName(const char *lpszLongPath, char *lpszShortPath, uint32_t cchBuffer)
{
    return same_path(lpszLongPath, lpszShortPath, cchBuffer);
}

uint32_t GetLongPathName(const char *lpszShortPath, char *lpszLongPath, uint32_t cchBuffer)
{
    return same_path(lpszShortPath, lpszLongPath, cchBuffer);
}

/* DSAgent: named events (its file-command transport to the hooked processes). The agent
   wraps an event it creates in a managed WaitHandle (WaitHandle.Handle = CreateEvent(...)) and
   waits on it; under Mono a WaitHandle waits only on the runtime's own handles. So an event made
   here is the runtime's own event (made through the runtime's exported embedding API, as
   System.Threading.EventWaitHandle makes one), which the process's WaitHandles can wait on and
   which is found by name inside the process. Across processes an event name is a POSIX named
   semaphore: OpenEvent of a name that a process created answers a handle of that semaphore;
   SetEvent on it posts the semaphore, and in the creating process a thread waiting on it sets
   the runtime's event (it ends once the process has closed that event, and the name goes with
   it). The declarations pass
   the names as 8-bit strings. */
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <semaphore.h>
#include <time.h>
#include <unistd.h>

typedef void *(*mono_fn)();

static void *mono_sym(const char *name)
{
    return dlsym(RTLD_DEFAULT, name);
}

static void *event_method(const char *name, int params)
{
    void *(*get_corlib)(void) = (void *(*)(void))mono_sym("mono_get_corlib");
    void *(*class_from_name)(void *, const char *, const char *) = (void *(*)(void *, const char *, const char *))mono_sym("mono_class_from_name");
    void *(*method_from_name)(void *, const char *, int) = (void *(*)(void *, const char *, int))mono_sym("mono_class_get_method_from_name");
    if (get_corlib == NULL || class_from_name == NULL || method_from_name == NULL)
        return NULL;
    void *klass = class_from_name(get_corlib(), "System.Threading", "NativeEventCalls");
    return klass == NULL ? NULL : method_from_name(klass, name, params);
}

static void *event_invoke(void *method, void **params)
{
    void *(*runtime_invoke)(void *, void *, void **, void **) = (void *(*)(void *, void *, void **, void **))mono_sym("mono_runtime_invoke");
    void *exc = NULL;
    if (method == NULL || runtime_invoke == NULL)
        return NULL;
    void *ret = runtime_invoke(method, NULL, params, &exc);
    return exc != NULL ? NULL : ret;
}

static void *runtime_string(const char *s)
{
    void *(*domain_get)(void) = (void *(*)(void))mono_sym("mono_domain_get");
    void *(*string_new)(void *, const char *) = (void *(*)(void *, const char *))mono_sym("mono_string_new");
    return s == NULL ? NULL : string_new(domain_get(), s);
}

static intptr_t runtime_handle(void *boxed)
{
    void *(*unbox)(void *) = (void *(*)(void *))mono_sym("mono_object_unbox");
    return boxed == NULL ? 0 : *(intptr_t *)unbox(boxed);
}

/* The runtime's event named name (a new handle of it), 0 when the process has none. */
static intptr_t runtime_open_event(const char *name)
{
    int32_t rights = 0x1F0003, error = 0;
    void *params[3] = { runtime_string(name), &rights, &error };
    return runtime_handle(event_invoke(event_method("OpenEvent_internal", 3), params));
}

static int runtime_set_event(intptr_t h)
{
    void *params[1] = { &h };
    void *ret = event_invoke(event_method("SetEvent_internal", 1), params);
    return ret != NULL;
}

static void runtime_close_event(intptr_t h)
{
    void *params[1] = { &h };
    event_invoke(event_method("CloseEvent_internal", 1), params);
}

static void sem_name(const char *name, char *out, size_t size)
{
    size_t n;
    snprintf(out, size, "/dsclient-event.%u.", (unsigned)getuid());
    n = strlen(out);
    for (; *name && n + 1 < size; name++)
        out[n++] = (*name == '/') ? '_' : *name;
    out[n] = 0;
}

typedef struct OpenedEvent {
    uint32_t magic;
    sem_t *sem;
    struct OpenedEvent *next;
} OpenedEvent;

#define OPENED_EVENT_MAGIC 0x44534556u
static OpenedEvent *opened_events;
static pthread_mutex_t events_lock = PTHREAD_MUTEX_INITIALIZER;

typedef struct EventBridge {
    char *name;
    char *sem_name;
    sem_t *sem;
    struct EventBridge *next;
} EventBridge;

/* The bridges running in this process: their names go when the process ends normally. */
static EventBridge *bridges;

static void bridge_remove(EventBridge *b)
{
    EventBridge **p;
    pthread_mutex_lock(&events_lock);
    for (p = &bridges; *p != NULL; p = &(*p)->next)
        if (*p == b) {
            *p = b->next;
            break;
        }
    pthread_mutex_unlock(&events_lock);
}

/* The runtime does not wait for the bridge threads when the process ends. */
static int32_t event_bridge_not_managed(void *thread)
{
    return 0;
}

/* The creating process's side of a named event: a post of its semaphore sets the runtime's event
   of that name, while the process still has one. The thread is the runtime's for its whole life;
   while it waits on the semaphore it is in a GC-safe region, so the runtime never waits for it
   (a collection, a fork). */
static void *event_bridge(void *arg)
{
    EventBridge *b = (EventBridge *)arg;
    void *(*root_domain)(void) = (void *(*)(void))mono_sym("mono_get_root_domain");
    void *(*thread_attach)(void *) = (void *(*)(void *))mono_sym("mono_thread_attach");
    void (*thread_detach)(void *) = (void (*)(void *))mono_sym("mono_thread_detach");
    void (*set_manage_callback)(void *, int32_t (*)(void *)) = (void (*)(void *, int32_t (*)(void *)))mono_sym("mono_thread_set_manage_callback");
    void *(*enter_gc_safe)(void **) = (void *(*)(void **))mono_sym("mono_threads_enter_gc_safe_region");
    void (*exit_gc_safe)(void *, void **) = (void (*)(void *, void **))mono_sym("mono_threads_exit_gc_safe_region");
    void *thread = thread_attach(root_domain());
    if (set_manage_callback != NULL)
        set_manage_callback(thread, event_bridge_not_managed);
    int alive = 1;
    while (alive) {
        struct timespec until;
        void *stackdata;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_sec += 5;
        void *cookie = enter_gc_safe(&stackdata);
        int posted = sem_timedwait(b->sem, &until) == 0;
        exit_gc_safe(cookie, &stackdata);
        intptr_t h = runtime_open_event(b->name);
        if (h == 0) {
            alive = 0;
        } else {
            if (posted)
                runtime_set_event(h);
            runtime_close_event(h);
        }
    }
    thread_detach(thread);
    bridge_remove(b);
    sem_close(b->sem);
    sem_unlink(b->sem_name);
    free(b->sem_name);
    free(b->name);
    free(b);
    return NULL;
}

intptr_t CreateEvent(void *lpEventAttributes, int32_t bManualReset, int32_t bInitialState, const char *lpName)
{
    uint8_t manual = bManualReset != 0, initial = bInitialState != 0;
    int32_t error = 0;
    void *params[4] = { &manual, &initial, runtime_string(lpName), &error };
    intptr_t h = runtime_handle(event_invoke(event_method("CreateEvent_internal", 4), params));
    if (h == 0 || lpName == NULL)
        return h;
    char sname[256];
    sem_name(lpName, sname, sizeof(sname));
    sem_t *sem = sem_open(sname, O_CREAT, 0600, 0);
    if (sem != SEM_FAILED) {
        EventBridge *b = malloc(sizeof(EventBridge));
        pthread_t thread;
        b->name = strdup(lpName);
        b->sem_name = strdup(sname);
        b->sem = sem;
        pthread_mutex_lock(&events_lock);
        b->next = bridges;
        bridges = b;
        pthread_mutex_unlock(&events_lock);
        if (pthread_create(&thread, NULL, event_bridge, b) == 0)
            pthread_detach(thread);
        else
            bridge_remove(b);
    }
    return h;
}

intptr_t OpenEvent(uint32_t dwDesiredAccess, int32_t bInheritHandle, const char *lpName)
{
    char sname[256];
    if (lpName == NULL) {
        errno = EINVAL;
        return 0;
    }
    sem_name(lpName, sname, sizeof(sname));
    sem_t *sem = sem_open(sname, 0);
    if (sem == SEM_FAILED) {
        errno = ENOENT;
        return 0;
    }
    OpenedEvent *e = malloc(sizeof(OpenedEvent));
    e->magic = OPENED_EVENT_MAGIC;
    e->sem = sem;
    pthread_mutex_lock(&events_lock);
    e->next = opened_events;
    opened_events = e;
    pthread_mutex_unlock(&events_lock);
    return (intptr_t)e;
}

int32_t SetEvent(intptr_t hEvent)
{
    OpenedEvent *e;
    pthread_mutex_lock(&events_lock);
    for (e = opened_events; e != NULL && (intptr_t)e != hEvent; e = e->next)
        ;
    pthread_mutex_unlock(&events_lock);
    if (e != NULL) {
        int value = 0;
        if (sem_getvalue(e->sem, &value) == 0 && value > 0)
            return 1;
        return sem_post(e->sem) == 0;
    }
    return runtime_set_event(hEvent);
}

/* ---------- LorviTo: the colours of its debug log, loading a library ---------- */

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

/* DSAgent: named file mappings in the paging file (its shared-memory transport to the hooked
   processes): a mapping of INVALID_HANDLE_VALUE with a name is a POSIX shared memory object of
   that name, so other processes open it by the name; the creating process's CloseHandle removes
   the name. MapViewOfFile maps the whole object. CloseHandle closes the mappings made here and
   answers success for any other handle (the runtime's own handles are not closed here). The
   declarations pass the names as 8-bit strings. */
#include <sys/mman.h>

typedef struct Mapping {
    uint32_t magic;
    int fd;
    size_t size;
    int created;
    char name[256];
    struct Mapping *next;
} Mapping;

typedef struct View {
    void *address;
    size_t size;
    struct View *next;
} View;

#define MAPPING_MAGIC 0x4453464Du
static Mapping *mappings;
static View *views;
static pthread_mutex_t mappings_lock = PTHREAD_MUTEX_INITIALIZER;

static void shm_name(const char *name, char *out, size_t size)
{
    size_t n;
    snprintf(out, size, "/dsclient-map.%u.", (unsigned)getuid());
    n = strlen(out);
    for (; *name && n + 1 < size; name++)
        out[n++] = (*name == '/') ? '_' : *name;
    out[n] = 0;
}

static intptr_t new_mapping(int fd, size_t size, int created, const char *name)
{
    Mapping *m = calloc(1, sizeof(Mapping));
    m->magic = MAPPING_MAGIC;
    m->fd = fd;
    m->size = size;
    m->created = created;
    snprintf(m->name, sizeof(m->name), "%s", name);
    pthread_mutex_lock(&mappings_lock);
    m->next = mappings;
    mappings = m;
    pthread_mutex_unlock(&mappings_lock);
    return (intptr_t)m;
}

static Mapping *find_mapping(intptr_t h, int unlink_it)
{
    Mapping **p, *m = NULL;
    pthread_mutex_lock(&mappings_lock);
    for (p = &mappings; *p != NULL; p = &(*p)->next)
        if ((intptr_t)*p == h) {
            m = *p;
            if (unlink_it)
                *p = m->next;
            break;
        }
    pthread_mutex_unlock(&mappings_lock);
    return m;
}

intptr_t CreateFileMapping(intptr_t hFile, void *lpAttributes, uint32_t flProtect, uint32_t dwMaximumSizeHigh,
    uint32_t dwMaximumSizeLow, const char *lpName)
{
    char sname[256];
    struct stat st;
    size_t size = ((size_t)dwMaximumSizeHigh << 32) | dwMaximumSizeLow;
    if (hFile != -1 || lpName == NULL || size == 0) {
        errno = EINVAL;
        return 0;
    }
    shm_name(lpName, sname, sizeof(sname));
    int fd = shm_open(sname, O_CREAT | O_RDWR, 0600);
    if (fd < 0)
        return 0;
    if (fstat(fd, &st) == 0 && (size_t)st.st_size < size && ftruncate(fd, (off_t)size) != 0) {
        close(fd);
        return 0;
    }
    if (fstat(fd, &st) == 0)
        size = (size_t)st.st_size;
    return new_mapping(fd, size, 1, sname);
}

intptr_t OpenFileMapping(uint32_t dwDesiredAccess, int32_t bInheritHandle, const char *lpName)
{
    char sname[256];
    struct stat st;
    if (lpName == NULL) {
        errno = EINVAL;
        return 0;
    }
    shm_name(lpName, sname, sizeof(sname));
    int fd = shm_open(sname, O_RDWR, 0600);
    if (fd < 0) {
        errno = ENOENT;
        return 0;
    }
    if (fstat(fd, &st) != 0 || st.st_size == 0) {
        close(fd);
        errno = ENOENT;
        return 0;
    }
    return new_mapping(fd, (size_t)st.st_size, 0, sname);
}

void *MapViewOfFile(intptr_t hFileMappingObject, uint32_t dwDesiredAccess, uint32_t dwFileOffsetHigh,
    uint32_t dwFileOffsetLow, uintptr_t dwNumberOfBytesToMap)
{
    Mapping *m = find_mapping(hFileMappingObject, 0);
    if (m == NULL) {
        errno = EINVAL;
        return NULL;
    }
    void *address = mmap(NULL, m->size, PROT_READ | PROT_WRITE, MAP_SHARED, m->fd, 0);
    if (address == MAP_FAILED)
        return NULL;
    View *v = malloc(sizeof(View));
    v->address = address;
    v->size = m->size;
    pthread_mutex_lock(&mappings_lock);
    v->next = views;
    views = v;
    pthread_mutex_unlock(&mappings_lock);
    return address;
}

int32_t UnmapViewOfFile(void *lpBaseAddress)
{
    View **p, *v = NULL;
    pthread_mutex_lock(&mappings_lock);
    for (p = &views; *p != NULL; p = &(*p)->next)
        if ((*p)->address == lpBaseAddress) {
            v = *p;
            *p = v->next;
            break;
        }
    pthread_mutex_unlock(&mappings_lock);
    if (v == NULL)
        return 0;
    munmap(v->address, v->size);
    free(v);
    return 1;
}

int32_t CloseHandle(intptr_t hObject)
{
    Mapping *m = find_mapping(hObject, 1);
    if (m != NULL) {
        close(m->fd);
        if (m->created)
            shm_unlink(m->name);
        m->magic = 0;
        free(m);
    }
    return 1;
}

/* When the process ends normally, the names of the events and mappings it made go with it. */
__attribute__((destructor)) static void remove_names_at_exit(void)
{
    for (EventBridge *b = bridges; b != NULL; b = b->next)
        sem_unlink(b->sem_name);
    for (Mapping *m = mappings; m != NULL; m = m->next)
        if (m->created)
            shm_unlink(m->name);
}
