/* Plain stand-in for Windows' dwmapi.dll (the Desktop Window Manager), for DSAgent's screen
   watermark: the X display here composes no windows, so composition is off. Built into
   out/libdwmapi.so. */
#include <stdint.h>

int32_t DwmIsCompositionEnabled(int32_t *pfEnabled)
{
    if (pfEnabled != 0)
        *pfEnabled = 0;
    return 0; /* S_OK */
}
