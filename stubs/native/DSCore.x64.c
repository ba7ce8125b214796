/* Plain stand-in for the product's DSCore.x64.dll: the same entry points as DSCore.x86.c. */
#include "DSCore.x86.c"
