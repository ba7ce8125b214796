/* Plain stand-in for the product's DSUtil.x86.dll / DSUtil.x64.dll, which can't be had here: the
   virtual-machine tests answer as a real, non-virtual machine (0). The client's refusal to run
   inside a virtual machine stays in force; this machine simply is not one.
   Built into out/libDSUtil.x86.so; DSUtil.x64.c includes this file. */
int DSUtil_IsInsideVMWare(void) { return 0; }
int DSUtil_IsInsideVPC(void) { return 0; }
int DSUtil_IsInsideXEN(void) { return 0; }
int DSUtil_IsInsideHyperV(void) { return 0; }

/* LorviTo: whether a path lies in a vault. The vault driver is idle and has no vault mounted:
   no path is a vault path (0, and *isVaultPath false). */
#include <stdint.h>
int32_t DSUtil_VC_IsVaultPath(const uint16_t *path, int32_t *isVaultPath)
{
    if (isVaultPath)
        *isVaultPath = 0;
    return 0;
}
