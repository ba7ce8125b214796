/*
 * Declares a COM interface bound by its GUID. PreserveSig returns each HRESULT as an int rather
 * than throwing, and the problem code is marshalled as a 32-bit unsigned value.
 */
using System;
using System.Runtime.InteropServices;

namespace DSLib.com.lanmeno.dslib.form.web
{
    [ComImport, Guid( "79eac9d7-bafa-11ce-8c82-00aa004ba90b" ),InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IHttpSecurity
    {
        [PreserveSig]
        int GetWindow([In] ref Guid rguidReason, [In, Out] ref IntPtr phwnd);

        [PreserveSig]
        int OnSecurityProblem([In, MarshalAs(UnmanagedType.U4)] uint dwProblem);
    }

}
