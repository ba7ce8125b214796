using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.util
{
    /// <summary>
    /// DSShared's Logger writing to the deploy service's own log files in the user log folder: the
    /// service log, the WJIP log and the log of WJIP files given up after their retries.
    /// </summary>
    public class Logger : DSShared.com.lanmeno.dsclient.util.Logger
    {
        public static new Logger thisInstance = null;
        public static Logger wjipInstance = null;
        public static Logger wjipFailInstance = null;

        private string logFileFormat;

        public Logger(string logFileFormat)
        {
            this.logFileFormat = logFileFormat;
        }

        public static new Logger getInstance()
        {
            if (thisInstance == null)
                thisInstance = new Logger("DSDeploy.{0:yyyy.MM.dd}.log");
            return thisInstance;
        }

        public static Logger getWJIPInstance()
        {
            if (wjipInstance == null)
                wjipInstance = new Logger("WJIP.{0:yyyy.MM.dd}.log");
            return wjipInstance;
        }

        public static Logger getWJIPFailInstance()
        {
            if (wjipFailInstance == null)
                wjipFailInstance = new Logger("WJIPFail.{0:yyyy.MM.dd}.log");
            return wjipFailInstance;
        }

        public override string getLogFilename()
        {
            return GUtilCtrl.getInstance().getUserLogPath(String.Format(logFileFormat, DateTime.Now));
        }

        public void log(String format, params Object[] args)
        {
            logMsg(format, args);
        }
    }
}
