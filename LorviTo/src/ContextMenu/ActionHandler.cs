/*
 * Handles the context-menu actions on files: opening, encrypting, decrypting, authorizing, moving
 * out of the vault, requesting decryption, restoring, changing keys, compressing and showing
 * properties. OpenFiles takes each path through a fixed chain: an existence check, the exclusion
 * rules, the login state read once at the start, an optional image-viewer route, and an
 * allowed-process check on the associated application. Only then does it hand the path to
 * DSLauncher, which opens it later on a shared background thread. The encryption-type actions each
 * create a small nested helper that starts its own thread to call D_InterfaceBroker, and that
 * shows a localized PopupMessage if the call throws. CompressFiles and ChangeKey write a list or
 * INI file and start a separate tool with that file as its argument.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Principal;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using LorviTo.Tools;

namespace LorviTo.ContextMenu
{
    class ActionHandler
    {
        /// <summary>
        /// Created and registered only on the first SetupTcpChannel call; later calls find it
        /// non-null and reuse it.
        /// </summary>
        private static TcpChannel mTcpChannel;

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// True when OverlayIcon.PathInfo classes the path as a system path or its extension as
        /// skipped. OpenFiles opens such files with ShellExec and no other checks. An invalid path
        /// makes the FileInfo constructor throw, and the exception reaches OpenFiles' catch.
        /// </summary>
        public static bool IsIgnoreFiles(string filename)
        {
            FileInfo fi = new FileInfo(filename);

            if (LorviTo.OverlayIcon.PathInfo.IsSystemPath(filename) || LorviTo.OverlayIcon.PathInfo.IsSkipExt(fi))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the application name from a file association to the process name that is then
        /// checked against policy. The comparison uses a lower-cased copy, so "SCALC.EXE" returns
        /// "soffice.bin". A name with no match is returned unchanged, in its original casing.
        /// </summary>
        private static string replace_router(string appName, string filename)
        {
            string appname = appName.ToLower();

            if(appname == "ugs_router.exe" || appname == "ugii.bat")
            {
                return "ugraf.exe";
            }
             else if (appname == "aclauncher.exe")
            {
                return "acad.exe";
            }
            else if (appname == "proe.exe")
            {
                return "xtop.exe";
            }

            //LibreOffice
            else if (appname == "sbase.exe")
            {
                return "soffice.bin";
            }
            else if (appname == "scalc.exe")
            {
                return "soffice.bin";
            }
            else if (appname == "sdraw.exe")
            {
                return "soffice.bin";
            }
            else if (appname == "simpress.exe")
            {
                return "soffice.bin";
            }
            else if (appname == "smath.exe")
            {
                return "soffice.bin";
            }
            else if (appname == "swriter.exe")
            {
                return "soffice.bin";
            }

            //edrawing
            else if (appname == "edrawingofficeautomator.exe")
            {
                return "emodelviewer.exe";
            }

            //solidworks
            else if (appname == "sldshellextserver.exe")
            {
                return "sldworks.exe";
            }
            else if (appname == "swshel~1.exe")
            {
                return "sldworks.exe";
            }
            else if (appname == "swshellfilelauncher.exe")
            {
                return "sldworks.exe";
            }

            //ESRI ArcGIS 10
            else if (appname == "arcgisfilehandler.exe")
            {
                return "arcmap.exe";
            }

            else if (appname == "rundll32.exe" && DSRuntime.IsImageExt(filename))
            {
                return "dllhost.exe";
            }

            return appName;
        }

        /// <summary>
        /// GetProcessesByName expects the name without ".exe". The first match in the current
        /// process's session is returned, so copies running in other users' sessions are ignored.
        /// Returns null when there is no match.
        /// </summary>
        private static Process GetProcessByName(string processName)
        {
            Process[] procList = Process.GetProcessesByName(processName);
            foreach (Process p in procList)
            {
                if (p.SessionId == Process.GetCurrentProcess().SessionId)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Restarts DSUI from DSHome: any copy in this session is killed first. Kill does not wait
        /// for the process to exit, so the one-second sleep gives it time before the new copy
        /// starts.
        /// </summary>
        private static void TriggerLogin()
        {
            #region 咬掉現有DSUI.exe, 換用戶身份...
            Process p = GetProcessByName("DSUI");
            if (p != null)
            {
                //用不回收DSUI.exe再重啟以换掉killpid process,以免2011-06-27??drm_file_puslisher_hook(nil) > DSOpen.exe killpid process
                p.Kill();
                System.Threading.Thread.Sleep(1000);
            }
            #endregion
            ProcessStartInfo ps = new ProcessStartInfo();
            ps.FileName = string.Format(@"{0}\DSUI.exe", DSRuntime.DSHome);
            ps.WorkingDirectory = DSRuntime.DSHome;

            Process.Start(ps);
        }

        /// <summary>
        /// Runs on the thread started by LoginAndLaunch. If the user declines the prompt, nothing
        /// happens. Otherwise it polls IsLogin once per second up to 60 times, and on success waits
        /// two more seconds before ShellExec. For example, a login seen on the fifth poll opens the
        /// file about seven seconds after the prompt closed. Exceptions are logged so they do not
        /// end the process from this thread.
        /// </summary>
        private static void LoginAndLaunchRun(object obj)
        {
            try
            {
                string filename = (string)obj;

                string msg = string.Format(ActionHandlerLang.OpenSecuFileWithoutLogin, DSRuntime.ProductName, filename);

                if (DSPromptBox.Show(msg, DSRuntime.ProductName))
                {
                    //呼叫登入視窗
                    TriggerLogin();

                    //1分鐘內 成功登入
                    for (int i = 0; i < 60; i++)
                    {
                        if (DSRuntime.IsLogin)
                        {
                            Thread.Sleep(2000);

                            //開檔
                            DSRuntime.ShellExec(filename);

                            return;
                        }

                        Thread.Sleep(1000);
                    }

                    // Reached after all 60 polls pass without a login; the file is left unopened.
                    DebugMgr.Warning("login fail.. file not open. {0}", filename);
                }
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }

        /// <summary>
        /// The thread is created with the default IsBackground of false, so it keeps the process
        /// alive until the prompt and polling finish.
        /// </summary>
        private static void LoginAndLaunch(string filename)
        {
            // 建立一個要給另外一個執行緒執行的類別物件
            System.Threading.ParameterizedThreadStart pts = new System.Threading.ParameterizedThreadStart(LoginAndLaunchRun);

            // 開啟執行緒
            System.Threading.Thread child = new System.Threading.Thread(pts);


            // 啟動走開啟檔案的流程
            child.Start(filename);

        }

        /// <summary>
        /// Each file goes through these checks in order, and the first one that decides the case
        /// ends the work for that file. A policy failure uses break, which stops the rest of the
        /// array as well. An exception on any file is logged, and that file is then forced through
        /// DSLauncher.
        /// </summary>
        public static void OpenFiles(string[] files)
        {
            //先存下目前DSCore的登入狀態，不然DSCore的登入狀態可能會在此時變更
            bool is_login = DSRuntime.IsLogin;

            RegistryAux.CheckDSNeedRegistryKey();

            foreach (string filename in files)
            {
                DebugMgr.Trace("[ActionHandler.OpenFiles()]開啟檔案 {0}", filename);

                try
                {
                    // 如果檔案不存在則即刻返回
                    if (!DSCoreAPI.FileExists(filename))
                    {
                        // Missing files are skipped silently, with no message to the user.
                        continue;
                    }

                    // This check comes before the login check, so excluded files open even when no
                    // one is logged in.
                    if (ActionHandler.IsIgnoreFiles(filename) == true)
                    {
                        DebugMgr.Trace("[開啟檔案]符合排外規則，直接執行ShellExecute. {0}", filename);

                        //開檔
                        DSRuntime.ShellExec(filename);

                        continue;
                    }

                    //密文路徑
                    string filename_fixed = filename;

                    //如果未登入則跳出訊息提問是否要登入再開啟密文(2009/07/29)
                    if (is_login == false)
                    {
                        //如果是密文要啟動重開機機制來開啟
                        if (DSCoreAPI.IsSecuFile(filename_fixed))
                        {
                            DebugMgr.Trace("[開啟檔案]未登入開啟密文 {0}", filename_fixed);

                            // Runs on its own thread through LoginAndLaunch, so later files do not
                            // wait while the prompt is shown or during up to about a minute of
                            // polling.
                            LoginAndLaunch(filename_fixed);
                        }
                        else
                        {
                            //開啟明文
                            DebugMgr.Trace("[開啟檔案]未登入開啟明文 {0}", filename_fixed);

                            DSRuntime.ShellExec(filename_fixed);
                        }

                        // When not logged in, the file never reaches the policy checks, the PDF
                        // step or DSLauncher.
                        continue;
                    }

                    //判斷是否有符合條件讓開檔程序交由DSPhotoViewer處理, 2010/09/07
                    string my_app_name_ext = Path.GetExtension(filename_fixed).ToLower();
                    string dsphoto_viewer_exe = Path.Combine(DSRuntime.DSHome, "DSPhotoViewer.exe");
                    // All three conditions must hold. This route skips the association policy
                    // check, the PDF step and DSLauncher. It checks only DSPhotoViewer.exe against
                    // policy, then starts it with the path quoted as one argument.
                    if (DSRuntime.UseDSPhotoViewerAsDefault == true && DSCoreAPI.FileExists(dsphoto_viewer_exe) &&
                        DSRuntime.IsImageExt(filename_fixed) == true)
                    {
                        string appName = "DSPhotoViewer.exe";
                        if (D_InterfaceBroker.DS_IsPolicyProcess(appName) == false)
                        {
                            DebugMgr.Trace("{0}不是白名單行程，無法開啟密文{1}", appName, filename_fixed);
                            ActionHandler.PopupMessage.Popup(string.Format(ActionHandlerLang.AppOutOfPolicy, appName));
                            // break leaves the foreach, so files after this one in the array are
                            // not opened at all.
                            break;
                        }

                        var info = new ProcessStartInfo();
                        info.FileName = dsphoto_viewer_exe;
                        info.Arguments = "\"" + filename_fixed + "\"";
                        Process.Start(info);

                        continue;
                    }
                    else
                    {
                        //白名單排除檢查

                        //如果不是 Free View Mode, 也不是 Free File, 屬於密文則要做白名單排除檢查
                        if (DSRuntime.WorkingMode != 1 &&
                            DSCoreAPI.IsFreeViewFile(filename_fixed) == false)
                        {
                            // The association name is mapped through replace_router before the
                            // policy check, so a launcher such as "ugii.bat" is checked as
                            // "ugraf.exe".
                            string appName = QueryAssociationAux.GetAssociateAppName(filename_fixed);

                            //2013/07/08 router -- 固定兩個 code 都要寫
                            appName = ActionHandler.replace_router(appName, filename_fixed);

                            if (appName == null)
                            {
                                DebugMgr.Warning("appName == null, 不檢查是否為白名單行程.");
                            }
                            else if (appName.ToLower() == "cvh.exe")
                            {
                                DebugMgr.Warning("CVH.exe, 不檢查是否為白名單行程.");
                            }
                            else if (appName.ToLower() == "sftdde.exe")
                            {
                                DebugMgr.Warning("sftdde.exe, 不檢查是否為白名單行程.");
                            }
                            else if (D_InterfaceBroker.DS_IsPolicyProcess(appName) == false)
                            {
                                DebugMgr.Trace("{0}不是白名單行程，無法開啟密文{1}", appName, filename_fixed);

                                ActionHandler.PopupMessage.Popup(string.Format(ActionHandlerLang.AppOutOfPolicy, appName));

                                // As with the viewer route, a rejected application ends processing
                                // of every remaining file.
                                break;
                            }
                        }
                    }

                    //如果是PDF檔，且是IExplorer, 就先找出PDF檔內含的Filename, 再傳SDK開啟PDF, 2011/05/17
                    if (my_app_name_ext == ".pdf" && DSRuntime.ShowAdobeFilenameFirst == true)
                    {
                        PDFUtil.ShowAdobeFilenameFirst(filename_fixed);
                    }

                    DebugMgr.Trace("[開啟檔案]呼叫DSLauncher, {0}", filename_fixed);

                    //呼叫下層來做判斷要啟動DD OPEN還是直接走DLL SDK
                    DSLauncher dsLauncher = new DSLauncher(filename_fixed);

                    //啟動檔案開啟的流程
                    dsLauncher.Launch();
                }
                catch (Exception ex)
                {
                    // The fallback still launches the file, skipping any checks that were not
                    // reached before the exception.
                    DebugMgr.Error(ex);

                    DebugMgr.Error("[開啟檔案]發生Exception, 強制執行DSLauncher, {0}", filename);

                    DSLauncher dsLauncher = new DSLauncher(filename);
                    dsLauncher.Launch();
                }
            }
        }

        /// <summary>
        /// Shows a message box on a new thread so the caller is not blocked until the user
        /// dismisses it. Popup is the only way to create one. The running thread's delegate holds
        /// the instance, so the discarded new expression is enough.
        /// </summary>
        private class PopupMessage
        {
            private string mMsg;

            private PopupMessage(string msg)
            {
                try
                {
                    // Set before the thread starts, so Run always sees the message.
                    mMsg = msg;

                    Thread thd = new Thread(new ThreadStart(Run));
                    thd.Start();
                }
                catch (System.Exception e)
                {
                    DebugMgr.Error(e);
                }
            }

            private void Run()
            {
                try
                {
                    DSMessageBox.Show(mMsg, DSRuntime.ProductName);
                }
                catch (System.Exception e)
                {
                    DebugMgr.Error(e);
                }
            }

            public static void Popup(string msg)
            {
                new PopupMessage(msg);
            }
        }

        //2009/07/16 為了解決右鍵功能阻塞Explorer的情況所使用
        private class EncryptAux
        {
            private string[] mFiles;

            /// <summary>
            /// Creating the object is the whole action: the constructor stores the list and starts
            /// a thread that calls DS_EncryptFiles. If the call throws, a localized popup is shown
            /// first and the exception is then logged.
            /// </summary>
            public EncryptAux(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_EncryptFiles(mFiles);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.EncryptFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        //20120305 授權功能
        private class AuthorizeAux
        {
            private string[] mFiles;

            /// <summary>
            /// Same pattern as EncryptAux, calling DS_AuthorizeFiles and using the authorize
            /// failure text.
            /// </summary>
            public AuthorizeAux(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_AuthorizeFiles(mFiles);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.AuthorizeFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        private class DecryptAux
        {
            private string[] mFiles;

            /// <summary>
            /// Same pattern, calling DS_DecryptFiles.
            /// </summary>
            public DecryptAux(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_DecryptFiles(mFiles);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.DecryptFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        //保密櫃功能，加密功能
        private class OutofVaultAux
        {
            private string[] mFiles;

            /// <summary>
            /// Same pattern, calling DS_OutofVault with en_ENCRYPT.
            /// </summary>
            public OutofVaultAux(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_OutofVault(mFiles, D_InterfaceBroker.EncryptMode.en_ENCRYPT);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.DecryptFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        //保密櫃功能，解密功能
        private class OutofVaultAuxDecrypt
        {
            private string[] mFiles;

            /// <summary>
            /// Same pattern, calling DS_OutofVault with en_DECRYPT.
            /// </summary>
            public OutofVaultAuxDecrypt(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_OutofVault(mFiles, D_InterfaceBroker.EncryptMode.en_DECRYPT);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.DecryptFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        //2009/07/16 為了解決右鍵功能阻塞Explorer的情況所使用
        private class RequestDecryptAux
        {
            private string[] mFiles;

            /// <summary>
            /// Same pattern, calling DS_RequestDecryptFiles.
            /// </summary>
            public RequestDecryptAux(string[] files)
            {
                mFiles = files;

                // 建立給另一個Thread執行的Thread物件
                Thread thd = new Thread(new ThreadStart(Run));

                // 開啟執行緒
                thd.Start();
            }

            // 另一個執行緒要做的事情
            private void Run()
            {
                try
                {
                    D_InterfaceBroker.DS_RequestDecryptFiles(mFiles);
                }
                catch (System.Exception e)
                {
                    PopupMessage.Popup(string.Format(ActionHandlerLang.DecryptFail_DS_NO_RUNNING, DSRuntime.ProductName));
                    DebugMgr.Error(e);
                }
            }
        }

        /// <summary>
        /// Holds the loaded D-Interface.dll. It stays null after a failed load, so the next
        /// SetupTcpChannel call tries again.
        /// </summary>
        private static Assembly mDInterfaceAssembly = null;
        /// <summary>
        /// Registers the TCP channel once, with ensureSecurity false. It then loads D-Interface.dll
        /// from DSHome unless already loaded; a load failure is logged, not thrown.
        /// </summary>
        private static void SetupTcpChannel()
        {
            if (mTcpChannel == null)
            {
                mTcpChannel = new TcpChannel();
                ChannelServices.RegisterChannel(mTcpChannel, false);
            }

            DebugMgr.Info("嘗試載入D-Interface.dll..");
            if (mDInterfaceAssembly == null)
            {
                DebugMgr.Info("D-Interface.dll載入中..");
                try
                {
                    mDInterfaceAssembly = Assembly.LoadFrom(DSRuntime.DSHome + "\\D-Interface.dll");
                }
                catch (System.Exception ex)
                {
                    DebugMgr.Error(ex);
                }
            }
            else
            {
                DebugMgr.Info("D-Interface.dll已經載入成功..");
            }
        }

        //處理加密的動作。 2009/07/16 由於加密比較龍時(400M DWG檔)，若是直接執行將會阻塞Explorer的動作，不符需求，故另起執行緒進行該功能
        public static void EncryptFiles(string[] files)
        {
            // Returns at once. Success is not reported, and failure shows only through the popup
            // from the helper thread.
            new EncryptAux(files);
        }

        //處理授權的動作。 20120305
        public static void AuthorizeFiles(string[] files)
        {
            // Returns at once; failure shows only as a popup.
            new AuthorizeAux(files);
        }

        //處理解密的動作。 2009/07/16 由於許多工作室解密功能多用於小檔案存入資料庫??使用Service模式，因此尚未遇到解密時阻塞??案，原因之後值得在修正。
        public static void DecryptFiles(string[] files)
        {
            // Returns at once; failure shows only as a popup.
            new DecryptAux(files);
        }

        //OutofVault 加解密功能
        public static void OutofVaultDecrypt(string[] files)
        {
            // Moves files out of the vault in decrypt mode, on a helper thread.
            new OutofVaultAuxDecrypt(files);
        }

        //OutofVault 加解密功能
        public static void OutofVault(string[] files)
        {
            // Moves files out of the vault in encrypt mode, on a helper thread.
            new OutofVaultAux(files);
        }

        //處理送出解密申請的動作。 2009/07/16 由於加密比較龍時(400M DWG檔)，若是直接執行將會阻塞Explorer的動作，不符需求，故另起執行緒進行該功能
        public static void RequestDecryptFiles(string[] files)
        {
            // Returns at once; failure shows only as a popup.
            new RequestDecryptAux(files);
        }

        //處理壓縮加密功能
        public static void CompressFiles(string[] files)
        {
            // DateTime ticks give each call its own list name. The list goes under
            // DSHome\.config\temp, so that folder must exist. If it does not, StreamWriter throws
            // to the caller, because this method has no catch.
            string temp_name = string.Format("belrovio_compress_list_{0}", DateTime.Now.Ticks.ToString());
            string temp_path = string.Format(@"{0}\.config\temp\{1}", DSRuntime.DSHome, temp_name);

            //如果相同檔名存在則刪除掉
            if (DSCoreAPI.FileExists(temp_path))
            {
                File.Delete(temp_path);
            }

            //建立壓縮檔名單檔
            DebugMgr.Info("create compress list file.. {0}", temp_path);
            StreamWriter sw = null;
            
            try
            {
                // Writes one path per line in UTF-8. The Encoding.UTF8 instance adds a byte-order
                // mark at the start of the file.
                sw = new StreamWriter(temp_path, false, System.Text.Encoding.UTF8);

                for (int i = 0; i < files.Length; i++)
                {
                    sw.WriteLine(files[i]);
                }

                sw.Flush();
                sw.Close();
            }
            finally
            {
                if (sw != null)
                {
                    ((IDisposable)sw).Dispose();
                }
            }

            var app_info = new ProcessStartInfo();
            app_info.FileName = Path.GetFullPath(Path.Combine(DSRuntime.DSHome, "DSZip.exe"));
            // DSZip gets "z" and the quoted list path. The process is started but not waited on,
            // and the list file is not deleted here.
            app_info.Arguments = string.Format("z \"{0}\"", temp_path);

            Process app_process = new Process();
            app_process.StartInfo = app_info;

            app_process.Start();
        }

        //加密/解密換Key功能
        public static void ChangeKey(string[] files)
        {
            // Builds an INI file: a [DSBatchTool] section with fixed settings, then one section
            // per file numbered from 1. For two files, that means [ChangeKey_1] with Path set to
            // the first file and [ChangeKey_2] with Path set to the second, each with
            // JobType=ChangeKey.
            string[] sys_lines = new string[] {
                "",
                "[DSBatchTool]",
                "CanCancel=true",
                "Log=true",
                "Trace=true",
                "UIMode=true",
                "ScanWithCUPIdle=50",
                "ScanWithCUPIdle_Interval=1000",
                "IsLowCpuDoIt=false",
                "BatchTestMode=false",
                ""
                };

            List<string> all_lines = new List<string>();
            all_lines.AddRange(sys_lines);

            for (int i = 0; i < files.Length; i++)
            {
                all_lines.Add(string.Format("[ChangeKey_{0}]", (i + 1)));

                all_lines.Add(string.Format("JobType={0}", "ChangeKey"));
                all_lines.Add(string.Format("Path={0}", files[i]));

                all_lines.Add("");
            }

            // Takes a fresh temp-file name and turns its ".tmp" into ".ini". Any existing file at
            // that path is deleted before the lines are written.
            string temp_ini = System.IO.Path.GetTempFileName().Replace(".tmp", ".ini");

            if (File.Exists(temp_ini))
            {
                File.Delete(temp_ini);
            }

            File.WriteAllLines(temp_ini, all_lines.ToArray());

            var PS = new ProcessStartInfo();
            PS.FileName = Path.Combine(DSRuntime.DSHome, "DSBatchTool.exe");
            // The INI path and PrivateKey are quoted, so each reaches DSBatchTool as one
            // command-line argument.
            PS.Arguments = "\"" + temp_ini + "\" \"" + DSRuntime.PrivateKey + "\"";
            // The tool is started directly, not through the shell, and is not waited on.
            PS.UseShellExecute = false;

            Process.Start(PS);
        }

        /// <summary>
        /// Only files[0] goes to DSRestore, and any further paths are ignored. An empty array
        /// throws IndexOutOfRangeException, which is caught and logged.
        /// </summary>
        public static void RestoreFiles(string[] files)
        {
            try
            {
                var info = new ProcessStartInfo();
                info.FileName = string.Format(@"{0}\DSRestore.exe", DSRuntime.DSHome);
                info.Arguments = string.Format("\"{0}\"", files[0]);

                Process.Start(info);
            }
            catch (System.Exception e)
            {
                DebugMgr.Error(e);
            }
        }

        //屬性
        public static void PropertyFiles(string[] files, int x, int y, bool debug_mode)
        {
            if (files == null)
            {
                return;
            }

            foreach (string filename in files)
            {
                try
                {
                    if (DSCoreAPI.IsSecuFile(filename))
                    {
                        PropertyForm dlg = new PropertyForm();

                        Rectangle rect = SystemInformation.VirtualScreen;
                        // Clamps the form inside the virtual screen size. With width 1920, form
                        // width 400 and x 1700, x becomes 1520. With height 1080, form height 300
                        // and y 900, y becomes 730 (1080 - 50 - 300). The adjusted x and y carry
                        // over to later files in the loop.
                        if (x + dlg.Width > rect.Width)
                        {
                            x = rect.Width - dlg.Width;
                        }
                        if (y + dlg.Height > rect.Height)
                        {
                            y = rect.Height - 50 - dlg.Height;
                        }

                        dlg.Location = new Point(x, y);

                        dlg.Filename = filename;

                        dlg.DebugMode = debug_mode;

                        dlg.Show();
                    }
                    else
                    {
                        PopupMessage.Popup(string.Format(ActionHandlerLang.NotDSEncryptedFile, filename, DSRuntime.ProductName));
                    }
                }
                catch (System.Exception e)
                {
                    DebugMgr.Error(e);
                }
            }
        }
    }
}
