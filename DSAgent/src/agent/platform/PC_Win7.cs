/*
 * Supplies the Windows 7 behaviour of the platform layer. GetWindowRect is taken as physical
 * coordinates, and logical ones are derived by dividing by the base class's per-monitor factor.
 * The process is always reported as system DPI aware, and DWM composition is queried live.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.platform
{
    public class PC_Win7 : PlatformCtrl
    {
        public PC_Win7(int major, int minor, String name) : base(major, minor, name) {


        }

        public override String getPlatformName()
        {
            return "Win7";
        }

        public override NativeMethods.RECT getWindowRect_Physical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);
            return rect;
        }

        public override NativeMethods.RECT getWindowRect_Logical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);


            // This is the inverse of the Windows 10 mapping: with a factor of 1.5, Right 300
            // becomes 200, and a factor of 1 from a failed lookup leaves the rectangle unchanged.
            double r = getScaleByWnd(wnd);
            rect.Left = (int)(rect.Left / r);
            rect.Top = (int)(rect.Top / r);
            rect.Right = (int)(rect.Right / r);
            rect.Bottom = (int)(rect.Bottom / r);

            return rect;

        }




        public override NativeMethods.PROCESS_DPI_AWARENESS getProcessDpiAwareness(IntPtr procHandle)
        {
            return NativeMethods.PROCESS_DPI_AWARENESS.PROCESS_SYSTEM_DPI_AWARE;
        }


        public override bool isSupportDWM_Now()
        {
            try
            {
                bool isDwmEnable = false;
                NativeMethods.DwmIsCompositionEnabled(out isDwmEnable);
                return isDwmEnable;

            }
            catch (Exception e)
            {
                // Any failure of the query is reported as composition being off.
                DebugConsole.writeException(e);
                return false;
            }
        }

    }
}
