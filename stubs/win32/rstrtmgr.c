/* Plain stand-in for Windows' rstrtmgr.dll, the Restart Manager, as DSAux's CheckLock calls it:
   a session gets files registered, and RmGetList lists the processes that have one of them open,
   found for real in /proc/<pid>/fd. File names come as Windows paths (UTF-16); a drive letter is
   dropped and backslashes are taken as '/'. Built into out/librstrtmgr.so. */
#include <dirent.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef uint16_t WCHAR;

#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define MAX_SESSIONS 64

typedef struct
{
    uint32_t dwProcessId;
    uint32_t startLow, startHigh;
} RM_UNIQUE_PROCESS;

typedef struct
{
    RM_UNIQUE_PROCESS Process;
    WCHAR strAppName[256];
    WCHAR strServiceShortName[64];
    int32_t ApplicationType;
    uint32_t AppStatus;
    uint32_t TSSessionId;
    int32_t bRestartable;
} RM_PROCESS_INFO;

typedef struct
{
    int used;
    char **files;
    unsigned count;
} Session;

static Session sessions[MAX_SESSIONS];

static char *real_path(const WCHAR *w)
{
    size_t n = 0, o = 0;
    while (w[n] != 0)
        n++;
    char *s = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = w[i] == '\\' ? '/' : w[i];
        if (c < 0x80)
            s[o++] = (char)c;
        else if (c < 0x800)
        {
            s[o++] = (char)(0xC0 | (c >> 6));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            s[o++] = (char)(0xE0 | (c >> 12));
            s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            s[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    s[o] = 0;
    const char *p = (o >= 2 && s[1] == ':' && ((s[0] | 0x20) >= 'a' && (s[0] | 0x20) <= 'z')) ? s + 2 : s;
    char *r = realpath(p, NULL);
    if (r == NULL)
        r = strdup(p);
    free(s);
    return r;
}

int32_t RmStartSession(uint32_t *pSessionHandle, uint32_t dwSessionFlags, WCHAR *strSessionKey)
{
    for (uint32_t i = 0; i < MAX_SESSIONS; i++)
    {
        if (!sessions[i].used)
        {
            sessions[i].used = 1;
            sessions[i].files = NULL;
            sessions[i].count = 0;
            *pSessionHandle = i + 1;
            if (strSessionKey != NULL)
            {
                char key[33];
                snprintf(key, sizeof(key), "%032x", i + 1);
                for (int k = 0; k <= 32; k++)
                    strSessionKey[k] = (WCHAR)key[k];
            }
            return 0;
        }
    }
    return ERROR_INVALID_HANDLE;
}

static Session *session_of(uint32_t h)
{
    return (h >= 1 && h <= MAX_SESSIONS && sessions[h - 1].used) ? &sessions[h - 1] : NULL;
}

int32_t RmEndSession(uint32_t dwSessionHandle)
{
    Session *s = session_of(dwSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    for (unsigned i = 0; i < s->count; i++)
        free(s->files[i]);
    free(s->files);
    s->used = 0;
    return 0;
}

int32_t RmRegisterResources(uint32_t dwSessionHandle, uint32_t nFiles, const WCHAR **rgsFilenames,
                            uint32_t nApplications, const RM_UNIQUE_PROCESS *rgApplications, uint32_t nServices, const WCHAR **rgsServiceNames)
{
    Session *s = session_of(dwSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    s->files = realloc(s->files, (s->count + nFiles) * sizeof(char *));
    for (uint32_t i = 0; i < nFiles; i++)
        s->files[s->count++] = real_path(rgsFilenames[i]);
    return 0;
}

static int holds(const char *pid, Session *s)
{
    char dir[64], link[PATH_MAX + 64], target[PATH_MAX];
    snprintf(dir, sizeof(dir), "/proc/%s/fd", pid);
    DIR *d = opendir(dir);
    if (d == NULL)
        return 0;
    struct dirent *e;
    int found = 0;
    while (!found && (e = readdir(d)) != NULL)
    {
        snprintf(link, sizeof(link), "%s/%s", dir, e->d_name);
        ssize_t n = readlink(link, target, sizeof(target) - 1);
        if (n <= 0)
            continue;
        target[n] = 0;
        for (unsigned i = 0; i < s->count && !found; i++)
            found = strcmp(target, s->files[i]) == 0;
    }
    closedir(d);
    return found;
}

int32_t RmGetList(uint32_t dwSessionHandle, uint32_t *pnProcInfoNeeded, uint32_t *pnProcInfo, RM_PROCESS_INFO *rgAffectedApps, uint32_t *lpdwRebootReasons)
{
    Session *s = session_of(dwSessionHandle);
    if (s == NULL)
        return ERROR_INVALID_HANDLE;
    uint32_t *pids = NULL, n = 0;
    DIR *proc = opendir("/proc");
    struct dirent *e;
    while (proc != NULL && (e = readdir(proc)) != NULL)
    {
        if (e->d_name[0] < '0' || e->d_name[0] > '9' || !holds(e->d_name, s))
            continue;
        pids = realloc(pids, (n + 1) * sizeof(uint32_t));
        pids[n++] = (uint32_t)atoi(e->d_name);
    }
    if (proc != NULL)
        closedir(proc);
    *pnProcInfoNeeded = n;
    if (lpdwRebootReasons != NULL)
        *lpdwRebootReasons = 0;
    if (n > *pnProcInfo || (n > 0 && rgAffectedApps == NULL))
    {
        free(pids);
        return ERROR_MORE_DATA;
    }
    for (uint32_t i = 0; i < n; i++)
    {
        RM_PROCESS_INFO *info = &rgAffectedApps[i];
        memset(info, 0, sizeof(*info));
        info->Process.dwProcessId = pids[i];
        char path[64], name[256] = "";
        snprintf(path, sizeof(path), "/proc/%u/comm", pids[i]);
        FILE *f = fopen(path, "r");
        if (f != NULL)
        {
            if (fgets(name, sizeof(name), f) == NULL)
                name[0] = 0;
            fclose(f);
        }
        for (int k = 0; name[k] != 0 && name[k] != '\n' && k < 255; k++)
            info->strAppName[k] = (WCHAR)(unsigned char)name[k];
    }
    *pnProcInfo = n;
    free(pids);
    return 0;
}
