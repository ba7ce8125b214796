/*
 * Logs a client host into the server by its host identity, then hands the session to an agent that
 * it starts separately. NetCtrl decides whether the login goes through the primary path or the
 * slave path. doLoginProcess drives the whole sequence: it checks the required config, logs in
 * through sessionCtrl, gets the user account from the server, syncs server settings, starts the
 * agent and pushes the login mode and NetCtrl state to it. Status codes flow through one
 * returnCode, where 1024 means continue and any other value ends in loginError and the cancel UI.
 * loginSuccess_GetInfoInAgent goes the other way and restores NetCtrl state from the agent.
 */
using System;
using System.Windows.Forms;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSShared.com.lanmeno.dsclient.session;
using DSShared.com.lanmeno.dsclient.util;
using DSLib.com.lanmeno.dslib.form;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online
{
	public class OnlineHostMC : OnlineMC
	{

		public OnlineHostMC():base()
		{

		}
		
        public OnlineHostMC_SO getCurrentOnlineHostMCSO()
        {
            return new OnlineHostMC_SO();
        }

        public void initByOnlineHostMCSO(OnlineHostMC_SO obj)
        {
            
        }

        public override string getModelLabel()
        {
            return GUICtrl.getInstance().getResString("InfoMsg_OnlineHostMC_Msg1");
        }

        public override string getLoginName()
        {
            return NetCtrl.getInstance().sessionData.winLoginName;
        }

        public override void setLoginSuccessUI()
        {
            base.setLoginSuccessUI();
            DSDebug.getInstance().logDebug("OnlineHostMC.setLoginSuccessUI", "setLoginSuccessUI()");
            String msg=GUICtrl.getInstance().getResString("InfoMsg_OnlineHostMC_Msg2");
            GUICtrl.getInstance().setNotifyIconMsg(msg);
        }

        protected int loginByHostID()
        {
            try
            {
                // The slave flag is recorded before the call, so it is set even when the login
                // throws.
                GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 0;
                return sessionCtrl.loginByHostID();
            }
            catch (Exception ex)
            {
                // A failure is logged with the server address, web path and host ID, then turned
                // into code 7, so the caller reports an error instead of receiving an exception.
                Logger.getInstance().logMsg("login error. 請檢查 D-Security ({0}:{1}) WebPath({2}), 使用 hostID ({3}) 是否能正常登入.",
                    NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort.ToString(),
                    NetCtrl.getInstance().webPath,
                    NetCtrl.getInstance().getClientInfo().HostID);
                Logger.getInstance().logException(ex);
                return 7;
            }


        }

        protected int loginByHostID_Slave()
        {
            try
            {
                GUICtrl.getInstance().uiSettingCtrl.sc_IsSlaveServer = 1;
                return sessionCtrl.loginByHostID_Slave();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logMsg("login error. 請檢查 D-Security ({0}:{1}) WebPath({2}), 使用 hostID ({3}) 是否能正常登入.",
                    NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort.ToString(),
                    NetCtrl.getInstance().webPath,
                    NetCtrl.getInstance().getClientInfo().HostID);
                Logger.getInstance().logException(ex);
                return 7;
            }
        }

        protected string getUserAccountByClientInfo() 
        {
            try 
            {
                // On any exception the current Windows login name is returned instead, so callers
                // always get a name to store.
                return ClientStub.GetUserAccountByClientInfo(NetCtrl.getInstance().serverIP,
                    NetCtrl.getInstance().serverPort,
                    NetCtrl.getInstance().webPath,
                    NetCtrl.getInstance().getClientInfo());
            }
            catch (Exception ex) 
            {
                Logger.getInstance().logException(ex);
                return NetCtrl.getInstance().sessionData.winLoginName;
            }
        }
		
		
		public override int doLoginProcess()
		{
			
            DSDebug.getInstance().logDebug("OnlineHostMC","doLoginProcess()");
            // Login type 2 matches the login mode handed to the agent in
            // loginSuccess_InitAgentInfo.
            GUICtrl.getInstance().uiSettingCtrl.sc_LoginType = 2;

            setLoginProcessUI();
			
			string connectingMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OnlineHostMC_Msg3"), NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort.ToString());
	 	    WaitingForm waitingForm=GUICtrl.getInstance().showWaitingForm(connectingMsg);


            int returnCode = configCtrl.checkMustExistConfigFile();
			// Any config result other than 1024 stops the login before the server is contacted.
			// The waiting form is closed before the error is shown so that the error is not hidden
			// behind it.
			if(returnCode != 1024)
			{
				GUICtrl.getInstance().closeWaitingForm(waitingForm);
				loginError(returnCode);
				setLoginCancelUI();
				return 1;
			}

            if (!NetCtrl.getInstance().isSlaveServer)
            {
                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "loginByHostID(" + NetCtrl.getInstance().sessionData.winHostName + "," + NetCtrl.getInstance().sessionData.clientMAC + ")");
                returnCode = loginByHostID();
            }
            else 
            {
                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "loginByHostID_Slave(" + NetCtrl.getInstance().sessionData.winHostName + "," + NetCtrl.getInstance().sessionData.clientMAC + ")");
                returnCode = loginByHostID_Slave();
            }

			if(returnCode == 1024)
			{
                // Replaces the Windows login name with the account the server returns, and that
                // name is then passed to the agent as its user name.
                DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.winLoginName = getUserAccountByClientInfo();

                //client端切換已登入server
                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "syncServerSettingAfterLogin");
                syncServerSettingAfterLogin();

                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "startAgent_OnlineMode");
                returnCode = GUICtrl.getInstance().agentBroker.startAgent_OnlineMode(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().sessionData.winLoginName, uiMode.getUIMode());
                // Every nonzero result from starting the agent is folded into 6, so the broker's
                // own code is not reported.
                if (returnCode != 0)
                {
                    returnCode = 6;
                }

				if(returnCode == 0) 
				{
					
					// Resets the code to 1024 so the shared success check below treats the agent
					// start as a success, unless agent info init throws.
					returnCode = 1024;
					
					try
					{
						DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "loginSuccess_InitAgentInfo");
                        loginSuccess_InitAgentInfo();
					}
					catch(Exception ex)
					{
						Logger.getInstance().logException(ex);
						// The agent was already started, so it is killed here to leave no agent
						// running after a failed init, and 1000 sends the flow to the error path.
						GUICtrl.getInstance().agentBroker.killAgent();
						returnCode = 1000;
					}
				}
			}
			
			// Holds 1024 only when the config check, login, agent start and agent info init all
			// succeeded. For example, an agent start that returns 3 becomes 6 here, and
			// doLoginProcess returns 1.
			if(returnCode == 1024)
			{
				initLoginInfo();
				
				GUICtrl.getInstance().closeWaitingForm(waitingForm);
                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "loginSuccess()");
				loginSuccess();
				return 0;
			}
			else
			{
				GUICtrl.getInstance().closeWaitingForm(waitingForm);
                DSDebug.getInstance().logDebug("OnlineHostMC.doLoginProcess", "loginError(" + returnCode + ")");
				loginError(returnCode);
				setLoginCancelUI();
				return 1;
			}
		}

        public override void loginSuccess_InitAgentInfo()
        {
            // The mode and NetCtrl state are sent to the agent before the base initialization
            // runs.
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setLoginMode(2);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setSO_NetCtrl(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().getCurrentNetCtrlSO());
            base.loginSuccess_InitAgentInfo();  
        }

        public override void loginSuccess_GetInfoInAgent()
        {
            DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().initByNetCtrlSO(GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getSO_NetCtrl());
            // The account is looked up again after NetCtrl is restored from the agent, so the base
            // step sees the server's account name and not the value the restored state held.
            DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.winLoginName = getUserAccountByClientInfo();

            base.loginSuccess_GetInfoInAgent();
        }
		
	}
}
