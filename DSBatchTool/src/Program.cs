/*
 * Entry point of a batch scan tool. It installs crash handlers that log and exit, then takes an
 * ini path and a private key from the command line. It loads settings and jobs through the GUICtrl
 * singleton and then either shows JobScanForm or runs the scan with no window. Every early exit
 * returns silently: too few arguments, a missing ini file, a batch-test-mode mismatch, or no jobs.
 * The first GUICtrl.getInstance() call builds the shared controllers, and it happens only after
 * the default directory has been prepared.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using System.Threading;

using DSShared.com.lanmeno.dsclient.util;
using DSBatchTool.com.lanmeno.dsclient.dsbatch;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.scan;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.ui;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool
{
    static class Program
    {
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();


        /// <summary>
        /// Turns the assembly's CodeBase file URI into a plain folder path. UriBuilder.Path keeps
        /// escapes such as %20, UnescapeDataString restores the spaces, and GetDirectoryName drops
        /// the file name.
        /// </summary>
        public static string getAssemblyDirectory()
        {
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }

        /// <summary>
        /// Writes the culture into CultureInfo's private static default fields by reflection. Two
        /// field-name pairs are tried in separate try blocks. A field that is absent in the running
        /// runtime makes InvokeMember throw, and that failure is swallowed, so the other pair is
        /// still attempted.
        /// </summary>
        public static void SetDefaultCulture(CultureInfo culture)
        {
            Type type = typeof(CultureInfo);
            try
            {
                type.InvokeMember("s_userDefaultCulture",
                    BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static,
                                   null, culture, new object[] { culture });
                type.InvokeMember("s_userDefaultUICulture",
                    BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static,
                                   null, culture, new object[] { culture });
            }
            catch { }

            try
            {
                type.InvokeMember("m_userDefaultCulture",
                    BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static,
                                   null, culture, new object[] { culture });
                type.InvokeMember("m_userDefaultUICulture",
                    BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static,
                                   null, culture, new object[] { culture });
            }
            catch { }
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.ThreadException +=
new ThreadExceptionEventHandler(Application_ThreadException);
            // CatchException sends exceptions on the UI thread to Application_ThreadException. It
            // must be set before any control is created, which is why the handlers are wired
            // first.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // A failure here, such as the user32 entry point being unavailable, is ignored and
            // startup continues without DPI awareness.
            try
            {
                SetProcessDPIAware();
            }
            catch (Exception)
            {

            }


            Global.checkAndMakeDefaultDirectory();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Control.CheckForIllegalCrossThreadCalls = false;

            // Expected arguments are the ini file path, the private key and an optional write
            // token. With fewer than two the process ends without output.
            if (args.Length < 2)
                return;

            String iniFilename = args[0];

            if (!File.Exists(iniFilename))
                return;

            GUICtrl.getInstance().iniCtrl.loadIni(iniFilename);
            GUICtrl.getInstance().iniCtrl.cmd_privateKey = args[1];
            if (args.Length >= 3) GUICtrl.getInstance().iniCtrl.cmd_writeToken = args[2];



            // When the ini asks for batch test mode but the DS settings do not allow it, the run
            // stops before any job is loaded.
            if (GUICtrl.getInstance().iniCtrl.batchTestMode && !GUICtrl.getInstance().dsSettingCtrl.isBatchTestMode())
            {
                return;
            }

            SetDefaultCulture(new CultureInfo(GUICtrl.getInstance().uiSettingCtrl.default_language));
            Thread.CurrentThread.CurrentCulture = new CultureInfo(GUICtrl.getInstance().uiSettingCtrl.default_language);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(GUICtrl.getInstance().uiSettingCtrl.default_language);

            GUICtrl.getInstance().event_load_jobs(iniFilename);
            if (GUICtrl.getInstance().jobCtrl.jobList.Count == 0)
                return;

            GUICtrl.getInstance().mainForm = new JobScanForm();
            GUICtrl.getInstance().mainForm.initForm();
            // With UIMode true, the message loop owns the process until the form closes. With
            // UIMode false, the scan runs on this thread and event_gui_exit then ends the process
            // with exit code 0.
            if (GUICtrl.getInstance().iniCtrl.uiMode)
            {
                Application.Run(GUICtrl.getInstance().mainForm);
                return;
            }
            GUICtrl.getInstance().mainForm.handleScan();
            GUICtrl.getInstance().event_gui_exit();
        }

        /// <summary>
        /// Logs a fixed message plus the exception, then exits with code 0 from finally, so the
        /// process ends even if logging itself throws.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSBatchTool] 發生非預期的錯誤, 將強制結束 DSBatchTool." + "(CurrentDomain_UnhandledException)");
                Exception ex = (Exception)e.ExceptionObject;
                Logger.getInstance().logException(ex);
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Same pattern for exceptions raised on the UI thread, which reach this handler because of
        /// the CatchException mode set in Main.
        /// </summary>
        public static void Application_ThreadException(object sender,
ThreadExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSBatchTool] 發生非預期的錯誤, 將強制結束 DSBatchTool."
                    + "(Application_ThreadException)");
                Logger.getInstance().logException(e.Exception);
            }
            finally
            {
                Environment.Exit(0);
            }
        }
    }
}
