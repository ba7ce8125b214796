using System;
using DSShared.com.lanmeno.dsclient.util;

namespace DSValidateCmd.com.lanmeno.dsvalidate
{
    /// <summary>
    /// The validators' output: each line goes to the console and to the log.
    /// </summary>
    public class CmdCtrl
    {
        public static CmdCtrl thisInstance = null;
        public static CmdCtrl getInstance()
        {
            if (thisInstance == null)
                thisInstance = new CmdCtrl();
            return thisInstance;
        }

        public void output(String format, params Object[] args)
        {
            String line = (args == null || args.Length == 0) ? format : String.Format(format, args);
            Console.WriteLine(line);
            Logger.getInstance().logMsg("[DSValidateCmd] " + line);
        }

        public void writeException(Exception ex)
        {
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.StackTrace);
            Logger.getInstance().logException(ex);
        }
    }
}
