using System;
using System.IO;
using System.Text;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Appends time-stamped lines to the day's log file of the user log folder. The tools
    /// subclass it to write to their own file through getLogFilename.
    /// </summary>
    public class Logger
    {
        public static Logger thisInstance = null;
        public static Logger getInstance()
        {
            if (thisInstance == null)
                thisInstance = new Logger();
            return thisInstance;
        }

        private object writeLock = new object();

        public Logger()
        {
        }

        public virtual string getLogFilename()
        {
            return GUtilCtrl.getInstance().getUserLogPath(String.Format(Global.DSLogFile_DateFormat, DateTime.Now));
        }

        public void logMsg(String msg)
        {
            writeLine(msg);
        }

        public void logMsg(String format, params Object[] args)
        {
            writeLine(args == null || args.Length == 0 ? format : String.Format(format, args));
        }

        public void logDebug(String component, String msg)
        {
            writeLine("[" + component + "] " + msg);
        }

        public void logException(Exception e)
        {
            logException(e, true);
        }

        /// <summary>
        /// With isDetail the whole exception with its stack is written, otherwise only its type
        /// and message.
        /// </summary>
        public void logException(Exception e, bool isDetail)
        {
            if (e == null)
                return;
            writeLine(isDetail ? e.ToString() : e.GetType().FullName + ": " + e.Message);
        }

        protected void writeLine(String msg)
        {
            lock (writeLock)
            {
                try
                {
                    File.AppendAllText(getLogFilename(), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + msg + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception)
                { }
            }
        }
    }
}
