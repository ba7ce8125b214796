using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    /// <summary>
    /// The shell's collection of application views; obtained by ComObjects, none of its methods
    /// is called.
    /// </summary>
    [ComImport]
    [Guid("1841c6d7-4f9d-42c0-af41-8747538f10e5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationViewCollection
    {
    }
}
