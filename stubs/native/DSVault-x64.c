/* Plain stand-in for the product's DSVault-x64.dll: the same entry points as DSVault-x86.c. */
#include "DSVault-x86.c"
