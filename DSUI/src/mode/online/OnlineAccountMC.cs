using System;
using ClientStub_CSharp;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.session;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online
{
    /// <summary>
    /// Online mode logged in with a user account (login method 1): the account and password come
    /// from AccountLoginForm and go to the server's UserLogin (or UserLoginSlave); the account is
    /// handed to DSAgent, and read back from it when the front end restarts under a live agent.
    /// </summary>
    public class OnlineAccountMC : OnlineMC
    {
        public String username = "";
        public String userpassword = "";
        public bool isSaveName = false;
        public bool isSavePassword = false;

        public OnlineAccountMC() : base()
        {
        }

        public OnlineAccountMC_SO getCurrentOnlineAccountMCSO()
        {
            return new OnlineAccountMC_SO()
            {
                username = this.username,
                userpassword = this.userpassword,
                isSaveName = this.isSaveName,
                isSavePassword = this.isSavePassword
            };
        }

        public void initByOnlineAccountMCSO(OnlineAccountMC_SO obj)
        {
            if (obj == null)
                return;
            this.username = obj.username;
            this.userpassword = obj.userpassword;
            this.isSaveName = obj.isSaveName;
            this.isSavePassword = obj.isSavePassword;
        }

        public override string getModelLabel()
        {
            return GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg1");
        }

        public override string getLoginName()
        {
            return username;
        }

        public override void setLoginSuccessUI()
        {
            base.setLoginSuccessUI();
            GUICtrl.getInstance().mainForm.modifyPasswordMI.Visible = canModifyPassword;
            GUICtrl.getInstance().mainForm.modifyPasswordMI.Enabled = canModifyPassword;
            GUICtrl.getInstance().setNotifyIconMsg(String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg2"), username));
        }

        /// <summary>
        /// Asks for the account; false when the user cancels. The name (and, when chosen, the
        /// password) of the last login is offered again.
        /// </summary>
        protected bool showLoginForm()
        {
            AccountLoginForm form = new AccountLoginForm();
            form.saveNameCB.Checked = isSaveName;
            form.savePasswordCB.Enabled = isSaveName;
            form.savePasswordCB.Checked = isSavePassword;
            form.nameTF.Text = isSaveName ? username : GUICtrl.getInstance().uiSettingCtrl.sc_LoginName;
            form.passwordTF.Text = isSavePassword ? userpassword : "";
            form.ShowDialog();
            if (!form.isOk)
            {
                form.Dispose();
                return false;
            }
            username = form.nameTF.Text.Trim();
            userpassword = form.passwordTF.Text;
            isSaveName = form.saveNameCB.Checked;
            isSavePassword = form.savePasswordCB.Checked;
            form.Dispose();
            return true;
        }

        protected int loginByAccount()
        {
            NetCtrl nc = NetCtrl.getInstance();
            try
            {
                nc.sessionData.winLoginName = username;
                if (!nc.isSlaveServer)
                {
                    GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 0;
                    return ClientStub.UserLogin(nc.serverIP, nc.serverPort, nc.webPath, username, userpassword, nc.getClientInfo());
                }
                GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 1;
                return ClientStub.UserLoginSlave(nc.serverIP, nc.serverPort, nc.webPath, username, userpassword, nc.getClientInfo());
            }
            catch (Exception ex)
            {
                Logger.getInstance().logMsg("login error. 請檢查 D-Security ({0}:{1}) WebPath({2}), 使用帳號 ({3}) 是否能正常登入.",
                    nc.serverIP, nc.serverPort.ToString(), nc.webPath, username);
                Logger.getInstance().logException(ex);
                return Global.LOGIN_Exception;
            }
        }

        /// <summary>
        /// The steps of OnlineHostMC's login, with the account from the login form: 0 when logged
        /// in, 1 when cancelled or refused (loginError tells why).
        /// </summary>
        public override int doLoginProcess()
        {
            DSDebug.getInstance().logDebug("OnlineAccountMC", "doLoginProcess()");
            GUICtrl.getInstance().uiSettingCtrl.sc_LoginType = DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Account;

            setLoginProcessUI();

            if (!showLoginForm())
            {
                setLoginCancelUI();
                return 1;
            }

            string connectingMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg3"), NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort.ToString());
            WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(connectingMsg);

            int returnCode = configCtrl.checkMustExistConfigFile();
            if (returnCode != RESULT_CONFIG_FILE_EXIST)
            {
                GUICtrl.getInstance().closeWaitingForm(waitingForm);
                loginError(returnCode);
                setLoginCancelUI();
                return 1;
            }

            returnCode = loginByAccount();
            if (returnCode == RESULT_LOGIN_OK)
            {
                syncServerSettingAfterLogin();
                returnCode = GUICtrl.getInstance().agentBroker.startAgent_OnlineMode(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, username, uiMode.getUIMode());
                if (returnCode != 0)
                {
                    returnCode = RESULT_AGENT_ERROR;
                }
                else
                {
                    returnCode = RESULT_LOGIN_OK;
                    try
                    {
                        loginSuccess_InitAgentInfo();
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().logException(ex);
                        GUICtrl.getInstance().agentBroker.killAgent();
                        returnCode = RESULT_UNEXPECTED_ERROR;
                    }
                }
            }

            GUICtrl.getInstance().closeWaitingForm(waitingForm);
            if (returnCode == RESULT_LOGIN_OK)
            {
                initLoginInfo();
                loginSuccess();
                return LOGIN_SUCCESS;
            }
            loginError(returnCode);
            setLoginCancelUI();
            return LOGIN_FAILURE;
        }

        public override void loginSuccess_InitAgentInfo()
        {
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setLoginMode(DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Account);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setLoginName(username);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setSO_NetCtrl(NetCtrl.getInstance().getCurrentNetCtrlSO());
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setSO_OnlineAccountMC(getCurrentOnlineAccountMCSO());
            base.loginSuccess_InitAgentInfo();
        }

        public override void loginSuccess_GetInfoInAgent()
        {
            NetCtrl.getInstance().initByNetCtrlSO(GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getSO_NetCtrl());
            initByOnlineAccountMCSO(GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getSO_OnlineAccountMC());
            NetCtrl.getInstance().sessionData.winLoginName = username;
            base.loginSuccess_GetInfoInAgent();
        }

        /// <summary>
        /// Changes the account's password on the server (when the server allows it): the current
        /// password, then the new one twice.
        /// </summary>
        public void modifyPassword()
        {
            NetCtrl nc = NetCtrl.getInstance();
            try
            {
                if (!ClientStub.CanModifyPassword(nc.serverIP, nc.serverPort, nc.webPath, nc.getClientInfo()))
                {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg4"));
                    return;
                }
                String oldPasswd = GUICtrl.getInstance().dsFormLib.showConfirmTextBox(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg5"));
                if (oldPasswd == null)
                    return;
                String newPasswd = GUICtrl.getInstance().dsFormLib.showConfirmTextBox(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg6"));
                if (newPasswd == null)
                    return;
                String newPasswd2 = GUICtrl.getInstance().dsFormLib.showConfirmTextBox(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg7"));
                if (newPasswd2 == null)
                    return;
                if (newPasswd != newPasswd2)
                {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg8"));
                    return;
                }
                int ret = ClientStub.ModifyPassword(nc.serverIP, nc.serverPort, nc.webPath, username, oldPasswd, newPasswd);
                if (ret == 0)
                {
                    userpassword = newPasswd;
                    GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg9"));
                }
                else
                {
                    GUICtrl.getInstance().showSystemMsgBox(String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg10"), ret));
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(ex);
            }
        }
    }
}
