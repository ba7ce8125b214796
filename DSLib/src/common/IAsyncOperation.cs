/*
 * Declares an IUnknown-based COM interface bound by the GUID in its attribute. Its method order
 * must match the native layout, and without PreserveSig a failing HRESULT surfaces as an
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DSLib.com.lanmeno.dslib.form.common
{
    [ComImport, Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAsyncOperation
    {
        void SetAsyncMode([In] int fDoOpAsync);
        void GetAsyncMode(out int pfIsOpAsync);
        void StartOperation([In] IBindCtx pbcReserved);
        void InOperation(out int pfInAsyncOp);
        void EndOperation([In] int hResult, [In] IBindCtx pbcReserved, [In] uint dwEffects);
    }
}
