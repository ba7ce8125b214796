using System;
using DSUI.com.lanmeno.dsclient.ui.system.platform;

namespace DSUI.com.lanmeno.dsclient.ui.system
{
    /// <summary>
    /// The operating system the front end runs on, and its platform helper (XP has no vault
    /// driver to check and maps network folders its own way).
    /// </summary>
    public class SystemCtrl
    {
        private static SystemCtrl thisInstance;

        public WindowsPlatform platform;

        public static SystemCtrl getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new SystemCtrl();
            }
            return thisInstance;
        }

        public SystemCtrl()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 5)
            {
                platform = new WP_XP();
            }
            else
            {
                platform = new WindowsPlatform();
            }
        }

        /// <summary>
        /// Windows 8 and later (NT 6.2 and up).
        /// </summary>
        public bool isWin8OS()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT
                && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 2));
        }
    }
}
