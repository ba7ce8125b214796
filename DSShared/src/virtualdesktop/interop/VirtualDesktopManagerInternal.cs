using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    /// <summary>
    /// The shell's internal virtual-desktop manager: how many desktops there are and which one is
    /// current.
    /// </summary>
    public class VirtualDesktopManagerInternal
    {
        [ComImport]
        [Guid("f31574d6-b682-4cdc-bd56-1827860abec6")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IVirtualDesktopManagerInternal
        {
            int GetCount();
            void MoveViewToDesktop(object pView, IVirtualDesktop desktop);
            bool CanViewMoveDesktops(object pView);
            IVirtualDesktop GetCurrentDesktop();
        }

        private IVirtualDesktopManagerInternal manager;

        private VirtualDesktopManagerInternal(IVirtualDesktopManagerInternal manager)
        {
            this.manager = manager;
        }

        public static VirtualDesktopManagerInternal GetInstance()
        {
            var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
            object serviceObj;
            Guid serviceGuid = CLSID.VirtualDesktopManagerInternal;
            Guid interfaceGuid = typeof(IVirtualDesktopManagerInternal).GUID;
            shell.QueryService(ref serviceGuid, ref interfaceGuid, out serviceObj);
            return new VirtualDesktopManagerInternal((IVirtualDesktopManagerInternal)serviceObj);
        }

        public int GetCount()
        {
            return manager.GetCount();
        }

        public IVirtualDesktop GetCurrentDesktop()
        {
            return manager.GetCurrentDesktop();
        }
    }
}
