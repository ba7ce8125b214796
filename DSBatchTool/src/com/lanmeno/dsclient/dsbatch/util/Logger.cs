/*
 * Batch-tool logger that reuses the shared logger and only chooses its file name. getInstance
 * creates it on first use.
 */
using System;

using DSBatchTool.com.lanmeno.dsclient.dsbatch;
using DSShared.com.lanmeno.dsclient.util;




namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.util
{
    public class Logger : DSShared.com.lanmeno.dsclient.util.Logger
    {
        public static Logger thisInstance = null;
        public static Logger getInstance()
        {
            if (thisInstance == null) thisInstance = new Logger();
            return thisInstance;
        }

        public static String LogFile_DateFormat = "DSBatchTool.{0:yyyy.MM.dd}.log";

        /// <summary>
        /// The date placeholder is filled with DateTime.Now, so the name changes each calendar day,
        /// following the pattern DSBatchTool.yyyy.MM.dd.log. The name is then passed to
        /// Global.getWorkingBatchEndFile.
        /// </summary>
        public override string getLogFilename()
        {
            return Global.getWorkingBatchEndFile(String.Format(LogFile_DateFormat, DateTime.Now));
        }

        public Logger()
            : base()
        {
        }
    }
}
