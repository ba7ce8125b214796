/*
 * Sets up process-wide error handling, then opens a RestoreForm for the single command-line
 * argument. Any unhandled exception shows its message in a box and ends the process.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace DSRestore
{
    static class RestoreMain
    {
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        private static void CurrentDomain_UnhandledException(
            Object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.ExceptionObject as Exception;
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Exiting inside finally ends the process even if showing the message throws.
                Environment.Exit(0);
            }
        }

        public static void Application_ThreadException(
            Object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show(e.Exception.Message);
            }
            finally
            {
                // Exiting here, rather than letting the message loop continue, keeps the form from
                // running in a possibly broken state.
                Environment.Exit(0);
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Both handlers are attached before anything else runs. UnhandledException covers
            // exceptions on any thread, and ThreadException covers those raised in the UI message
            // loop.
            AppDomain.CurrentDomain.UnhandledException +=
				new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ThreadException += 
                new ThreadExceptionEventHandler(Application_ThreadException);
            // With zero or several arguments the program exits quietly without opening a window.
            if (args.Length != 1)
            {
                return;
            }
            try
            {
                // This must run before any window exists. If the native call fails, the exception
                // is swallowed and startup continues.
                SetProcessDPIAware();
            }
            catch(Exception) { }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new RestoreForm(args[0]));
        }
    }
}
