/* Plain stand-in for the product's DSKernelBroker.x86.dll, the front of its kernel driver's policy
   tables, which can't be had here. It answers as a loaded, idle driver: the policy items, the
   application paths and the exclude list are accepted (counted, not enforced); nothing is hooked.
   Built into out/libDSKernelBroker.x86.so. */
#include <stdint.h>

static int policyItems, kernelPaths, excludeItems, excludeMode, privateKeySet;

int AppConfig_SetPathToKernel(const void *appName) { kernelPaths++; return 1; }
int AppConfig_SetAllPathToKernel(void) { return 1; }
int AppConfig_CleanAllKernelPath(void) { kernelPaths = 0; return 1; }
int SecuDll_PolicyAddItem(const void *appName, const void *hashCode, const void *ext, uint32_t acl) { policyItems++; return 0; }
int SecuDll_PolicyClearItem(void) { policyItems = 0; return 0; }
int SecuDll_SetExcludeMode(int is_exclude_mode) { excludeMode = is_exclude_mode; return 0; }
int SecuDll_AddExcludeItem(const void *path) { excludeItems++; return 0; }
int SecuDll_ClearExcludeItems(void) { excludeItems = 0; return 0; }
int SecuDll_SetPrivateKey(const void *privateKey) { privateKeySet = 1; return 0; }
