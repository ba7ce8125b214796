/*
 * Logs in with the current Windows user and domain, using the slave or master path according to
 * NetCtrl.isSlaveServer. doLoginProcess checks config, asks the server whether names must carry
 * the domain, and logs in. It then syncs the UI mode, starts the agent in online mode, and passes
 * the login mode and network state to the agent. loginSuccess_GetInfoInAgent works the other way:
 * it re-reads the Windows names and loads NetCtrl state from the agent. username and domainSvrName
 * are shared by these methods and are overwritten on each login.
 */
using System;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.function.config;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online
{
	public class OnlineNtDomainMC : OnlineMC
	{
		/// <summary>
		/// Null until a login reads it; for multi-domain servers doLoginProcess turns it into
		/// domain, backslash, user.
		/// </summary>
		public String username = null;
		public String domainSvrName = null;

		public override string getModelLabel()
		{
			return GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg1");
		}

		/// <summary>
		/// Before any login both fields are null, so the formatted name has empty slots.
		/// </summary>
		public override string getLoginName()
		{
			return String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg2"),
				this.domainSvrName, this.username);
		}

		/// <summary>
		/// The password-change menu item is hidden, since the password belongs to the Windows
		/// domain account.
		/// </summary>
		public override void setLoginSuccessUI()
		{
			base.setLoginSuccessUI();
			DSDebug.getInstance().logDebug(
				"OnlineNtDomainMC.setLoginSuccessUI", "setLoginSuccessUI()");
			GUICtrl.getInstance().mainForm.modifyPasswordMI.Visible = false;
			String infoMsgStr = String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg3"),
				  this.domainSvrName, this.username);
			GUICtrl.getInstance().setNotifyIconMsg(infoMsgStr);
			infoMsgStr = String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg4"),
				  this.domainSvrName, this.username, NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort);
			GUICtrl.getInstance().setNotifyIconBalloonTip(infoMsgStr);
		}

		/// <summary>
		/// Records the Windows login name and sets the slave flag to 0 before logging in to the
		/// master. Any exception is logged with the server address, web path and domain/user, and
		/// then becomes RESULT_NTDOMAIN_LOGIN_ERROR.
		/// </summary>
		protected int loginByNTDomain()
		{
			try
			{
				NetCtrl.getInstance().sessionData.winLoginName = username;
				GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 0;
				return this.sessionCtrl.loginByNTDomain(username, domainSvrName);
			}
			catch (Exception ex)
			{
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg(
						"login error. 請檢查 D-Security ({0}:{1}) WebPath({2}), 使用 domain/user ({3}/{4}) 是否能正常登入."
						, NetCtrl.getInstance().serverIP
						, NetCtrl.getInstance().serverPort
						, NetCtrl.getInstance().webPath
						, domainSvrName, username
						);
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
					return RESULT_NTDOMAIN_LOGIN_ERROR;
			}
		}

		/// <summary>
		/// Same as loginByNTDomain, but sets the slave flag to 1 and calls the slave login.
		/// </summary>
		protected int loginByNTDomain_Slave()
		{
			try
			{
				NetCtrl.getInstance().sessionData.winLoginName = username;
				GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 1;
				return this.sessionCtrl.loginByNTDomain_Slave(username, domainSvrName);
			}
			catch (Exception ex)
			{
				DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg(
						"login error. 請檢查 D-Security ({0}:{1}) WebPath({2}), 使用 domain/user ({3}/{4}) 是否能正常登入."
						, NetCtrl.getInstance().serverIP
						, NetCtrl.getInstance().serverPort
						, NetCtrl.getInstance().webPath
						, domainSvrName, username
						);
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
					return RESULT_NTDOMAIN_LOGIN_ERROR;
			}
		}

		/// <summary>
		/// True only when the server reports domain type 1, where names must carry the domain. Any
		/// error is logged and gives false, so login goes on with the plain user name.
		/// </summary>
		protected bool isSupportMultiDomainFormDLP()
		{
			try
			{
				int ADDomainType  = ClientStub_CSharp.ClientStub.GetADDomainType(
					NetCtrl.getInstance().serverIP, 
					NetCtrl.getInstance().serverPort, 
					NetCtrl.getInstance().webPath);
				//多AD上 DLP 的 username 會變成 domain//username
				if(ADDomainType == 1)
				{
					return true;
				}
				return false; 
			}
			catch (Exception ex)
			{
				DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
				return false;
			}
		}

		/// <summary>
		/// Sets the login type to NT domain first, so later reads of sc_LoginType see this mode.
		/// </summary>
		public override int doLoginProcess()
		{
			DSDebug.getInstance().logDebug(
				"OnlineNtDomainMC", "doLoginProcess()");
			GUICtrl.getInstance().uiSettingCtrl.sc_LoginType = DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_NtDomain;
			setLoginProcessUI();
			String showStr = String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg5"),
				NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort);
			DSLib.com.lanmeno.dslib.form.WaitingForm loginWaitForm = GUICtrl.getInstance().showWaitingForm(showStr);
			// Any result other than RESULT_CONFIG_FILE_EXIST ends the login with LOGIN_FAILURE
			// after closing the waiting form.
			int iRet = configCtrl.checkMustExistConfigFile();
			if (iRet != RESULT_CONFIG_FILE_EXIST)
			{
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "checkMustExistConfigFile ret (" + iRet + ")");
				setLoginCancelUI();
				return LOGIN_FAILURE;
			}
			this.username = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getWindowsUserName();
			this.domainSvrName = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getUserDomainName();

			// 多Domain的LOGIN需要使用 domain\username
			if (this.isSupportMultiDomainFormDLP())
			{
				this.username = domainSvrName + "\\" + username;
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "support multi domain. (username:" + username + ")");
			}

			// The slave flag here decides which login path runs, and that path records
			// sc_IsSlaveServer to match.
			if (!NetCtrl.getInstance().isSlaveServer)
			{
			    DSDebug.getInstance().logDebug(
				    "OnlineNtDomainMC.doLoginProcess", 
				    "loginByNTDomain- username(" + username + "), domainSvrName(" + domainSvrName + ")");
				iRet = loginByNTDomain();
			}
			else
			{
				DSDebug.getInstance().logDebug(
				    "OnlineNtDomainMC.doLoginProcess", 
				    "loginByNTDomain_Slave- username(" + username + "), domainSvrName(" + domainSvrName + ")");
				iRet = loginByNTDomain_Slave();
		    }
			
			// UI mode sync and agent start happen only after the server login succeeds; otherwise
			// iRet keeps the login error.
			if (iRet == RESULT_LOGIN_OK)
			{
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "syncServerSettingAfterLogin");
				syncServerSettingAfterLogin();
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "startAgent_OnlineMode");
				iRet = GUICtrl.getInstance().agentBroker.startAgent_OnlineMode(
					NetCtrl.getInstance().serverIP, 
					NetCtrl.getInstance().serverPort, 
					username,
					this.uiMode.getUIMode());

				// Any nonzero agent result becomes RESULT_AGENT_ERROR; a zero result goes on to
				// agent info setup.
				if (iRet != 0)
				{
					iRet = RESULT_AGENT_ERROR;
				}
				if (iRet == 0)
				{
					iRet = RESULT_LOGIN_OK;
					try
					{
						DSDebug.getInstance().logDebug(
							"OnlineNtDomainMC.doLoginProcess", "loginSuccess_InitAgentInfo");
						loginSuccess_InitAgentInfo();
					}
					catch (Exception ex)
					{
						DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
						// The new agent is killed if agent info setup throws, so a failed login
						// leaves no agent behind.
						GUICtrl.getInstance().agentBroker.killAgent();
						iRet = RESULT_UNEXPECTED_ERROR;
					}
				}
			}

			// On failure, the waiting form is closed and the cancel UI is shown; the specific iRet
			// is written only to the debug log.
			if (iRet == RESULT_LOGIN_OK)
			{
				initLoginInfo();
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "loginSuccess()");
				loginSuccess();
				return LOGIN_SUCCESS;
			}
			else
			{
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				DSDebug.getInstance().logDebug(
					"OnlineNtDomainMC.doLoginProcess", "loginError(" + iRet + ")");
				setLoginCancelUI();
				return LOGIN_FAILURE;
			}
		}

		/// <summary>
		/// The NT-domain login mode and the current NetCtrl state are given to the agent before the
		/// base agent setup runs.
		/// </summary>
		public override void loginSuccess_InitAgentInfo()
		{
			GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setLoginMode(DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_NtDomain);
			GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setSO_NetCtrl(NetCtrl.getInstance().getCurrentNetCtrlSO());
			base.loginSuccess_InitAgentInfo();
		}

		/// <summary>
		/// User and domain are read again from Windows, and NetCtrl is loaded from the agent's copy
		/// before the base work runs.
		/// </summary>
		public override void loginSuccess_GetInfoInAgent()
		{
			this.username = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getWindowsUserName();
			this.domainSvrName = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getUserDomainName();
			NetCtrl.getInstance().initByNetCtrlSO(
				GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getSO_NetCtrl());
			base.loginSuccess_GetInfoInAgent();
		}
	}
}
