/*
 * Starts the backup utility's Windows Forms UI. It first installs handlers that log any uncaught
 * exception and then end the process, opts into DPI awareness and prepares default directories. It
 * then runs the main form that GUICtrl builds. The order matters: GUICtrl.initGUICtrl loads the
 * backup server settings into the data model before createMainForm builds the form that shows
 * them.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using DSBackupUtil.com.lanmeno.deploy.backup;

namespace DSBackupUtil
{
    static class Program
    {
        [DllImport("user32.dll", SetLastError = false)]
        public static extern bool SetProcessDPIAware();
        /// <summary>
        /// main 放入程式進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // UI-thread exceptions reach this handler because CatchException mode is set just
            // below; other uncaught exceptions go to the AppDomain handler.
            Application.ThreadException += new
            ThreadExceptionEventHandler(Application_ThreadException);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException +=  new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // The empty catch lets startup continue if the user32 entry point cannot be called.
            try { SetProcessDPIAware(); }
            catch (Exception) { }

            Global.checkAndMakeDefaultDirectory(false);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Control.CheckForIllegalCrossThreadCalls = false;
            GUICtrl.getInstance().initGUICtrl();
            Application.Run(GUICtrl.getInstance().createMainForm());
        }

        static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSBackupUtil] 發生非預期的錯誤, 將強制結束 DSBackupUtil.(CurrentDomain_UnhandledException)");
                // ExceptionObject is cast directly, so a thrown non-Exception object would make
                // the cast itself fail; the finally still exits.
                Exception ex = (Exception)e.ExceptionObject;
                Logger.getInstance().logException(ex);
            }
            finally
            {
                // Exit sits in finally so the process ends with code 0 even when logging throws.
                Environment.Exit(0);
            }
        }

        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSBackupUtil] 發生非預期的錯誤, 將強制結束 DSBackupUtil.(Application_ThreadException)");
                Logger.getInstance().logException(e.Exception);
            }
            finally
            {
                Environment.Exit(0);
            }
        }
    }
}
