/*
 * Provides the patcher's lazily created shared logger, which writes to DSPatcher.log under the
 * user log path from GUtilCtrl.
 */
using DSShared.com.lanmeno.dsclient.util;

namespace DSPatcher.com.lanmeno.dsclient.patcher.util
{
    public class Logger : DSShared.com.lanmeno.dsclient.util.Logger
    {
        public static Logger thisInstance;


        public static Logger getInstance()
        {
            if (thisInstance == null)
                thisInstance = new Logger();
            return thisInstance;
        }

        public override string getLogFilename()
        {
            return GUtilCtrl.getInstance().getUserLogPath("DSPatcher.log");
        }
    }
}
