/* Plain stand-in for Windows' shcore.dll, for DSAgent's screen watermark (a policy process's
   DPI awareness): there is no display scaling here, so every process is DPI unaware. Built into
   out/libshcore.so. */
#include <stdint.h>

int32_t GetProcessDpiAwareness(void *hprocess, int32_t *value)
{
    if (value != 0)
        *value = 0; /* PROCESS_DPI_UNAWARE */
    return 0; /* S_OK */
}
