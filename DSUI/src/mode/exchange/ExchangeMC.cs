/*
 * Runs the exchange mode of the client UI: it shapes the main form's menu, starts the agent in
 * exchange mode and stops it on logout. The loaders create it through selectMode or
 * selectModeByAgent and call initModeUI. The normal path then runs doLoginProcess, which on
 * success goes through loginSuccess to setLoginSuccessUI and on failure through loginError to
 * setLoginCancelUI, ending in guiExit. Logout checks for running protected applications, stops the
 * agent and restores the logged-out UI. buildClientID stands apart: it runs ClientIDGenerator.exe
 * to write a key file at a path the user chooses.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using ClientStub_CSharp;


namespace DSUI.com.lanmeno.dsclient.ui.mode.exchange
{
    public class ExchangeMC : ModeCtrl
    {
        /// <summary>
        /// Created in the constructor; in this class it is used only for the login-success UI step.
        /// </summary>
        private ExchangeCtrl exchangeCtrl;

        public ExchangeMC()
            : base()
        {
            // set default UI mode
            exchangeCtrl = new ExchangeCtrl();

            return;
        }

        //------ GUI

        /// <summary>
        /// the Function to init the UI
        /// </summary>
        public static void gui_initUI()
        {
            return;
        }

        //------ init mode Constructor

        /// <summary>
        /// Init by Alive Agent
        /// </summary>
        public static ModeCtrl selectModeByAgent()
        {
            // Both factory methods return a fresh instance with no other setup; on the agent-alive
            // path, Loader_AgentAlive then sets uiMode and skips doLoginProcess.
            return new ExchangeMC();
        }

        /// <summary>
        /// Init by Select ExchangeMode.
        /// </summary>
        public static ModeCtrl selectMode()
        {
            return new ExchangeMC();
        }

        /// <summary>
        /// set the NotifyIcon Name, when loginState is 1
        /// </summary>
        public override string getNotifyIconName()
        {
            // A loginState of 1 selects the exchange icon, and any other value, including the
            // state before login, gives the initial icon.
            if (this.loginState == 1) { return "ExchangeIcon"; }

            return "InitIcon";
        }		

        /// <summary>
        /// init the modeCtrl, to set the Control UI
        /// </summary>
        public override void initModeUI()
        {
            // In this mode only the about and exit items stay visible; the setting, system config,
            // import, email, login and logout items are hidden.
            Form1 form1 = GUICtrl.getInstance().mainForm;

            // 啟動時初始化
            form1.aboutMI.Visible = true;
            form1.aboutMI.Enabled = true;

            form1.settingMI.Visible = false;
            form1.systemConfigMI.Visible = false;
            form1.importOfflineMI.Visible = false;
            form1.emailOfflineMI.Visible = false;
            form1.loginMI.Visible = false;
            form1.logoutMI.Visible = false;

            form1.exitMI.Visible = true;
            form1.exitMI.Enabled = true;

        }

        /// <summary>
        /// when Login, let Control why setting
        /// </summary>
        public override void setLoginProcessUI()
        {
            Form1 form1 = GUICtrl.getInstance().mainForm;
        }

        /// <summary>
        /// when Login Success, let UI change to Login Success
        /// </summary>
        public override void setLoginSuccessUI()
        {
            // The base class step runs first, then this mode's additions: the about item, the
            // exchange controller's UI, and the tray icon, tooltip and balloon text.
            base.setLoginSuccessUI();
            GUICtrl.getInstance().mainForm.aboutMI.Enabled = true;
            this.exchangeCtrl.current_setLoginSuccessUI();

            GUICtrl.getInstance().setNotifyIconIcon();
            GUICtrl.getInstance().setNotifyIconMsg(GUICtrl.getInstance().getResString("InfoMsg_CurrentMC_Msg1"));
            GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_CurrentMC_Msg2"));
        }

        /// <summary>
        /// when login cancel, to roll back to orign UI 
        /// </summary>
        public override void setLoginCancelUI()
        {
            base.setLoginCancelUI();
            // After resetting the UI this calls guiExit, so each failure path of doLoginProcess,
            // which calls this method, ends in guiExit.
            GUICtrl.getInstance().initUI();

            GUICtrl.getInstance().guiExit("");
        }

        /// <summary>
        /// create the ExchangeMode AgentAlive Loader and do the Login Process
        /// </summary>
        /// <returns></returns>
        public override int doLoginProcess()
        {
            // 使用者開啟Alive Exchange Mode Agent
            // 因為使用者在AgentAlive狀態下, 故不允許使用者再次開啟code.

            setLoginProcessUI();

            // The waiting form opened here is closed on each of the three return paths before any
            // error or success UI runs.
            WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_CurrentMC_Msg3"));

            // check Config Exist
            if (!this.configCtrl.checkAllConfigExist())
            {
                GUICtrl.getInstance().closeWaitingForm(waitingForm);
                // Missing configuration reports error 5 and returns 5, while a failed agent start
                // reports 6 but returns 1; Loader_New.doMode only tests for non-zero.
                loginError(5);
                setLoginCancelUI();
                return 5;
            }

            // 6 is the code passed to loginError when startAgent_ExchangeMode does not return 0;
            // 1024 marks success inside this method and is never returned.
            int ret = 6;

            // to start DSAgent
            if (GUICtrl.getInstance().agentBroker.startAgent_ExchangeMode() == 0)
            {
                ret = 1024;

                // Agent information is loaded right after the agent starts, while the waiting form
                // is still open.
                this.loginSuccess_InitAgentInfo();
            }

            // clent/server success....
            if (ret == 1024)
            {
                GUICtrl.getInstance().closeWaitingForm(waitingForm);
                loginSuccess();
                return 0;
            }
            else
            {
                GUICtrl.getInstance().closeWaitingForm(waitingForm);
                loginError(ret);
                setLoginCancelUI();
                return 1;
            }
        }

        /// <summary>
        /// After Login Success, we some to get the Server Info
        /// </summary>
        public override void loginSuccess_InitAgentInfo()
        {
            base.loginSuccess_InitAgentInfo();
        }

        /// <summary>
        /// login all Success, tell GUICtrl handleExcessive
        /// </summary>
        public override int loginSuccess()
        {
            GUICtrl.getInstance().eventCtrl.ui_loginSuccess();
            setLoginSuccessUI();

            return 0;
        }

        /// <summary>
        /// to logout
        /// </summary>
        /// <returns></returns>
        public override int doLogoutProcess(bool isEnforcement)
        {
            // Uses the default resource keys; LoaderCtrl.reAutoLogin calls the four-argument
            // overload with its own keys.
            return this.doLogoutProcess(isEnforcement, "Title_WaitingForm_Msg2", "InfoMsg_CurrentMC_Msg5", "InfoMsg_CurrentMC_Msg4");
        }

        public override int doLogoutProcess(bool isEnforcement, string msgTitle, string msgCode, string errorCode)
        {
            // A normal logout is refused, returning 1, when checkHasProtectAppRunning returns
            // true. An enforced logout still calls the check, with true as its second argument,
            // but goes on whatever it returns.
            if (!isEnforcement)
            {
                if (checkHasProtectAppRunning(errorCode, false)) { return 1; }
            }
            else
            {
                checkHasProtectAppRunning(errorCode, true);
            }

            this.setLogoutProcessUI();

            WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(msgTitle, GUICtrl.getInstance().getResString(msgCode));

            // The agent is stopped while the waiting form is shown, and the logged-out UI is
            // applied only after the form closes; every path that reaches this point returns 0.
            GUICtrl.getInstance().agentBroker.stopAgent();

            GUICtrl.getInstance().eventCtrl.ui_Logout_atWorkingDialog();

            GUICtrl.getInstance().closeWaitingForm(waitingForm);

            this.setLogoutSuccessUI();
            return 0;
        }

        public void buildClientID()
        {
            // The save dialog suggests the computer name plus ".key", for example PC01.key on a
            // computer named PC01.
            GUICtrl.getInstance().mainForm.buildClientIDDialog.FileName = GUtilCtrl.getInstance().getComputerName() + ".key";
            if (GUICtrl.getInstance().mainForm.buildClientIDDialog.ShowDialog() == DialogResult.OK)
            {
                string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_CurrentMC_Msg7"), GUICtrl.getInstance().mainForm.buildClientIDDialog.FileName);
                WaitingForm buildClientIDWaitingForm = GUICtrl.getInstance().showWaitingForm(msg);

                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;
                    startInfo.FileName = GUtilCtrl.getInstance().getProgramPath("ClientIDGenerator.exe");
                    // The chosen path is wrapped in double quotes, so a path with spaces reaches
                    // the generator as one argument after the literal n argument.
                    startInfo.Arguments = "n \"" + GUICtrl.getInstance().mainForm.buildClientIDDialog.FileName + "\"";
                    // WaitForExit blocks the UI thread until the generator finishes, so the
                    // waiting form stays up for the whole run.
                    Process.Start(startInfo).WaitForExit();
                }
                catch (Exception e)
                {
                    // A failure to start the tool is only logged; the existence check below then
                    // shows the user the message for a missing file.
                    Logger.getInstance().logException(e);
                }

                GUICtrl.getInstance().closeWaitingForm(buildClientIDWaitingForm);
                System.IO.FileInfo chkFile = new System.IO.FileInfo(GUICtrl.getInstance().mainForm.buildClientIDDialog.FileName);
                // Success is judged only by whether the key file exists afterwards, not by the
                // exit code, so a file left at the same path by an earlier run also counts. When
                // it exists, its containing folder is opened.
                if (chkFile.Exists)
                {
                    ShellUtilities.Execute(chkFile.DirectoryName);
                }
                else
                {
                    msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_CurrentMC_Msg8"), GUICtrl.getInstance().mainForm.buildClientIDDialog.FileName);
                    GUICtrl.getInstance().showSystemMsgBox(msg);
                }
            }
        }

    }
}
