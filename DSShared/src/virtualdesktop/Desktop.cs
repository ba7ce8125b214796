using System;
using DSShared.com.lanmeno.dsclient.virtualdesktop.interop;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop
{
    /// <summary>
    /// A Windows 10 virtual desktop, and the questions the agent asks about them.
    /// </summary>
    public class Desktop
    {
        private static bool initialized = false;

        private IVirtualDesktop desktop;

        private Desktop(IVirtualDesktop desktop)
        {
            this.desktop = desktop;
        }

        private static void initialize()
        {
            if (!initialized)
            {
                ComObjects.Initialize();
                initialized = true;
            }
        }

        public static int DesktopCount
        {
            get
            {
                initialize();
                return ComObjects.VirtualDesktopManagerInternal.GetCount();
            }
        }

        public static Desktop Current
        {
            get
            {
                initialize();
                return new Desktop(ComObjects.VirtualDesktopManagerInternal.GetCurrentDesktop());
            }
        }

        public static bool IsWindowOnCurrentVirtualDesktop(IntPtr hWnd)
        {
            initialize();
            return ComObjects.VirtualDesktopManager.IsWindowOnCurrentVirtualDesktop(hWnd);
        }
    }
}
