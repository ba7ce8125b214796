/* Plain stand-in for Windows' Fusion.dll, the global assembly cache, as DSAux's GACTool calls it
   (CleanGACs, DSCleaner): CreateAssemblyCache gives the cache object. Mono keeps its own GAC and
   the product installs nothing into this one, so every name asked to be removed is not there:
   UninstallAssembly answers S_FALSE with IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED.
   Built into out/libFusion.so. */
#include <stdint.h>
#include <string.h>

typedef struct
{
    uint32_t a;
    uint16_t b, c;
    uint8_t d[8];
} GUID;

typedef struct AssemblyCache AssemblyCache;
typedef struct
{
    int32_t (*QueryInterface)(AssemblyCache *self, const GUID *riid, void **ppv);
    uint32_t (*AddRef)(AssemblyCache *self);
    uint32_t (*Release)(AssemblyCache *self);
    int32_t (*UninstallAssembly)(AssemblyCache *self, uint32_t dwFlags, const uint16_t *pszAssemblyName, void *pvReserved, uint32_t *pulDisposition);
} Vtbl;
struct AssemblyCache
{
    const Vtbl *lpVtbl;
};

#define S_OK 0
#define S_FALSE 1
#define E_NOINTERFACE ((int32_t)0x80004002)
#define ALREADY_UNINSTALLED 3

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IAssemblyCache = { 0xe707dcde, 0xd1cd, 0x11d2, { 0xba, 0xb9, 0x00, 0xc0, 0x4f, 0x8e, 0xce, 0xae } };

static int32_t QueryInterface(AssemblyCache *self, const GUID *riid, void **ppv)
{
    if (memcmp(riid, &IID_IUnknown, sizeof(GUID)) == 0 || memcmp(riid, &IID_IAssemblyCache, sizeof(GUID)) == 0)
    {
        *ppv = self;
        return S_OK;
    }
    *ppv = NULL;
    return E_NOINTERFACE;
}

static uint32_t AddRef(AssemblyCache *self) { return 1; }
static uint32_t Release(AssemblyCache *self) { return 1; }

static int32_t UninstallAssembly(AssemblyCache *self, uint32_t dwFlags, const uint16_t *pszAssemblyName, void *pvReserved, uint32_t *pulDisposition)
{
    if (pulDisposition != NULL)
        *pulDisposition = ALREADY_UNINSTALLED;
    return S_FALSE;
}

static const Vtbl vtbl = { QueryInterface, AddRef, Release, UninstallAssembly };
static AssemblyCache cache = { &vtbl };

int32_t CreateAssemblyCache(AssemblyCache **ppAsmCache, uint32_t dwReserved)
{
    *ppAsmCache = &cache;
    return S_OK;
}
