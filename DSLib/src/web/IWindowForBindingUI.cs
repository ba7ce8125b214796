/*
 * Declares a COM interface bound by its GUID. PreserveSig returns GetWindow's HRESULT directly,
 * and the window handle travels in both directions.
 */
using System;
using System.Runtime.InteropServices;


namespace DSLib.com.lanmeno.dslib.form.web
{
    [ComImport, Guid( "79eac9d5-bafa-11ce-8c82-00aa004ba90b" ),InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IWindowForBindingUI
    {
        [PreserveSig]
        int GetWindow([In] ref Guid rguidReason, [In, Out] ref IntPtr phwnd);
    }
}
