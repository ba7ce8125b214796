/*
 * Detects the running Windows release once, in the static constructor, and keeps one platform
 * object that callers fetch through getInstance. Subclasses override the window-rectangle, DPI,
 * virtual-desktop, DWM and helper-factory hooks. Each instance listens to system events: display
 * changes and remote session switches empty the per-monitor scale cache and the cached system
 * scaling factor, so both are recomputed lazily on next use. A console disconnect can also force a
 * logoff when configuration asks for it.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.watermark2;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using System.Runtime.InteropServices;

using DSShared.com.lanmeno.dsclient.virtualdesktop;
using DSAgent.com.lanmeno.dsclient.agent.platform.vd;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.property;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.platform
{
    public class PlatformCtrl
    {

        /// <summary>
        /// GetDeviceCaps indexes used by getSystemDpi for the logical and the actual desktop
        /// vertical resolution.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        /// <summary>
        /// Every branch of the static constructor assigns this field.
        /// </summary>
        public static PlatformCtrl thisInstance = null;
        public int mMajor;
        public int mMinor;
        public String osName;

        /// <summary>
        /// Maps a monitor handle to its boxed double scale factor from getScaleByWnd. It is
        /// replaced with an empty table on display or remote session changes, rather than cleared
        /// in place.
        /// </summary>
        public Hashtable scaleTableByMonitor = new Hashtable();
        private VDesktop vDesktop = new VDesktop();

        [DllImport("user32.dll", SetLastError = true)] private static extern bool ExitWindowsEx(uint uFlags, uint dwReason);



        static PlatformCtrl()
        {


            thisInstance = null;
            // Major 5 maps to the XP class and major 10 to the Windows 10 class; any other major,
            // including 6, is sorted by minor version.
            int osMajorVer = Environment.OSVersion.Version.Major;
            switch (osMajorVer)
            {
                case 5:
                    int osMinorVer5 = Environment.OSVersion.Version.Minor;
                    switch (osMinorVer5)
                    {
                        
                        case 0:
                            thisInstance = new PC_XP(5, 0, "Server 2000");
                            break;
                        case 1:
                            thisInstance = new PC_XP(5, 1, "XP");
                            break;
                        case 2:
                            thisInstance = new PC_XP(5, 2, "XP 64bit / Server 2003 / Server 2003 R2");
                            break;
                        default:
                            // An unknown 5.x minor version is treated as XP 5.1.
                            thisInstance = new PC_XP(5, 1, "XP");
                            break;
                    }
                    break;

                case 10:
                    thisInstance = new PC_Win10(10, 0, "Win10 / Server 2016");
                    break;
                
                default: 
                    int osMinorVer = Environment.OSVersion.Version.Minor;
                    switch (osMinorVer)
                    {
                        case 0:
                            thisInstance = new PlatformCtrl(6, 0, "Vista / Server 2008");
                            break;
                        case 1:
                        // Minor 1, and any minor not listed here such as 4, selects the Windows 7
                        // class.
                        default:
					        thisInstance = new PC_Win7(6, 1, "Win7 / Server 2008 R2");
						    break;
                        case 2:

                            // A reported 6.2 is refined by the registry product name. A name
                            // containing "Windows 8.1" gives 6.3, and "Windows 10" selects the
                            // Windows 10 class with version 10.0. Anything else, including a null
                            // name, stays 6.2.
                            String productName = getRegProductName();
                            if (productName != null && productName.Contains("Windows 8.1"))
                            {
                                thisInstance = new PlatformCtrl(6, 3, "Win8.1 / Server 2012 R2");

                            }
                            else if (productName != null && productName.Contains("Windows 10"))
                            {

                                thisInstance = new PC_Win10(10, 0, "Win10 / Server 2016");
                                

                            }
                            else
                            {
                                thisInstance = new PlatformCtrl(6, 2, "Win8 / Server 2012");
                            }

                            break;
                        case 3:
                            thisInstance = new PlatformCtrl(6, 3, "Win8.1 / Server 2012 R2");
                            break;

                    }
                    break;

            }

        }


        public static PlatformCtrl getInstance()
        {
            return thisInstance;
        }


        /// <summary>
        /// Reads ProductName under HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion; a missing
        /// value comes back as null.
        /// </summary>
        public static String getRegProductName()
        {

            return (String)(Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion").GetValue("ProductName"));


        }





        public PlatformCtrl(int major, int minor, String name)
        {
            this.mMajor = major;
            this.mMinor = minor;
            this.osName = name;


            // Handlers are attached to the static SystemEvents and never detached here, so each
            // instance stays subscribed for the life of the process.
            SystemEvents.DisplaySettingsChanged += new EventHandler(this.SystemEvents_DisplaySettingsChanged);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(this.SystemEvents_SessionSwitch);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.OnPowerChange);
            SystemEvents.SessionEnding += new SessionEndingEventHandler(this.SystemEvents_SessionEnding);
            SystemEvents.SessionEnded += new SessionEndedEventHandler(this.SystemEvents_SessionEnded);

        }

        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            Logger.getInstance().logMsg("[DSAgent] [PlatformCtrl] (SessionEnded) - " + e.Reason);
            DebugConsole.debug("[PlatformCtrl] (SessionEnded) - " + e.Reason);
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Logger.getInstance().logMsg("[DSAgent] [PlatformCtrl] (SessionEnding) - " + e.Reason);
            DebugConsole.debug("[PlatformCtrl] (SessionEnding) - " + e.Reason);
        }

        public virtual String getPlatformName()
        {
            return "Default Platform";

        }

        public void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            

            // Dropping both caches forces getScaleByWnd and getSystemDpi to recompute from the new
            // display layout; -1 is the marker that getSystemDpi checks before recomputing.
            scaleTableByMonitor = new Hashtable();
            systemDpi = -1;

        }


        public void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Logger.getInstance().logMsg("[DSAgent] [PlatformCtrl] (SessionSwitch) - " + e.Reason);
			
			DebugConsole.debug("[PlatformCtrl] (SessionSwitch) - " + e.Reason);
            

            // Remote connects and disconnects are handled like a display change, so the same two
            // caches are reset.
            if (e.Reason == SessionSwitchReason.RemoteConnect || e.Reason ==SessionSwitchReason.RemoteDisconnect)
            {
                DebugConsole.debug("[PlatformCtrl] (SessionSwitch) - clean ScaleTableByMonitor table ");
                scaleTableByMonitor = new Hashtable();
                systemDpi = -1;
            }

            // Flags of only EWX_FORCE carry no shutdown or reboot bit, so ExitWindowsEx logs the
            // session off without waiting for applications; its return value is not used.
            if (ConfigListCtrl.getInstance().alwaysSessionLogOff() && e.Reason == SessionSwitchReason.ConsoleDisconnect)
            {

                Logger.getInstance().logMsg("[DSAgent] Eanble AlwaysSessionLogOff, 所以強制登出該 Windows Session.");
                const uint EWX_FORCE = 0x04;

                ExitWindowsEx(EWX_FORCE, 0);
            }


        }

        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            Logger.getInstance().logMsg("[DSAgent] [PlatformCtrl] (OnPowerChange) - " + e.Mode);
            DebugConsole.debug("[PlatformCtrl] (OnPowerChange) - " + e.Mode);
        }



        /// <summary>
        /// Static and shared by all instances, though it is reset by instance handlers; a negative
        /// value means it has not been computed yet.
        /// </summary>
        private static float systemDpi = -1;
        public virtual float getSystemDpi()
        {
            if (systemDpi < 0)
            {
                IntPtr hDC = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).GetHdc();
                int LogicalScreenHeight = GetDeviceCaps(hDC, (int)DeviceCap.VERTRES);

                // The cached value is a ratio of actual desktop height over logical height: 2160 /
                // 1080 gives 2.0, and the result is 1.0 when no scaling applies.
                float ScreenScalingFactor = (float)GetDeviceCaps(hDC, (int)DeviceCap.DESKTOPVERTRES) / (float)LogicalScreenHeight;
                systemDpi = ScreenScalingFactor;

            }
            return systemDpi;
        }


        [DllImport("gdi32.dll")] static extern int GetDeviceCaps(IntPtr hdc, int nIndex);




        public virtual bool isSupportDWM_Now()
        {
            return false;
        }



        public virtual double getScaleByWnd(IntPtr wnd)
        {
            try
            { 
                // Cached factors are keyed by monitor handle, so windows on the same monitor share
                // one lookup until the next reset.
                IntPtr mon = NativeMethods.MonitorFromWindow(wnd, 2);
                if (scaleTableByMonitor[mon] != null)
                {
                    return (double)scaleTableByMonitor[mon];
                }




                NativeMethods.MonitorInfoEx monitorInfo = new NativeMethods.MonitorInfoEx();
                monitorInfo.Init();
                NativeMethods.GetMonitorInfo(mon, ref monitorInfo);

                // W and H are the monitor rectangle as GetMonitorInfo reports it, while
                // dmPelsWidth is the width of the current display mode. Their ratio is the scale:
                // for example, 2880 / 1920 = 1.5.
                int W = monitorInfo.Monitor.Right - monitorInfo.Monitor.Left;
                int H = monitorInfo.Monitor.Bottom - monitorInfo.Monitor.Top;
                NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
                dm.dmSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.DEVMODE));
                dm.dmDriverExtra = 0;
                NativeMethods.EnumDisplaySettings(monitorInfo.DeviceName, NativeMethods.ENUM_CURRENT_SETTINGS, ref dm);

                int curW = dm.dmPelsWidth;
                int curH = dm.dmPelsHeight;

                double rX = (double)(curW) / (double)(W);
                double rY = (double)(curH) / (double)(H);


                scaleTableByMonitor[mon] = rX;

                return rX;
            }
            catch(Exception e)
            {
                DebugConsole.writeException(e);
                Logger.getInstance().logException(e);
                // Any failure falls back to a factor of 1, which leaves rectangles unscaled. This
                // fallback is not cached, so the next call tries again.
                return 1;
            }
        }



        /// <summary>
        /// Base behaviour: physical and logical rectangles are both the raw GetWindowRect result,
        /// with no scaling.
        /// </summary>
        public virtual NativeMethods.RECT getWindowRect_Physical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);
            return rect;
        }


        public virtual NativeMethods.RECT getWindowRect_Logical(IntPtr wnd)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(wnd, ref rect);
            return rect;
        }




        public virtual NativeMethods.PROCESS_DPI_AWARENESS getProcessDpiAwareness(IntPtr procHandle)
        {
            // Default for platforms without an override; the Win7 class reports system-aware
            // instead, and the Win10 class asks the system.
            return NativeMethods.PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE;
        }


        /// <summary>
        /// Returns the same shared VDesktop on every call, consistent with getDesktopCount
        /// reporting one desktop.
        /// </summary>
        public virtual VDesktop getCurrentDesktop()
        {
            return vDesktop;
        }


        public virtual int getDesktopCount()
        {
            return 1;
        }

        public virtual bool isWindowOnCurrentVirtualDesktop(IntPtr hwnd)
        {
            return true;
        }



        /// <summary>
        /// Builds the layered-window helper for the frame's window, using its current rectangle
        /// size and its process DPI awareness. The XP class overrides this to build the XP variant.
        /// </summary>
        public virtual UpdateLayeredWindowIndirectHelper factoryUpdateLayeredWindowIndirectHelper(SWMain_CysatoFrame swMain_CysatoFrame)
        {

            NativeMethods.PROCESS_DPI_AWARENESS pAware = swMain_CysatoFrame.swProcess.swPolicyProcess.getProcessAware();

            return new UpdateLayeredWindowIndirectHelper(swMain_CysatoFrame.cysatoFrameWnd, swMain_CysatoFrame.getWnRectangle().Width, swMain_CysatoFrame.getWnRectangle().Height, pAware);

        }


        public virtual SWFW_UpdateLayeredWindowHelper factorySWFW_UpdateLayeredWindowHelper()
        {
            return new SWFW_UpdateLayeredWindowHelper();
        }



    }
}
