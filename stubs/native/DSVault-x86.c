/* Plain stand-in for the product's DSVault-x86.dll / DSVault-x64.dll, the user-mode front of its vault
   kernel driver, which can't be had here. It answers as a machine whose vault driver is loaded and
   idle: the kernel is alive (0), and the lists that the client pushes into it (secure applications,
   secure process ids, protected IPs and paths) are kept in memory and accepted (0).
   Built into out/libDSVault-x86.so; DSVault-x64.c includes this file. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;

typedef struct
{
    WCHAR **items;
    int count;
} List;

static List secuApps, protectIPs, protectPaths;
static uint32_t secuPids[4096];
static int secuPidCount;

static void listClear(List *l)
{
    for (int i = 0; i < l->count; i++)
        free(l->items[i]);
    free(l->items);
    l->items = NULL;
    l->count = 0;
}

static int listAdd(List *l, const WCHAR *s)
{
    size_t n = 0;
    if (s == NULL)
        return -1;
    while (s[n] != 0)
        n++;
    WCHAR *copy = malloc((n + 1) * sizeof(WCHAR));
    memcpy(copy, s, (n + 1) * sizeof(WCHAR));
    l->items = realloc(l->items, (l->count + 1) * sizeof(WCHAR *));
    l->items[l->count++] = copy;
    return 0;
}

int DSVault_KernelAlive(void) { return 0; }

int DSVault_SecuPidAdd(uint32_t magic_number, uint32_t pid)
{
    if (secuPidCount >= (int)(sizeof(secuPids) / sizeof(secuPids[0])))
        return -1;
    secuPids[secuPidCount++] = pid;
    return 0;
}

int DSVault_SecuAppsClear(void) { listClear(&secuApps); return 0; }
int DSVault_SecuAppsAdd(const WCHAR *name) { return listAdd(&secuApps, name); }
int DSVault_ProtectIPsClear(void) { listClear(&protectIPs); return 0; }
int DSVault_ProtectIPsAdd(const WCHAR *ip) { return listAdd(&protectIPs, ip); }
int DSVault_ProtectPathClear(void) { listClear(&protectPaths); return 0; }
int DSVault_ProtectPathAdd(const WCHAR *path) { return listAdd(&protectPaths, path); }
