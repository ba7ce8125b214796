/*
 * Supplies the Windows 10 behaviour of the platform layer. Window rectangles are treated as
 * logical coordinates and scaled up by the base class's per-monitor factor. DPI awareness is
 * queried from the system, and virtual desktop queries go to the shared Desktop helper. DWM and
 * desktop lookups fall back to fixed answers when the native call throws.
 */
using DSAgent.com.lanmeno.dsclient.agent.platform.vd;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.virtualdesktop;
using System;

namespace DSAgent.com.lanmeno.dsclient.agent.platform
{
    public class PC_Win10 : PlatformCtrl
    {
        public PC_Win10(int major, int minor, String name) : base(major, minor, name) {



        }

        public override String getPlatformName()
        {
            return "Win10";
        }


        /// <summary>
        /// Scales the raw GetWindowRect result up by the monitor factor: with a factor of 1.5, Left
        /// 100 becomes 150, and each cast truncates toward zero.
        /// </summary>
        public override NativeMethods.RECT getWindowRect_Physical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);

            double r = getScaleByWnd(wnd);
            rect.Left = (int)(rect.Left * r);
            rect.Top = (int)(rect.Top * r);
            rect.Right = (int)(rect.Right * r);
            rect.Bottom = (int)(rect.Bottom * r);

            return rect;
        }



        public override NativeMethods.RECT getWindowRect_Logical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);
            return rect;
        }




        public override NativeMethods.PROCESS_DPI_AWARENESS getProcessDpiAwareness(IntPtr procHandle)
        {
            NativeMethods.PROCESS_DPI_AWARENESS ret = NativeMethods.PROCESS_DPI_AWARENESS.PROCESS_SYSTEM_DPI_AWARE;

            // ret is returned as the call leaves it; the status code of the call is not consulted.
            NativeMethods.GetProcessDpiAwareness(procHandle, out ret);

            return ret;

        }



        public override VDesktop getCurrentDesktop()
        {
            // Each call builds a new object that captures whichever desktop is current at that
            // moment.
            return new VDesktop_Win10();
        }


        public override int getDesktopCount()
        {
            return Desktop.DesktopCount;
        }


        public override bool isWindowOnCurrentVirtualDesktop(IntPtr hwnd)
        {
            try
            {
                return Desktop.IsWindowOnCurrentVirtualDesktop(hwnd);
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                // A failed lookup counts the window as on the current desktop, which matches the
                // base class default.
                return true;
            }
        }


        public override bool isSupportDWM_Now()
        {

            try
            {
                bool isDwmEnable = false;
                NativeMethods.DwmIsCompositionEnabled(out isDwmEnable);
                return isDwmEnable;

            }
            catch(Exception e)
            {
                DebugConsole.writeException(e);
                return false;
            }
        }

    }
}
