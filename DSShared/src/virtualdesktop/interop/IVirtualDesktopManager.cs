/*
 * COM manager for virtual desktops: whether a top-level window is on the current desktop, which
 * desktop holds it, and moving it to a desktop by ID.
 */
using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    [Guid("a5cd92ff-29be-454c-8d04-d82879fb3f1b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVirtualDesktopManager
    {
        Boolean IsWindowOnCurrentVirtualDesktop(IntPtr topLevelWindow);
        Guid GetWindowDesktopId(IntPtr topLevelWindow);
        /// <summary>
        /// The desktop ID is passed by ref because the native method takes a pointer to the GUID.
        /// </summary>
        void MoveWindowToDesktop(IntPtr topLevelWindow, ref Guid desktopId);
    }
}
