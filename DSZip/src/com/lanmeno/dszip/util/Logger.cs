/*
 * Single Logger created on first use that keeps the shared logger's behavior and only directs
 * output to DSZip.log in the user log folder.
 */
using DSShared.com.lanmeno.dsclient.util;

namespace DSZip.com.lanmeno.dszip.util
{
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
            return GUtilCtrl.getInstance().getUserLogPath("DSZip.log");
        }
    }
}
