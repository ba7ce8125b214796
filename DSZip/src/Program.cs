/*
 * Entry point of a WinForms tool started with two arguments: a command letter and a file path.
 * Main installs crash handlers that log and then end the process, and applies the configured
 * language to the culture. It then sends "z" to doCmd_Z, which reads a UTF-8 list of paths,
 * proposes an archive folder and name, and runs ZipForm over a ZipCtrl. It sends "u" to doCmd_U,
 * which proposes an output folder beside the archive and runs ZipForm over an UnzipCtrl. Both
 * commands ask the user in a modal dialog first and stop quietly on cancel; error texts come from
 * GUICtrl's resources.
 */
using System;
using System.Windows.Forms;
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Reflection;

using DSZip.com.lanmeno.dszip;
using DSZip.com.lanmeno.dszip.util;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property;

using DSZip.com.lanmeno.dszip.form;
using DSZip.com.lanmeno.dszip.form.ctrl;

using Logger = DSZip.com.lanmeno.dszip.util.Logger;

namespace DSZip
{
    static class Program
    {
        /// <summary>
        /// Sets the private static default-culture fields of CultureInfo through reflection, so the
        /// chosen culture replaces the process-wide default and not only the current thread's. Two
        /// field-name pairs are tried, each in its own try block, so a failure on the first pair
        /// does not skip the second; any failure is ignored and leaves the defaults as they were.
        /// </summary>
        public static void SetDefaultCulture(CultureInfo culture)
        {
            Type t = typeof(CultureInfo);
            try
            {
                t.InvokeMember("s_userDefaultCulture",
                System.Reflection.BindingFlags.SetField |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Static, null, culture, new object[] { culture });
                t.InvokeMember("s_userDefaultUICulture",
                System.Reflection.BindingFlags.SetField |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Static, null, culture, new object[] { culture });
            }
            catch { }
            try
            {
                t.InvokeMember("m_userDefaultCulture",
                System.Reflection.BindingFlags.SetField |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Static, null, culture, new object[] { culture });
                t.InvokeMember("m_userDefaultUICulture",
                System.Reflection.BindingFlags.SetField |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Static, null, culture, new object[] { culture });
            }
            catch { }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Handlers are attached before anything else so faults during setup are already
            // logged. CatchException sends exceptions from UI event handlers to
            // Application_ThreadException; this mode has to be set before any form or control
            // exists.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            Global.checkAndMakeDefaultDirectory(false);
            // The language from the user settings becomes the default culture and this thread's
            // culture and UI culture before any resource string is read, because ResourceManager
            // chooses the language at lookup time; even the argument error below appears in that
            // language.
            UISettingCtrl uisetting = new UISettingCtrl(new DSSettingCtrl());
            Program.SetDefaultCulture(new CultureInfo(uisetting.default_language));
            Thread.CurrentThread.CurrentCulture = new CultureInfo(uisetting.default_language);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(uisetting.default_language);

            // Exactly two arguments are required, e.g. z C:\temp\list.txt; any other count logs,
            // shows ErrorMsg1 and returns without opening a form.
            if (args.Length != 2)
            {
                //顯示錯誤訊息
                Logger.getInstance().logMsg("[DSZip] (Main) [錯誤] 參數錯誤. 傳入的參數不等於 2.");

                string msg = GUICtrl.getInstance().getResString("ErrorMsg1");
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(msg);

                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Turns off the WinForms check that throws when a control is used from a thread other
            // than the one that created it.
            Control.CheckForIllegalCrossThreadCalls = false;

            // Only z and u do anything; any other first argument falls through and Main simply
            // returns. This catch sees exceptions thrown directly in the commands, while
            // exceptions inside event handlers of a shown form go to Application_ThreadException.
            try
            {
            if (args[0] == "z")
            {
                doCmd_Z(args);
            }

            if (args[0] == "u")
            {
                doCmd_U(args);
            }
            }catch(Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(ex);
            }
        }

        /// <summary>
        /// Compresses the paths listed in the parameter file args[1], one per line. Only the first
        /// listed path decides the proposed folder and name; the whole list goes to ZipCtrl.
        /// </summary>
        private static void doCmd_Z(string[] args)
        {
            //確認參數檔是否存在, 如果不存在則跳出錯誤訊息.
            if (System.IO.File.Exists(args[1]) == false)
            {
                Logger.getInstance().logMsg("[DSZip] (doCmd_z) [錯誤] 參數檔({0})不存在, 無法執行壓縮.", args[1]);

                string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg2"), args[1]);
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(msg);
                return;
            }

            //讀取參數檔內容, 並檢查是否正確.
            string[] path_list = System.IO.File.ReadAllLines(args[1], Encoding.UTF8);
            // Only a file with zero lines is stopped here; blank lines are not filtered.
            if (path_list.Length == 0)
            {
                Logger.getInstance().logMsg("[DSZip] (doCmd_z) [錯誤] 參數檔({0})裏, 無任何要加密的檔案路徑.", args[1]);

                string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg3"), args[1]);
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(msg);
                return;
            }

            Logger.getInstance().logMsg("[DSZip] (doCmd_z) path_list[0] = {0}", path_list[0]);

            {
                //以使用者所選取的當一個檔案或者資料夾, 決定新產生的zip檔案名稱及位置.
                //選取的最上層資料夾名稱(或檔案名稱).zip

                string zipDir = Path.GetDirectoryName(Path.GetFullPath(path_list[0]));
                string zipFilename = "D-Security.dsz";

                // With one path the archive sits beside it: file C:\a\report.txt gives report.dsz
                // in C:\a, and folder C:\a\b gives b.dsz in C:\a.
                if (path_list.Length == 1)
                {
                    if (File.Exists(path_list[0]))
                    {
                        FileInfo tempfile = new FileInfo(path_list[0]);
                        zipFilename = tempfile.Name.Substring(0, tempfile.Name.Length - tempfile.Extension.Length) + ".dsz";
                    }else
                    {
                        zipFilename = new DirectoryInfo(path_list[0]).Name + ".dsz";
                    }
                }
                else
                {
                    // With several paths the archive is named after the folder holding the first
                    // item: file C:\a\b\x.txt and folder C:\a\b\c both give b.dsz inside C:\a\b. A
                    // first item that is itself a drive root keeps that root.
                    DirectoryInfo myselectFolder = null;
                    if (File.Exists(path_list[0]))
                    {
                        FileInfo tempfile = new FileInfo(path_list[0]);
                        myselectFolder = tempfile.Directory;
                    }else
                    {
                        DirectoryInfo tempfolder = new DirectoryInfo(path_list[0]);
                        if (tempfolder.Root.FullName.ToLower() == tempfolder.FullName.ToLower())
                        {
                            myselectFolder = tempfolder;
                        } else
                        {
                            myselectFolder = tempfolder.Parent;
                        }
                    }

                    // Case-insensitive root test: for a first item such as C:\x.txt the folder is
                    // the drive root, so the name comes from the item itself (x.dsz) and zipDir
                    // stays C:\.
                    if (myselectFolder.FullName.ToLower() == myselectFolder.Root.FullName.ToLower())
                    {
                        if (File.Exists(path_list[0]))
                        {
                            FileInfo tempfile = new FileInfo(path_list[0]);
                            zipFilename = tempfile.Name.Substring(0, tempfile.Name.Length - tempfile.Extension.Length) + ".dsz";
                        }
                        else
                        {
                            zipFilename = new DirectoryInfo(path_list[0]).Name + ".dsz";
                        }
                    }
                    else
                    {
                        zipDir = myselectFolder.FullName;
                        zipFilename = myselectFolder.Name + ".dsz";
                    }
                }


                //詢問使用者要把製作的zip檔, 要存放到哪裏及檔名
                CreateZipForm cz_form = new CreateZipForm();
                // The dialog gets the proposal and returns the user's choice in zipDir and
                // zipFilename; isOK false means cancel, which ends the command before any ZipCtrl
                // is created.
                cz_form.setForm(zipDir, zipFilename);
                cz_form.ShowDialog();

                if (!cz_form.isOK)
                {
                    Logger.getInstance().logMsg("[DSZip] (doCmd_z) CreateZipForm do cancel.");
                    return;
                }

                string xZip_file_name = System.IO.Path.Combine(cz_form.zipDir, cz_form.zipFilename);
                Logger.getInstance().logMsg("[DSZip] (doCmd_z) ZipFileName: {0}", xZip_file_name);

                ZipCtrl zipCtrl = new ZipCtrl(xZip_file_name, path_list);
                ZipForm zform = new ZipForm();
                zform.initZipForm(zipCtrl);
                // Application.Run makes ZipForm the main form of the message loop and returns only
                // when it closes.
                Application.Run(zform);
            }
            
        }

        private static void doCmd_U(string[] args)
        {
            //確認參數檔是否存在, 如果不存在則跳出錯誤訊息.
            if (System.IO.File.Exists(args[1]) == false)
            {
                Logger.getInstance().logMsg("[DSZip] (doCmd_u) [錯誤] 參數檔({0})不存在, 無法執行解壓縮.", args[1]);

                string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg4"));
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(msg);

                return;
            }

            // 預設解壓縮檔存放的位置
            string suggestUnzipPath = Path.Combine(Path.GetDirectoryName(args[1]), Path.GetFileNameWithoutExtension(args[1]));

            // The suggested folder is the archive path without its extension, e.g. C:\a\pack.dsz
            // gives C:\a\pack; the user may change it or cancel.
            SelectUnzipPathForm selform = new SelectUnzipPathForm();
            selform.setForm(suggestUnzipPath);
            selform.ShowDialog();

            if (!selform.isOK)
            {
                Logger.getInstance().logMsg("[DSZip] (doCmd_u) SelectUnzipPathForm do cancel.");
                return;
            }

            // Extraction runs under the same ZipForm as compression, given an UnzipCtrl built from
            // the archive and the chosen folder.
            UnzipCtrl unzipCtrl = new UnzipCtrl(args[1], selform.outputDir);
            ZipForm zform = new ZipForm();
            zform.initZipForm(unzipCtrl);
            Application.Run(zform);
        }

        /// <summary>
        /// Last stop for exceptions on any thread: logs the exception, then the finally block ends
        /// the process with exit code 0 even if logging throws.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSZip] 發生非預期的錯誤, 將強制結束 DSZip.(CurrentDomain_UnhandledException)");
                Exception ex = (Exception)e.ExceptionObject;
                Logger.getInstance().logException(ex);
                
            }
            finally
            {
                System.Environment.Exit(0);
            }


        }

        /// <summary>
        /// Gets exceptions from UI event handlers under CatchException mode, logs them and, in
        /// finally, ends the process with exit code 0, so the application never continues after
        /// such an error.
        /// </summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSZip] 發生非預期的錯誤, 將強制結束 DZip.(Application_ThreadException)");
                Logger.getInstance().logException(e.Exception);
                
            }
            finally
            {
                System.Environment.Exit(0);
            }


        }
    }
}
