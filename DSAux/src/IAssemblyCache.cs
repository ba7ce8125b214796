/*
 * Declares a COM interface for installing, querying and uninstalling assemblies in an assembly
 * cache. It is a ComImport interface, so its methods map to vtable slots in declaration order, and
 * members must not be reordered or inserted. PreserveSig makes each method return the raw HRESULT
 * as an int instead of throwing on failure.
 */
using System;
using System.Runtime.InteropServices;

[ComImportAttribute()]
[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
[GuidAttribute("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
interface IAssemblyCache
{
    [PreserveSig()]
    int UninstallAssembly(uint dwFlags,
                       [MarshalAs(UnmanagedType.LPWStr)]
                        String pszAssemblyName,
                       IntPtr pvReserved,
                       out uint pulDisposition);

    [PreserveSig()]
    int QueryAssemblyInfo(uint dwFlags,
                       [MarshalAs(UnmanagedType.LPWStr)]
                        String pszAssemblyName,
                       IntPtr pAsmInfo);

    [PreserveSig()]
    int CreateAssemblyCacheItem(uint dwFlags,
                       IntPtr pvReserved,
                       out IntPtr ppAsmItem,
                       [MarshalAs(UnmanagedType.LPWStr)]
                          String pszAssemblyName);

    [PreserveSig]
    int CreateAssemblyScavenger(out object ppAsmScavenger);

    [PreserveSig()]
    int InstallAssembly(uint dwFlags,
                       [MarshalAs(UnmanagedType.LPWStr)]
                        String pszManifestFilePath,
                       IntPtr pvReserved);
}
