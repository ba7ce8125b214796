/*
 * EnumWindows callback that sorts each top-level window for MainWindowScanner. Invisible windows
 * and windows on another virtual desktop are dumped and skipped. Windows of processes that swCtrl
 * does not mark for watermarking are recorded with their z-order as plain windows. Windows of
 * watermark processes are matched against the configured check list by exe name and class name and
 * handed to SCP_CheckMainWnd. ScreenCheckProcessHelper has only an empty constructor.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd
{
    public class EnumWindowsClass_MainWindowScanner
    {
        private int desktopCount;
        /// <summary>
        /// Incremented for every enumerated window, skipped ones included, so z-order follows the
        /// full enumeration order starting at 1.
        /// </summary>
        private int zOrder;
        private MainWindowScanner mwScanner;
        public EnumWindowsClass_MainWindowScanner(MainWindowScanner scanner)
        {
            this.mwScanner = scanner;
            try
            {
                this.desktopCount = PlatformCtrl.getInstance().getDesktopCount();
            }
            catch (Exception e)
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.writeException(e);
                }
                // Falling back to 1 turns off the virtual-desktop check for this scan.
                this.desktopCount = 1;
            }
        }

        public void clean()
        {
        }

        public virtual bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lParam)
        {
            zOrder++;
            try
            {
                if (!NativeMethods.IsWindowVisible(hwnd))
                {
                    mwScanner.dumpOneLevelWindow(0, hwnd, "[NoVisibleWindow]");
                    return true;
                }
                // With a single desktop every window counts as current, and the per-window
                // platform query is skipped.
                if ((desktopCount > 1) && !PlatformCtrl.getInstance().isWindowOnCurrentVirtualDesktop(hwnd))
                {
                    mwScanner.dumpOneLevelWindow(0, hwnd, "[NotOnCurrentVirtualDesktop]");
                    return true;
                }

                int pid = 0;
                NativeMethods.GetWindowThreadProcessId(hwnd, out pid);
                ISWPolicyProcess pp = mwScanner.swCtrl.isWatermarkProcess(pid);
                if (pp == null)
                {
                    // Windows of other processes are still recorded with their z-order rather than
                    // dropped.
                    mwScanner.windowList.addWnd(hwnd, zOrder);
                    mwScanner.dumpOneLevelWindow(0, hwnd, "[NotTargetWindow]");
                    return true;
                }
                else
                {
                    StringBuilder lpClassName = new StringBuilder(256);
                    NativeMethods.GetClassName(hwnd, lpClassName, lpClassName.Capacity);
                    SWProcess swp = SWProcess.FactorySWProcess(pp);
                    // The check list is looked up by the process's exe name and the class name,
                    // which is read into a 256-character buffer.
                    ArrayList vlisttitle = ScreenListCtrl.getInstance().lookupCheckProcess(pp.getProcessNameExe(), lpClassName.ToString());
                    mwScanner.windowList.SCP_CheckMainWnd(mwScanner, swp, vlisttitle, hwnd, zOrder);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                Logger.getInstance().logException(e);
            }
            // Always returns true, so one failing window does not stop the enumeration.
            return true;
        }
    }

    public class ScreenCheckProcessHelper
    {
        public ScreenCheckProcessHelper()
        {
        }
    }
}
