/*
 * Main runs a chain of startup checks before any window opens. It checks that required files are
 * present, that no other copy runs in this session and that the host name is usable. It checks for
 * copies in other sessions and the global mutex when the UI mode forbids multiple sessions, then
 * waits for DSUpdateService and runs the UI-mode start and argument checks. Each failure reports
 * through the separate DSMessage executable, a message box or the log only, and exits with code 0.
 * Only after every check passes does it install the close-message filter and run
 * MyApplicationContext. Two global handlers log any unhandled exception and terminate the process.
 */
namespace DSUI
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using com.lanmeno.dsclient.ui;
    using DSShared.com.lanmeno.dsclient.debug;
    using Microsoft.Win32;
    using DSShared.com.lanmeno.dsclient.util;
    using DSShared.com.lanmeno.dsclient.property.config;
    using DSShared.com.lanmeno.dsclient.sessionfile;

    /// <summary>
    /// Main.
    /// </summary>
    static class Program
    {
        #region SetProcessDPIAware
        /// <summary>
        /// user32 call that marks the process DPI aware, so Windows does not bitmap-scale its
        /// windows.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();
        #endregion

        public static string getComputerName()
        {
            // Host name from the IP global properties, used by the host-name check in Main.
            return IPGlobalProperties.GetIPGlobalProperties().HostName;
        }

        /// <summary>
        /// The main entry.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            //  AttachException global event handler
            Application.ThreadException += Application_ThreadException;
            // Routes UI-thread exceptions to Application_ThreadException instead of the default
            // dialog. Windows Forms requires this before any control is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // Exceptions on other threads, such as the guiMain thread that MyApplicationContext
            // starts, arrive here.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //  SetProcessDPIAware Global Setting
            try
            {
                // Any failure, such as the export being absent, is ignored and startup continues
                // without DPI awareness.
                Program.SetProcessDPIAware();
            }
            catch (Exception)
            {
            }

            //  Check Default Folder
            Global.checkAndMakeDefaultDirectory(true, true);

            // Gives the shared Debug singleton the UI's DebugImpl before the checks below run.
            DSShared.com.lanmeno.dsclient.debug.Debug.getInstance().setDebug(new com.lanmeno.dsclient.ui.debug.DebugImpl());

            //  Only DSUI can use this function, because need to create Mutex handle use by global.
            SessionMutexUtil.getInstance().createGlobalSelfMutex();


            // The eleven x86 names are always required. On a 64-bit system the six x64 names are
            // added, so 17 files are checked.
            List<string> CheckFileList = new List<string>();
            CheckFileList.AddRange(new string[] {
                "DSAgent.exe"
                , "DSShared.dll"
                , "DSLib.dll"
                , "ClientStub_CSharp.dll"
                , "DSLoader.x86.dll"
                , "DSHook.x86.dll"
                , "DSCore.x86.dll"
                , "DSUtil.x86.dll"
                , "DS_x86.exe"
                , "DSDriver32.sys"
                , "DSSetting.ini"
            });

            bool bIsX64System = GUtilCtrl.getInstance().isX64System();
            if (bIsX64System)
            {
                CheckFileList.AddRange(new string[] {
                    "DSLoader.x64.dll"
                    , "DSHook.x64.dll"
                    , "DSCore.x64.dll"
                    , "DSUtil.x64.dll"
                    , "DS_x64.exe"
                    , "DSDriver64.sys"
                });
            }

            //  Check All File Exist
            foreach (string Filename in CheckFileList)
            {
                // Names are resolved in the working directory. The first missing file stops
                // startup, so only that one is reported.
                string FilePath = Global.getWorkingDirFile(Filename);
                if (!File.Exists(FilePath))
                {
                    //  Not Exist
                    string Message = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_Program_Msg2"), FilePath, GUICtrl.getInstance().getProductName());

                    // The formatted text goes to DSMessage after a "Msg" verb, wrapped in double
                    // quotes so it stays one argument. Process.Start does not wait for it before
                    // this process exits.
                    ProcessStartInfo StartInfo = new ProcessStartInfo(Global.DSMessageExe);
                    StartInfo.WorkingDirectory = Global.CurrentDirectory;
                    StartInfo.Arguments = "Msg " + '"' + Message + '"';
                    Process.Start(StartInfo);

                    Environment.Exit(0);
                    return;
                }
            }


            //  Not only excute one times
            Process thisProcess = Process.GetCurrentProcess();
            // GetProcessesByName includes this process, so the Id comparison below excludes it. A
            // match needs the same session and must pass checkCysatoFileVersionInfo. DSMessage is
            // then started with no arguments.
            Process[] sameProcess = Process.GetProcessesByName(thisProcess.ProcessName);
            foreach (Process p in sameProcess)
            {
                if (p.SessionId == thisProcess.SessionId && p.Id != thisProcess.Id && Global.checkCysatoFileVersionInfo(p))
                {
                    ProcessStartInfo StartInfo = new ProcessStartInfo(Global.DSMessageExe);
                    StartInfo.WorkingDirectory = Global.CurrentDirectory;
                    StartInfo.Arguments = "";
                    Process.Start(StartInfo);

                    Environment.Exit(0);
                    return;
                }
            }

            // initCtrl runs before anything below reads dsSettingCtrl or the UI mode. args is
            // stored on GUICtrl because handleCmdArgs reads it from there later.
            GUICtrl.getInstance().initCtrl();
            GUICtrl.getInstance().decisionLanguage();
            GUICtrl.getInstance().args = args;

            // hostName Error
            try
            {
                // Applies only when checkHostNameError is enabled. A host name containing '?'
                // stops startup, and here DSMessage gets the raw text with no "Msg" verb.
                if (ConfigListCtrl.getInstance().checkHostNameError())
                {
                    string hostName = Program.getComputerName();
                    // Do not have Chinese character.
                    if(hostName.IndexOf('?') != -1)
                    {
                        Logger.getInstance().logMsg("[DSUI] hostName 帶有特殊字元, 無法啟動 DSUI. (hostName:" + hostName + ")");

                        ProcessStartInfo StartInfo = new ProcessStartInfo(Global.DSMessageExe);
                        StartInfo.WorkingDirectory = Global.CurrentDirectory;
                        StartInfo.Arguments = "電腦名稱(" + hostName + ")含有特殊字元, 無法啟動 DSUI.";
                        Process.Start(StartInfo);

                        Environment.Exit(0);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                //  覺得不影響, 所以不中斷執行.
                Logger.getInstance().logException(e);
            }

            //  Check this process is not only one process in all process.
            //      Because Some UIMode not allow execute many times(for example NoDSUpdateService)
            if (ConfigListCtrl.getInstance().DontCheckMultiSession == 0
                && !com.lanmeno.dsclient.ui.mode.uimode.UIMode.isSupportMultiSession(GUICtrl.getInstance().dsSettingCtrl.getUIMode()))
            {
                // Reached only when DontCheckMultiSession is 0 and the UI mode does not support
                // multiple sessions. Copies in the same session were already handled above, so
                // only other sessions matter here.
                Process thisProcess2 = Process.GetCurrentProcess();
                Process[] sameProcess2 = Process.GetProcessesByName(thisProcess2.ProcessName);
                foreach (Process p in sameProcess2)
                {
                    if (p.SessionId != thisProcess2.SessionId
                        && Global.checkCysatoFileVersionInfo(p))
                    {
                        //  Found DSUI in other session
                        Logger.getInstance().logMsg("[DSUI] 在其它 Session 找到 DSUI, 因此無法啟動 DSClient. ({0}/{1}/{2})", p.ProcessName, p.Id, p.SessionId);

                        ProcessStartInfo StartInfo = new ProcessStartInfo(Global.DSMessageExe);
                        StartInfo.WorkingDirectory = Global.CurrentDirectory;
                        // DSMessage receives the string ErrorMsg_DSMessage_Msg2 itself rather than
                        // text formatted here.
                        StartInfo.Arguments = "ErrorMsg_DSMessage_Msg2";
                        Process.Start(StartInfo);

                        Environment.Exit(0);
                        return;
                    }
                }

                // Try create Global DSUI's Mutex. this mutex, originally DSService create mutex first, let DSUI can not close other DSUI's handle
                if (!SessionMutexUtil.getInstance().check_Global_DSUI_Mutex())
                {
                    // A failed global DSUI mutex check also stops startup, with the same DSMessage
                    // argument as the process scan.
                    Logger.getInstance().logMsg("[DSUI] 無法建立 DSUI's Mutex, 表示有其它 DSUI 啟動了, 因此無法啟動 DSClient. ({0}/{1}/{2})", thisProcess2.ProcessName, thisProcess2.Id, thisProcess2.SessionId);

                    ProcessStartInfo StartInfo = new ProcessStartInfo(Global.DSMessageExe);
                    StartInfo.WorkingDirectory = Global.CurrentDirectory;
                    StartInfo.Arguments = "ErrorMsg_DSMessage_Msg2";
                    Process.Start(StartInfo);

                    Environment.Exit(0);
                    return;
                }
            }

            // Both calls must come before the first window is created, since
            // SetCompatibleTextRenderingDefault throws once one exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Disables the check that throws when a control is touched from a thread other than
            // its creator, such as the thread MyApplicationContext starts.
            Control.CheckForIllegalCrossThreadCalls = false;

            // Applies only when the UI mode needs DSUpdateService and driver DLL injection is
            // enabled.
            if (Global.IsNeedDSUpdateServiceUIMode(GUICtrl.getInstance().dsSettingCtrl.getUIMode())
                && ConfigListCtrl.getInstance().enableDriverInjectDll())
            {
                //  Need DSUpdateService, for driver inject dll first check service status

                //      Why only check driver inject dll enable? 
                //      Because if ConfigListCtrl.getInstance().enableDriverInjectDll() is false,
                //          DSDeploy can not update new version.
                com.lanmeno.dsclient.ui.service.ServiceCtrl serviceCtrl = new com.lanmeno.dsclient.ui.service.ServiceCtrl();
                Int32 serviceStatus = 0;
                // The timeout is read as seconds, so a configured value of 30 gives a 30-second
                // wait. The setting chooses between the cancellable wait and the plain one.
                if (ConfigListCtrl.getInstance().waitingForDSUpdateServiceCanCancel())
                {
                    //  This way can cancel dialog.
                    serviceStatus = serviceCtrl.waitForDSUpdateServiceReady_CanCancel(new TimeSpan(0, 0, ConfigListCtrl.getInstance().WaitingForDSUpdateServiceTimeout));
                }
                else
                {
                    //  Original way
                    serviceStatus = serviceCtrl.waitForDSUpdateServiceReady(new TimeSpan(0, 0, ConfigListCtrl.getInstance().WaitingForDSUpdateServiceTimeout));
                }

                // Formatted once before the switch and shared by both failure cases.
                String msg = String.Format(GUICtrl.getInstance().getResString("ErrorMsg_Program_Msg4"), GUICtrl.getInstance().getProductName());
                // Status 0 continues. Statuses -1 (service not found, per the log) and -2 (wait
                // timed out) show the message and exit. Any other value falls out of the switch
                // and startup continues.
                switch (serviceStatus)
                {
                    case 0:
                        // OK
                        break;
                    case -1:
                        // Error, disable All DLL path
                        Logger.getInstance().logMsg("[DSUI] 系統中找不到 DS Update Service, 無法登入 DSClient。請確認 D-Security 是否安裝成功。(No ds update service)");
                        GUICtrl.getInstance().showSystemMsgBox(msg);
                        Environment.Exit(0);
                        break;
                    case -2:
                        // Error, disable All DLL path
                        Logger.getInstance().logMsg("[DSUI] 系統中找不到 DS Update Service, 無法登入 DSClient。請確認 D-Security 是否安裝成功。(Wait for timeout)");
                        GUICtrl.getInstance().showSystemMsgBox(msg);
                        Environment.Exit(0);
                        break;
                }
            }


            // A nonzero code from this check or from handleCmdArgs is only logged, with no message
            // shown, before the process exits.
            Int32 uiModeStartCheckCode = com.lanmeno.dsclient.ui.mode.uimode.UIMode.uiModeStartCheck(GUICtrl.getInstance().dsSettingCtrl.getUIMode());
            if (uiModeStartCheckCode != 0)
            {
                Logger.getInstance().logMsg("[DSUI] UIMode.uiModeStartCheck() return {0}, 無法啟動 DSUI.", uiModeStartCheckCode);
                Environment.Exit(0);
                return;
            }

            Int32 uiModeHandleCmdArgsCode = com.lanmeno.dsclient.ui.mode.uimode.UIMode.handleCmdArgs(GUICtrl.getInstance().dsSettingCtrl.getUIMode(), GUICtrl.getInstance().args);
            if (uiModeHandleCmdArgsCode != 0)
            {
                Logger.getInstance().logMsg("[DSUI] UIMode.handleCmdArgs() return {0}, 無法啟動 DSUI.", uiModeHandleCmdArgsCode);
                Environment.Exit(0);
                return;
            }


            // Prevent close messages.
            Application.AddMessageFilter(new CloseMessageFilter());

            // Blocks in this thread's message loop until the context exits. The filter added just
            // before applies to this loop, so posted close, quit and destroy messages are dropped.
            Application.Run(new MyApplicationContext());
        }

        /// <summary>
        /// Exit sits in finally, so the process ends even if logging throws. If ExceptionObject is
        /// not an Exception, the failed cast skips logException but still reaches Exit.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSUI] 發生非預期的錯誤, 將強制結束 DSUI.(CurrentDomain_UnhandledException)");
                Exception exception = (Exception)e.ExceptionObject;
                Logger.getInstance().logException(exception);
            }
            finally
            {
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Receives UI-thread exceptions because of CatchException mode set in Main. It logs and
        /// then exits in finally, like the domain handler.
        /// </summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Logger.getInstance().logMsg("[DSUI] 發生非預期的錯誤, 將強制結束 DSUI.(Application_ThreadException)");
                Logger.getInstance().logException(e.Exception);
            }
            finally
            {
                System.Environment.Exit(0);
            }
        }
        
    }
}
