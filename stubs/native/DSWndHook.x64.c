/* Plain stand-in for the product's DSWndHook.x64.dll: the same entry points as DSWndHook.x86.c. */
#include "DSWndHook.x86.c"
