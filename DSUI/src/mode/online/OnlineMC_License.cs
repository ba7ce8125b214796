/*
 * Runs a login from a policy license file: the file is read and checked against this host, a UI
 * mode is picked from it, and the agent is started with that license. When login succeeds, the
 * file also supplies the server address and the time window. doLoginProcess drives the steps:
 * config check, then licenseLogin, then initLoginInfo and loginSuccess. plFile is set only in
 * licenseLogin's success branch, and initLoginInfo_SessionData reads it. The connection starts
 * marked broken, so the first network_Reconnection does the agent-info acknowledgement, the config
 * check, the login-success event and the client version check.
 */
using System;
using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online
{
	public class OnlineMC_License : OnlineMC
	{
		/// <summary>
		/// License file of the last successful login; it stays null until licenseLogin succeeds,
		/// and a failed attempt leaves the previous file here.
		/// </summary>
		public DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile plFile;
		/// <summary>
		/// Path given to the constructor; licenseLogin reads the license from it on every attempt.
		/// </summary>
		public string plf_filename;
		/// <summary>
		/// startTime and endTime are copied from plFile in initLoginInfo_SessionData.
		/// </summary>
		public long startTime;
		public long endTime;
		/// <summary>
		/// Current time read from the registry, raised to the local clock if it is behind it.
		/// </summary>
		public long regeditCurrentTime;

		/// <summary>
		/// File of the current attempt; it is assigned at the start of each licenseLogin, before
		/// verification, unlike plFile.
		/// </summary>
		protected DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile offlineLoginPLF;
		/// <summary>
		/// Stays true until the first network_Reconnection, and hides the broken-connection balloon
		/// until then.
		/// </summary>
		private bool firstTimeReconnection = true;

		public OnlineMC_License(string filename)
		{
			this.plf_filename = filename;
		}

		/// <summary>
		/// Picks the label by login type; any type outside the three cases falls back to the
		/// account label.
		/// </summary>
		public override string getModelLabel()
		{
			switch (GUICtrl.getInstance().uiSettingCtrl.sc_LoginType)
			{
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Account:
					return GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg1");
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Host:
					return GUICtrl.getInstance().getResString("InfoMsg_OnlineHostMC_Msg1");
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_NtDomain:
					return GUICtrl.getInstance().getResString("InfoMsg_OnlineNtDomainMC_Msg1");
			}
			return GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg1");
		}

		public override string getLoginName()
		{
			return GUICtrl.getInstance().uiSettingCtrl.sc_LoginName;
		}

		/// <summary>
		/// After the base UI update, sets the tray text by login type; host login sets no balloon
		/// tip, and any other type sets nothing here.
		/// </summary>
		public override void setLoginSuccessUI()
		{
			base.setLoginSuccessUI();
			DSDebug.getInstance().logDebug(
				"OnlineMC_License.setLoginSuccessUI", "setLoginSuccessUI()");
			String curLoginName = GUICtrl.getInstance().uiSettingCtrl.sc_LoginName;
			int loginType = GUICtrl.getInstance().uiSettingCtrl.sc_LoginType;
			switch (loginType)
			{
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Account:
					{
						String infoMsgStr = String.Format(GUICtrl.getInstance().
							getResString("InfoMsg_OnlineAccountMC_Msg2"), curLoginName);
						GUICtrl.getInstance().setNotifyIconMsg(infoMsgStr);
						infoMsgStr = String.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineAccountMC_Msg3"),
						  curLoginName, NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort);
						GUICtrl.getInstance().setNotifyIconBalloonTip(infoMsgStr);
						break;
					}
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_Host:
					{
						String labelStr = GUICtrl.getInstance().getResString("InfoMsg_OnlineHostMC_Msg2");
						GUICtrl.getInstance().setNotifyIconMsg(labelStr);
						break;
					}
				case DSShared.com.lanmeno.dsclient.ui.mode.IModeCtrl.ClientLoginType_NtDomain:
					{
						String ntDomainName = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getUserDomainName();
						String infoMsgStr = String.Format(GUICtrl.getInstance().
							getResString("InfoMsg_OnlineNtDomainMC_Msg3"), ntDomainName, curLoginName);
						GUICtrl.getInstance().setNotifyIconMsg(infoMsgStr);
						infoMsgStr = String.Format(GUICtrl.getInstance().
							getResString("InfoMsg_OnlineNtDomainMC_Msg4"), ntDomainName, curLoginName,
							NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort);
						GUICtrl.getInstance().setNotifyIconBalloonTip(infoMsgStr);
						break;
					}
			}
		}

		/// <summary>
		/// Fills session data from plFile, so plFile must already be set. Example: registry time
		/// 1000 and local stamp 1200 give regeditCurrentTime 1200, so it is never earlier than the
		/// local clock.
		/// </summary>
		protected override int initLoginInfo_SessionData()
		{
			NetCtrl.getInstance().sessionData.initFromLoginSuccess_Offline(this.plFile);
			this.startTime = this.plFile.startTime;
			this.endTime = this.plFile.endTime;
			this.regeditCurrentTime = GUICtrl.getInstance().regCtrl.queryCurrentTime();
			long localTimeStamp = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
			if (this.regeditCurrentTime < localTimeStamp)
			{
				this.regeditCurrentTime = localTimeStamp;
			}
			NetCtrl.getInstance().server_ClientStubProtocolVer = GUICtrl.getInstance().uiSettingCtrl.sc_ClientStubProtocolVer;
			// No connection is made by a license login, so the state starts as broken; the server
			// address, port and protocol come from the license file.
			NetCtrl.getInstance().connectState = NetCtrl.State_ConnectionBroken;
			NetCtrl.getInstance().serverIP = this.plFile.dlpIP;
			NetCtrl.getInstance().serverPort = this.plFile.dlpPort;
			ClientStub_CSharp.ClientStub.HttpProtocolStr = this.plFile.dlpProtocol;
			return 0;
		}

		/// <summary>
		/// The base acknowledgement is not sent at login; network_Reconnection calls it on the
		/// first reconnection.
		/// </summary>
		protected override void ackClientAgentInfo()
		{
			// do nothing. Lic without promotion function
		}

		/// <summary>
		/// With no license file read yet, nothing changes. A non-Windows mode from the file goes to
		/// the factory as is; the Windows value uses the parameterless factory. A null factory
		/// result keeps the current uiMode.
		/// </summary>
		public override void syncServerSettingAfterLogin()
		{
			if (this.offlineLoginPLF != null)
			{
				if (this.offlineLoginPLF.uiMode != UIMode_Windows)
				{
					UIMode tmpUIMode = UIMode.factoryUIMode(this.offlineLoginPLF.uiMode);
					if (tmpUIMode != null)
					{
						this.uiMode = tmpUIMode;
						DSDebug.getInstance().logDebug(
							"OnlineMC_License.syncServerSettingAfterLogin", 
							"change UIMode to (" + this.uiMode.getUIMode() + ")");
					}
				}
				else
				{
					UIMode tmpUIMode = UIMode.factoryUIMode();
					if (tmpUIMode != null)
					{
						this.uiMode = tmpUIMode;
						DSDebug.getInstance().logDebug(
							"OnlineMC_License.syncServerSettingAfterLogin", 
							"change UIMode to (" + this.uiMode.getUIMode() + ")");
					}
				}
			}
		}

		/// <summary>
		/// Returns RESULT_OFFLINE_LIC_VERIFY_ERROR, RESULT_AGENT_ERROR, RESULT_UNEXPECTED_ERROR or
		/// RESULT_LOGIN_OK. The file is read against the session's hostID and winHostName, so a
		/// file from another host fails to verify.
		/// </summary>
		protected int licenseLogin()
		{
			this.offlineLoginPLF = new DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile(this.plf_filename);
			int iRet = offlineLoginPLF.readFromFile(NetCtrl.getInstance().sessionData.hostID,
				NetCtrl.getInstance().sessionData.winHostName);
			if (iRet != 0)
			{
				return RESULT_OFFLINE_LIC_VERIFY_ERROR;
			}
			// The UI mode must be settled first, because the agent is started with
			// uiMode.getUIMode().
			this.syncServerSettingAfterLogin();
			iRet = GUICtrl.getInstance().agentBroker.startAgent_OnlineLicense(
				this.offlineLoginPLF.licenseFilename, this.uiMode.getUIMode());
			// Any nonzero agent result becomes RESULT_AGENT_ERROR, so only a zero result goes on
			// to initialise agent info.
			if (iRet != 0)
			{
				iRet = RESULT_AGENT_ERROR;
			}
			if (iRet == 0)
			{
				iRet = RESULT_LOGIN_OK;
				try
				{
					loginSuccess_InitAgentInfo();
				}
				catch (Exception ex)
				{
					DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
					// If agent info setup throws, the agent that was just started is killed, so a
					// failed login leaves no agent running.
					GUICtrl.getInstance().agentBroker.killAgent();
					iRet = RESULT_UNEXPECTED_ERROR;
				}
			}
			if (iRet == RESULT_LOGIN_OK)
			{
				// Only a fully successful attempt replaces plFile and initialises client info from
				// it.
				this.plFile = this.offlineLoginPLF;
				NetCtrl.getInstance().sessionData.initClientInfo(this.plFile);
			}
			return iRet;
		}

		/// <summary>
		/// The waiting form is closed on every path before loginError or loginSuccess runs. A
		/// missing config returns RESULT_CONFIG_FILE_NOT_EXIST itself; other paths return
		/// LOGIN_SUCCESS or LOGIN_FAILURE.
		/// </summary>
		public override int doLoginProcess()
		{
			DSDebug.getInstance().logDebug(
				"OnlineMC_License", "doLoginProcess()");
			setLoginProcessUI();
			DSLib.com.lanmeno.dslib.form.WaitingForm loginWaitForm = GUICtrl.getInstance().showWaitingForm(
				GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg3"));
			if (!this.configCtrl.checkAllConfigExist())
			{
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				loginError(RESULT_CONFIG_FILE_NOT_EXIST);
				setLoginCancelUI();
				return RESULT_CONFIG_FILE_NOT_EXIST;
			}
			int iRet = licenseLogin();
			if (iRet == RESULT_LOGIN_OK)
			{
				initLoginInfo();
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				loginSuccess();
				return LOGIN_SUCCESS;
			}
			else
			{
				GUICtrl.getInstance().closeWaitingForm(loginWaitForm);
				loginError(iRet);
				setLoginCancelUI();
				return LOGIN_FAILURE;
			}
		}

		/// <summary>
		/// Shows the retry menu item every time, but the balloon only after a first reconnection
		/// has happened.
		/// </summary>
		public override void network_Broken()
		{
			NetCtrl.getInstance().connectState = NetCtrl.State_ConnectionBroken;
			GUICtrl.getInstance().mainForm.retryConnectMI.Visible = true;
			if (!this.firstTimeReconnection)
			{
				GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().
					getResString("InfoMsg_OnlineMC_Msg7"));
			}
		}

		/// <summary>
		/// Only the first reconnection clears the flag and runs the acknowledgement, config check,
		/// login-success event and version check; later ones do only the base work.
		/// </summary>
		public override void network_Reconnection(string ip, int port, bool isSlave)
		{
			base.network_Reconnection(ip, port, isSlave);
			if (this.firstTimeReconnection)
			{
				this.firstTimeReconnection = false;
				DSDebug.getInstance().logDebug(
					"OnlineMC_License", "network_Reconnection() - first time reconnection.");
				GUICtrl.getInstance().agent_Debug(
					"[OnlineMC_License] == network_Reconnection() - first time reconnection. ==");
				base.ackClientAgentInfo();
				configCtrl.checkMustExistConfigFile();
				GUICtrl.getInstance().eventCtrl.ui_loginSuccess();
				updateClientCtrl.checkClientVersion();
			}
		}

		/// <summary>
		/// Auto-login is not offered for license login.
		/// </summary>
		public override int doAutoLoginProcess()
		{
			return RESULT_OFFLINE;
		}
	}
}
