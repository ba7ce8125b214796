/* Plain stand-in for the product's DSCore.x86.dll / DSCore.x64.dll, the user-mode front of its
   file-protection driver, which can't be had here. What it answers about a file it reads from the
   file itself, in the container format that the MINOZA library writes: the LFS
   container (its log in the last 4096 bytes, the stream table, the extent table), the file-header
   stream ":OSR__DS_FILE_HDR" whose bytes from 3072 on hold the DT header and the watermark, and
   the data stream's header ":OSR__DS_STREAM_HDR_" with the plain size. Everything else answers as
   a driver that is loaded and idle: it encrypts and decrypts nothing itself.
   Paths come as Windows paths (UTF-16); like MONO_IOMAP=all, a drive letter is dropped,
   backslashes are taken as '/' and each part of the path is found ignoring case, as on Windows.
   Errors are Windows error codes (2 not found, 5 access denied, 13 invalid data), negated where
   the result is a payload type.
   Built into out/libDSCore.x86.so; DSCore.x64.c includes this file. */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_DATA 13
#define ERROR_NOT_SUPPORTED 50

#define LOG_SIZE 4096
#define USER_HEADER_OFFSET 3072
#define MAX_USER_HEADER 512
#define EXTENT_SIZE 24
#define DESCRIPTOR_SIZE 256
#define NO_FILE_DATA 0x1000000000000001ULL
#define DT_VERSION 5

/* Windows' file system finds a part of a path whatever its case: a part that is not there as
   written takes the spelling of the entry of its folder that differs only in case. */
static void find_ignoring_case(char *s)
{
    struct stat st;
    char *part = s;
    while (*part != 0 && stat(s, &st) != 0)
    {
        while (*part == '/')
            part++;
        char *end = strchr(part, '/');
        if (end != NULL)
            *end = 0;
        if (*part != 0 && lstat(s, &st) != 0)
        {
            char first = *part;
            *part = 0;
            DIR *d = opendir(part == s ? "." : s);
            *part = first;
            struct dirent *e;
            while (d != NULL && (e = readdir(d)) != NULL)
                if (strcasecmp(e->d_name, part) == 0)
                {
                    memcpy(part, e->d_name, strlen(part));
                    break;
                }
            if (d != NULL)
                closedir(d);
        }
        if (end == NULL)
            break;
        *end = '/';
        part = end + 1;
    }
}

static char *unix_path(const WCHAR *w)
{
    size_t n = 0;
    if (w == NULL)
        return NULL;
    while (w[n] != 0)
        n++;
    char *s = malloc(n * 3 + 1), *o = s;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = w[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00);
            i++;
        }
        if (c == '\\')
            c = '/';
        if (c < 0x80)
            *o++ = (char)c;
        else if (c < 0x800)
        {
            *o++ = (char)(0xC0 | (c >> 6));
            *o++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *o++ = (char)(0xE0 | (c >> 12));
            *o++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *o++ = (char)(0xF0 | (c >> 18));
            *o++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *o++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *o = 0;
    if (((s[0] >= 'a' && s[0] <= 'z') || (s[0] >= 'A' && s[0] <= 'Z')) && s[1] == ':')
        memmove(s, s + 2, strlen(s + 2) + 1);
    find_ignoring_case(s);
    return s;
}

static uint32_t u32(const unsigned char *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24); }
static uint64_t u64(const unsigned char *p) { return u32(p) | ((uint64_t)u32(p + 4) << 32); }

/* An opened container: the file and the two tables the log points at. */
typedef struct
{
    FILE *f;
    uint64_t size;
    unsigned char *streams;
    uint64_t streams_len;
    unsigned char *extents;
    uint64_t extents_len;
} Container;

static int read_at(FILE *f, uint64_t offset, void *buf, size_t len)
{
    if (fseeko(f, (off_t)offset, SEEK_SET) != 0)
        return -1;
    return fread(buf, 1, len, f) == len ? 0 : -1;
}

static void close_container(Container *c)
{
    if (c->f)
        fclose(c->f);
    free(c->streams);
    free(c->extents);
}

/* 0 and an open container; -1 for a file that is not a container; an error code otherwise. */
static int open_container(const WCHAR *name, const char *mode, Container *c)
{
    memset(c, 0, sizeof(*c));
    char *path = unix_path(name);
    if (path == NULL)
        return ERROR_FILE_NOT_FOUND;
    struct stat st;
    if (stat(path, &st) != 0)
    {
        free(path);
        return ERROR_FILE_NOT_FOUND;
    }
    c->f = fopen(path, mode);
    free(path);
    if (c->f == NULL)
        return ERROR_ACCESS_DENIED;
    c->size = (uint64_t)st.st_size;
    unsigned char log[LOG_SIZE];
    if (c->size < LOG_SIZE || read_at(c->f, c->size - LOG_SIZE, log, LOG_SIZE) != 0 || memcmp(log, "fsRwOsrL", 8) != 0)
    {
        close_container(c);
        return -1;
    }
    /* log header 32 bytes, 4 counts (16) and the total size (8), then regions of 24 bytes:
       0 checkpoint, 1 stream table, 2 extent table */
    uint32_t regions = u32(log + 32);
    if (regions < 3)
    {
        close_container(c);
        return ERROR_INVALID_DATA;
    }
    uint64_t so = u64(log + 56 + 24), sl = u64(log + 56 + 24 + 8);
    uint64_t eo = u64(log + 56 + 48), el = u64(log + 56 + 48 + 8);
    if (so > c->size || sl > c->size - so || eo > c->size || el > c->size - eo)
    {
        close_container(c);
        return ERROR_INVALID_DATA;
    }
    c->streams = malloc(sl + 1);
    c->extents = malloc(el + 1);
    c->streams_len = sl;
    c->extents_len = el;
    if (read_at(c->f, so, c->streams, sl) != 0 || read_at(c->f, eo, c->extents, el) != 0)
    {
        close_container(c);
        return ERROR_INVALID_DATA;
    }
    return 0;
}

/* The file offset of byte pos of the stream, or -1 (no such stream or byte, or no file data). */
static int64_t stream_offset(Container *c, const char *stream, uint64_t pos, uint64_t *left)
{
    size_t n = strlen(stream);
    for (uint64_t d = 0; d + DESCRIPTOR_SIZE <= c->streams_len; d += DESCRIPTOR_SIZE)
    {
        const unsigned char *desc = c->streams + d;
        uint16_t chars = desc[24] | (desc[25] << 8);
        if (chars != n)
            continue;
        int same = 1;
        for (size_t i = 0; i < n && same; i++)
            same = (desc[26 + 2 * i] == (unsigned char)stream[i] && desc[27 + 2 * i] == 0);
        if (!same)
            continue;
        uint64_t first = u64(desc), count = u64(desc + 16);
        for (uint64_t e = 0; e < count; e++)
        {
            uint64_t at = first + e * EXTENT_SIZE;
            if (at + EXTENT_SIZE > c->extents_len)
                return -1;
            const unsigned char *x = c->extents + at;
            uint64_t soff = u64(x), foff = u64(x + 8), slen = u32(x + 16);
            if (pos >= soff && pos < soff + slen)
            {
                if (foff == NO_FILE_DATA)
                    return -1;
                *left = soff + slen - pos;
                return (int64_t)(foff + (pos - soff));
            }
        }
        return -1;
    }
    return -1;
}

static int read_stream(Container *c, const char *stream, uint64_t pos, unsigned char *buf, size_t len)
{
    while (len > 0)
    {
        uint64_t left;
        int64_t at = stream_offset(c, stream, pos, &left);
        if (at < 0)
            return -1;
        size_t n = (size_t)(left < len ? left : len);
        if (read_at(c->f, (uint64_t)at, buf, n) != 0)
            return -1;
        buf += n;
        pos += n;
        len -= n;
    }
    return 0;
}

/* The DS user header of a container (the DT header and the watermark): its length, or -1. */
static int user_header(Container *c, unsigned char *buf)
{
    unsigned char fh[128];
    if (read_stream(c, ":OSR__DS_FILE_HDR", 0, fh, sizeof(fh)) != 0)
        return -1;
    uint32_t len = u32(fh + 12);
    if (len < 80 || len > MAX_USER_HEADER)
        return -1;
    if (read_stream(c, ":OSR__DS_FILE_HDR", USER_HEADER_OFFSET, buf, len) != 0)
        return -1;
    return (int)len;
}

/* The length of the DT header at the start of a user header (the watermark follows it). */
static uint32_t dt_header_length(const unsigned char *h)
{
    uint32_t payload = u32(h + 52);
    if (u32(h + 4) == DT_VERSION)
        return 112 + payload + 8 * u32(h + 60);
    return 80 + payload;
}

/* Opens a container and reads its user header: 0, -1 for a plain file, or an error code. */
static int load(const WCHAR *name, const char *mode, Container *c, unsigned char *h, int *len)
{
    int r = open_container(name, mode, c);
    if (r != 0)
        return r;
    *len = user_header(c, h);
    if (*len < 0)
    {
        close_container(c);
        return ERROR_INVALID_DATA;
    }
    return 0;
}

int32_t DSMain(void) { return 0; }
int32_t DumpNativeCallStack(void) { return 0; }
void SetConsoleHandle(void *handle) { }
void ActiveProgressFile(const WCHAR *fullname) { }
void InitAgentLessData(const WCHAR *private_key, uint32_t secu_lvl_token_id, const uint32_t *read_tokens, int32_t read_tokens_count,
                       const uint32_t *role_list, int32_t role_list_count) { }

/* The idle driver encrypts and decrypts nothing. */
int32_t DSEncryptFile(const char *private_key, const WCHAR *fullname, int64_t real_size) { return ERROR_NOT_SUPPORTED; }
int32_t DSDecryptFile(const char *private_key, const WCHAR *fullname) { return ERROR_NOT_SUPPORTED; }

int32_t FileExists(const WCHAR *fullname)
{
    char *path = unix_path(fullname);
    struct stat st;
    int r = (path != NULL && stat(path, &st) == 0);
    free(path);
    return r;
}

/* The DT header's payload type, -1 for a file that is not secured, -error on failure. */
int32_t GetPayloadType(const WCHAR *fullname)
{
    Container c;
    unsigned char h[MAX_USER_HEADER];
    int len;
    int r = load(fullname, "rb", &c, h, &len);
    if (r != 0)
        return (r == -1) ? -1 : -r;
    close_container(&c);
    return (int32_t)u32(h + 48);
}

int32_t GetRawHeader(const WCHAR *fullname, unsigned char *raw_header)
{
    Container c;
    unsigned char h[MAX_USER_HEADER];
    int len;
    int r = load(fullname, "rb", &c, h, &len);
    if (r != 0)
        return (r == -1) ? ERROR_INVALID_DATA : r;
    close_container(&c);
    memset(raw_header, 0, MAX_USER_HEADER);
    memcpy(raw_header, h, len);
    return 0;
}

/* The watermark that follows the DT header; all zeros when the file has none. */
int32_t GetRawWatermark(const WCHAR *fullname, unsigned char *raw_wm)
{
    Container c;
    unsigned char h[MAX_USER_HEADER];
    int len;
    int r = load(fullname, "rb", &c, h, &len);
    if (r != 0)
        return (r == -1) ? ERROR_INVALID_DATA : r;
    close_container(&c);
    memset(raw_wm, 0, 1024);
    uint32_t dt = dt_header_length(h);
    if (dt < (uint32_t)len)
        memcpy(raw_wm, h + dt, len - dt);
    return 0;
}

/* Writes the write token (with the security level in its top byte) into a version 5 header. */
int32_t SetSecuLvlTokenId(const WCHAR *fullname, uint32_t secu_lvl_token_id)
{
    Container c;
    unsigned char h[MAX_USER_HEADER];
    int len;
    int r = load(fullname, "r+b", &c, h, &len);
    if (r != 0)
        return (r == -1) ? ERROR_INVALID_DATA : r;
    uint64_t left;
    int64_t at = stream_offset(&c, ":OSR__DS_FILE_HDR", USER_HEADER_OFFSET + 56, &left);
    unsigned char v[4] = { secu_lvl_token_id & 0xFF, (secu_lvl_token_id >> 8) & 0xFF, (secu_lvl_token_id >> 16) & 0xFF, secu_lvl_token_id >> 24 };
    if (u32(h + 4) != DT_VERSION || at < 0 || left < 4 || fseeko(c.f, (off_t)at, SEEK_SET) != 0 || fwrite(v, 1, 4, c.f) != 4)
        r = ERROR_INVALID_DATA;
    close_container(&c);
    return r;
}

/* The size of the plain data (the data stream's end of file, or the size of a plain file): the
   low 32 bits returned, the high ones in size_high. */
int32_t GetRealSize(const WCHAR *fullname, int32_t *size_high)
{
    Container c;
    uint64_t size = 0;
    int r = open_container(fullname, "rb", &c);
    *size_high = 0;
    if (r > 0)
        return 0;
    if (r == -1)
    {
        char *path = unix_path(fullname);
        struct stat st;
        if (stat(path, &st) == 0)
            size = (uint64_t)st.st_size;
        free(path);
    }
    else
    {
        unsigned char sh[40];
        if (read_stream(&c, ":OSR__DS_STREAM_HDR_", 0, sh, sizeof(sh)) == 0)
            size = u64(sh + 32);
        close_container(&c);
    }
    *size_high = (int32_t)(size >> 32);
    return (int32_t)(size & 0xFFFFFFFF);
}

/* The size of the file as it lies on the disk. */
int32_t GetRawSize(const WCHAR *fullname, int32_t *size_high)
{
    char *path = unix_path(fullname);
    struct stat st;
    uint64_t size = 0;
    if (path != NULL && stat(path, &st) == 0)
        size = (uint64_t)st.st_size;
    free(path);
    *size_high = (int32_t)(size >> 32);
    return (int32_t)(size & 0xFFFFFFFF);
}
