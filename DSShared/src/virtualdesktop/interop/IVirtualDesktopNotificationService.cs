/*
 * COM service for virtual desktop notifications: Register returns a cookie that Unregister later
 * takes back.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    [Guid("0cd45e71-d927-4f15-8b0a-8fef525337bf")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVirtualDesktopNotificationService
    {
        /// <summary>
        /// The returned cookie must be kept, since it is the only handle that Unregister accepts.
        /// </summary>
        uint Register(IVirtualDesktopNotification pNotification);
        void Unregister(uint dwCookie);
    }
}
