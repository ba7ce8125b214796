/*
 * COM array of objects. GetAt returns the element at a zero-based index, as the interface chosen
 * by the riid passed in.
 */
using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    [ComImport]
    [Guid("92ca9dcd-5622-4bba-a805-5e9f541bd8c9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectArray
    {
        UInt32 GetCount();
        /// <summary>
        /// Indexes run from 0 to GetCount() minus 1. A failing HRESULT is raised as an exception,
        /// because PreserveSig is not set.
        /// </summary>
        void GetAt(UInt32 iIndex, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }
}
