using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    /// <summary>
    /// The sink that IVirtualDesktopNotificationService.Register takes; nothing registers one.
    /// </summary>
    [ComImport]
    [Guid("c179334c-4295-40d3-bea1-c654d965605a")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVirtualDesktopNotification
    {
    }
}
