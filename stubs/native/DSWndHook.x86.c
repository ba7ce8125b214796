/* Plain stand-in for the product's DSWndHook.x86.dll / DSWndHook.x64.dll, its window hook, which
   can't be had here: its start (DSMain) answers as a hook that is loaded and watches nothing.
   Built into out/libDSWndHook.x86.so; DSWndHook.x64.c includes this file. */
#include <stdint.h>

int32_t DSMain(void) { return 0; }
