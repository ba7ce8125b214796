/*
 * Sends the FTP controller's debug output to the main form, reporting debug as always on and
 * ignoring the requested console colour. Each message is framed by blank lines, and exceptions go
 * to the form's exception output. mainForm must exist before any of these calls.
 */
using DSBackupUtil.com.lanmeno.deploy.backup;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;
using System;

namespace DSBackupUtil.com.lanmeno.deploy.backup.form
{
    public class DebugTraceListener : IDebug
    {

        public bool isDebug()
        {
            return true;
        }

        public void debug(ConsoleColor c, String str)
        {
            debug(str);
        }

        public void debug(String str)
        {
            GUICtrl.getInstance().mainForm.outputMsg(Environment.NewLine + str + Environment.NewLine);
        }

        public void writeException(Exception ex)
        {
            GUICtrl.getInstance().mainForm.outputException(ex);
        }
    }

}
