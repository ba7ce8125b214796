using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    /// <summary>
    /// The shell's pinned-application service; obtained by ComObjects, none of its methods is
    /// called.
    /// </summary>
    [ComImport]
    [Guid("4ce81583-1e4c-4632-a621-07a53543148f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVirtualDesktopPinnedApps
    {
    }
}
