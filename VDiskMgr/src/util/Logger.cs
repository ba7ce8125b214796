using DSShared.com.lanmeno.dsclient.util;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.util
{
    /// <summary>
    /// Same logger as the shared one, but it writes to VDiskMgr.log in the user log path.
    /// </summary>
    public class Logger : DSShared.com.lanmeno.dsclient.util.Logger
    {
        public static Logger thisInstance;
        public static Logger getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new Logger();
            }
            return thisInstance;
        }

        public override string getLogFilename()
        {
            return GUtilCtrl.getInstance().getUserLogPath("VDiskMgr.log");
        }
    }
}
