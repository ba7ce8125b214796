/* Plain stand-in for Windows' ole32.dll: COM activation of the class objects registered in this
   process (CoRegisterClassObject, then CoCreateInstance asks the class's factory for the
   object), and releasing a storage medium. There is no registry of COM servers here: a class that
   no one in the process registered is not registered (REGDB_E_CLASSNOTREG). Mono's own COM
   interop (Type.GetTypeFromCLSID + Activator.CreateInstance) calls CoCreateInstance from
   mscorlib, which looks the library up on the system path: run with LD_LIBRARY_PATH at the folder
   of out/libole32.so. Built into out/libole32.so. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    uint32_t a;
    uint16_t b, c;
    uint8_t d[8];
} GUID;

typedef struct IUnknown IUnknown;
typedef struct
{
    int32_t (*QueryInterface)(IUnknown *self, const GUID *riid, void **ppv);
    uint32_t (*AddRef)(IUnknown *self);
    uint32_t (*Release)(IUnknown *self);
    int32_t (*CreateInstance)(IUnknown *self, IUnknown *outer, const GUID *riid, void **ppv); /* IClassFactory */
} Vtbl;
struct IUnknown
{
    Vtbl *lpVtbl;
};

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define REGDB_E_CLASSNOTREG ((int32_t)0x80040154)

static const GUID IID_IClassFactory = { 0x00000001, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

typedef struct
{
    GUID clsid;
    IUnknown *factory;
    uint32_t cookie;
} ClassObject;

static ClassObject *classes;
static int classCount;
static uint32_t lastCookie;

int32_t CoRegisterClassObject(const GUID *rclsid, IUnknown *pUnk, uint32_t dwClsContext, uint32_t flags, uint32_t *lpdwRegister)
{
    void *factory = NULL;
    if (rclsid == NULL || pUnk == NULL || lpdwRegister == NULL)
        return E_INVALIDARG;
    int32_t hr = pUnk->lpVtbl->QueryInterface(pUnk, &IID_IClassFactory, &factory);
    if (hr != S_OK)
        return hr;
    classes = realloc(classes, (classCount + 1) * sizeof(ClassObject));
    classes[classCount].clsid = *rclsid;
    classes[classCount].factory = factory;
    classes[classCount].cookie = *lpdwRegister = ++lastCookie;
    classCount++;
    return S_OK;
}

int32_t CoRevokeClassObject(uint32_t dwRegister)
{
    for (int i = 0; i < classCount; i++)
    {
        if (classes[i].cookie == dwRegister)
        {
            classes[i].factory->lpVtbl->Release(classes[i].factory);
            classes[i] = classes[--classCount];
            return S_OK;
        }
    }
    return E_INVALIDARG;
}

int32_t CoCreateInstance(const GUID *rclsid, IUnknown *pUnkOuter, uint32_t dwClsContext, const GUID *riid, void **ppv)
{
    if (ppv == NULL)
        return E_INVALIDARG;
    *ppv = NULL;
    for (int i = 0; i < classCount; i++)
    {
        if (memcmp(&classes[i].clsid, rclsid, sizeof(GUID)) == 0)
            return classes[i].factory->lpVtbl->CreateInstance(classes[i].factory, pUnkOuter, riid, ppv);
    }
    return REGDB_E_CLASSNOTREG;
}

/* STGMEDIUM: the kind, the handle, and who releases it. A global memory block is freed (memory of
   Marshal.AllocHGlobal); a medium with a releasing object is handed back to it. */
typedef struct
{
    uint32_t tymed;
    void *handle;
    IUnknown *pUnkForRelease;
} STGMEDIUM;

#define TYMED_HGLOBAL 1

void ReleaseStgMedium(STGMEDIUM *pmedium)
{
    if (pmedium == NULL)
        return;
    if (pmedium->pUnkForRelease != NULL)
        pmedium->pUnkForRelease->lpVtbl->Release(pmedium->pUnkForRelease);
    else if (pmedium->tymed == TYMED_HGLOBAL)
        free(pmedium->handle);
    pmedium->handle = NULL;
}
