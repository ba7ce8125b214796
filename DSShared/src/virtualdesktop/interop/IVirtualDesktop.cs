/*
 * COM view of one virtual desktop: whether a given view is visible on it, and its ID.
 */
using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    [Guid("ff72ffdd-be7e-43fc-9c03-ad81681e88e4")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVirtualDesktop
    {
        /// <summary>
        /// The vtable order of a ComImport interface must match the native interface, so members
        /// cannot be reordered.
        /// </summary>
        Boolean IsViewVisible(object pView);
        Guid GetID();
    }
}
