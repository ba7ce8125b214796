/*
 * Writes debug text and exception dumps straight to standard output, both through static helpers
 * and through an IDebug implementation that always reports debugging as on.
 */
using System;
using System.ServiceProcess;
using DSShared.com.lanmeno.dsclient.debug;

namespace DSUI.com.lanmeno.dsclient.ui.debug
{
    public class DebugConsole
    {
        public static void writeException(Exception e) {
            Console.WriteLine(e.ToString());
        }

        public static void debug(String str)
        {
            Console.WriteLine(str);
        }
    }

    public class DebugImpl : IDebug
    {
        public Boolean isDebug() {
            return true;
        }

        /// <summary>
        /// The color argument is ignored.
        /// </summary>
        public void debug(ConsoleColor c, String str) {
            Console.WriteLine(str);
        }

        public void debug(string str) 
        {
            Console.WriteLine(str);
        }

        public void writeException(Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
    }
}
