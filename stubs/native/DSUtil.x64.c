/* Plain stand-in for the product's DSUtil.x64.dll: the same entry points as DSUtil.x86.c. */
#include "DSUtil.x86.c"
