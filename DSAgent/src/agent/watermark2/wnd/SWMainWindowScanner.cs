using System;
using System.Text;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd
{
    /// <summary>
    /// One scan of the desktop's top-level windows into a new SWindowList (topmost first).
    /// </summary>
    public class MainWindowScanner
    {
        public SWatermarkCtrl swCtrl;
        public SWindowList windowList;

        public MainWindowScanner(SWatermarkCtrl ctrl)
        {
            this.swCtrl = ctrl;
            this.windowList = new SWindowList();
        }

        public void getShowList()
        {
            EnumWindowsClass_MainWindowScanner clazz = new EnumWindowsClass_MainWindowScanner(this);
            NativeMethods.EnumWindows(clazz.EnumWindowsDelegate, IntPtr.Zero);
            clazz.clean();
        }

        /// <summary>A top-level window met, for the watermark debug trace.</summary>
        public void dumpOneLevelWindow(int level, IntPtr hwnd, String msg)
        {
            dumpWindow(level, hwnd, msg);
        }

        public void dumpWindow(int level, IntPtr hwnd, String msg)
        {
            if (AgentDebugConfig.watermark_Debug != 1)
            {
                return;
            }
            StringBuilder sb = new StringBuilder(256);
            NativeMethods.GetClassName(hwnd, sb, sb.Capacity);
            DebugConsole.debug(DebugConsole.watermarkColor, String.Format("{0}[{1}] ({2}) \"{3}\" {4}",
                new String(' ', level * 2), hwnd.ToString("X8"), sb, NativeMethods.getWindowText(hwnd), msg));
        }
    }
}
