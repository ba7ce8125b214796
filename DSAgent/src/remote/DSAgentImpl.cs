/*
 * Serves UI processes as a remoting object. Each call either keeps a value the UI hands over
 * (callback, login mode and name, language, shared objects) or forwards to the singleton AgentMgr
 * or PolicyMgr and returns its answer. Calls that depend on the mode first test whether
 * AgentMgr.getInstance() is OnlineAM or OfflineAM before casting. The ts_ methods are the
 * troubleshooting calls, and most of them replay text commands through
 * DebugConsole.debugInputThread, so what they do depends on how that thread parses the text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.mode.offline;
using DSAgent.com.lanmeno.dsclient.agent.mode.online;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.agent.log;
using DSAgent.com.lanmeno.dsclient.agent.policy.checker;
using DSAgent.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.vault;
using DSShared.com.lanmeno.dsclient.session;
using DSShared.com.lanmeno.dsclient;

namespace DSAgent.com.lanmeno.dsclient.remote
{
    public class DSAgentImpl : MarshalByRefObject, DSAgentInterface
    {
        /// <summary>
        /// Defaults that hold until the UI calls the matching setter; these are plain public fields
        /// with no locking, so concurrent remote calls see whichever write landed last.
        /// </summary>
        public string ui_language = "zh-TW";
        public int loginMode = 1;
        public string loginName = "";
        
        /// <summary>
        /// Stays null until the UI calls setCallbackInterface, and RemoteServer wraps whatever is
        /// stored here, null included, in a DSAgentCallbackAdapter.
        /// </summary>
        private DSAgentCallbackInterface dsUI_Interface;

        public NetCtrl_SO netCtrlSO = null;
        public OnlineAccountMC_SO onlineAccountMCSO = null;

        /// <summary>
        /// Returning null gives this remoted object an infinite lease, so the runtime does not
        /// disconnect it however long the UI goes without calling.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        public void setCallbackInterface(DSAgentCallbackInterface i)
        {
            dsUI_Interface = i;

        }

        public DSAgentCallbackInterface getDSUI_CallbackInterface()
        {
            return dsUI_Interface;

        }


        /// <summary>
        /// Only online mode has a connection thread to retry, so in any other mode this call does
        /// nothing.
        /// </summary>
        public void trigger_RetryConnect()
        {
            if (AgentMgr.getInstance() is OnlineAM)
            {
                (AgentMgr.getInstance() as OnlineAM).onlineThread.retryConnection();
            }
        }

        /// <summary>
        /// Yields the license filename of the offline policy file, or null whenever the agent is
        /// not in offline mode.
        /// </summary>
        public String getUseLicenseFilename()
        {
            if (AgentMgr.getInstance() is OfflineAM)
            {
                return (AgentMgr.getInstance() as OfflineAM).plFile.licenseFilename;
            }
            return null;
        }

        public bool isAlive()
        {
            return true;
        }

        /// <summary>
        /// The order matters: stopAgent runs before AgentMgr.Exit(0, -1012) is requested, and the 0
        /// returned here reaches the UI only if Exit hands control back.
        /// </summary>
        public int stopDSAgent()
        {
            AgentMgr.getInstance().stopAgent();
            AgentMgr.Exit(0, -1012);
            return 0;
        }

        public int getClientMode()
        {
            return AgentMgr.getInstance().getClientMode();
        }

        public int getUIMode()
        {
            return AgentMgr.getInstance().uiMode.getUIMode();
        }

        public void setLoginMode(int mode)
        {
            this.loginMode = mode;
        }

        public int getLoginMode()
        {
            return this.loginMode;
        }

        public void setLoginName(String n)
        {
            this.loginName = n;
        }

        public String getLoginName()
        {
            return this.loginName;
        }

        public void setUILanguage(String lang)
        {
            this.ui_language = lang;
        }

        public String getUILanguage()
        {
            return this.ui_language;
        }

        /// <summary>
        /// The loop returns on its first pass, so this gives the pid of the first entry in
        /// policyProcessList, or -1 when the list is empty; for example, a list holding pids 812
        /// and 904 yields 812.
        /// </summary>
        public int hasPolicyProcessRunning()
        {
            foreach (PolicyProcess pp in PolicyMgr.getInstance().policyProcessList)
            {
                return pp.pid;
            }
            return -1;
        }

        /// <summary>
        /// Returns false when there is no AgentMgr instance; otherwise the result of
        /// killPolicyProcessByPid decides.
        /// </summary>
        public bool killPolicyProcess(int pid)
        {
            if (AgentMgr.getInstance() == null)
                return false;
            return AgentMgr.getInstance().policyMgr.killPolicyProcessByPid(pid);
        }

        public void setSO_NetCtrl(NetCtrl_SO obj)
        {
            this.netCtrlSO = obj;
        }

        public NetCtrl_SO getSO_NetCtrl()
        {
            return this.netCtrlSO;
        }

        public void setSO_OnlineAccountMC(OnlineAccountMC_SO obj)
        {
            this.onlineAccountMCSO = obj;
        }

        public OnlineAccountMC_SO getSO_OnlineAccountMC()
        {
            return this.onlineAccountMCSO;
        }

        public void debugMsg(String msg)
        {
            DebugConsole.debug(ConsoleColor.DarkGreen, msg);
        }

        public void writeException(Exception ex)
        {
            DebugConsole.writeException(ex);
        }

        /// <summary>
        /// True when getSecurityPolicyByProcessName, called with true as its second argument, finds
        /// a policy for the name, and false when it returns null.
        /// </summary>
        public bool isPolicyProcess(String processName)
        {
            if (AgentMgr.getInstance().policyMgr.getSecurityPolicyByProcessName(processName, true) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The expire manager may not exist yet, and in that case every file id is reported as not
        /// expired instead of the call throwing.
        /// </summary>
        public bool isExpireFileID(String fileid)
        {
            if (AgentMgr.getInstance().backgroundMgr.expireMgr == null)
            {
                return false;
            }
            return AgentMgr.getInstance().backgroundMgr.expireMgr.isInExpireList(fileid);
        }

        /// <summary>
        /// Returns 0 when settingChange completes and -1 when it throws; the exception is logged on
        /// the agent side, so the UI receives only the status code.
        /// </summary>
        public int ui_settingChange(int uiModeType)
        {
            try
            {
                //設定項變更
                AgentMgr.getInstance().settingChange(uiModeType);

                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        /// <summary>
        /// Any exception from loadAvailableList is logged and not rethrown, so the UI gets no
        /// signal that loading failed.
        /// </summary>
        public void ui_writeAvailableList()
        {
            try
            {
                AgentMgr.getInstance().monitorMgr.loadAvailableList();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void hideTaskbarMsg()
        {
            GUICtrl.getInstance().hideTaskMsg();
        }

        /// <summary>
        /// Returns vaultMgr.vaultList as the manager holds it; no copy is made here.
        /// </summary>
        public List<Vault> queryVaultList()
        {
            return AgentMgr.getInstance().vaultMgr.vaultList;
        }

        public bool isVaultPath(String path)
        {

            return AgentMgr.getInstance().vaultMgr.vaultListCtrl.isVaulePath(path);
        }

        /// <summary>
        /// Forwards a virtual-key code to the keyboard handling thread and returns that thread's
        /// integer result unchanged.
        /// </summary>
        public int handleDisableKey(int vkCode)
        {
            return AgentMgr.getInstance().kbHandleThread.handleDisableKey(vkCode);
        }

        public void ui_triggerSyncLogToServer()
        {
            AgentMgr.getInstance().logMgr.triggerSyncLogToServer();
        }


        //====troubleshooting
        public int ts_Protocol_Version()
        {
            return 1000;
        }

        /// <summary>
        /// Switches troubleshooting on by sending the text command "ts Enable 1" to the same
        /// handler that ts_command uses.
        /// </summary>
        public void ts_TroubleShootingConnect()
        {
            DebugConsole.debugInputThread.handle_cmd("ts Enable 1");
        }

        public void ts_openConsole()
        {
            DebugConsole.openConsole();
        }

        /// <summary>
        /// Passes the caller's text straight to handle_cmd, so any command that handler accepts can
        /// be run remotely.
        /// </summary>
        public void ts_command(String cmd)
        {
            DebugConsole.debugInputThread.handle_cmd(cmd);
        }

        public void ts_policy_dump_acl()
        {
            PolicyMgr.getInstance().dumpPolicyEntry_acl();
        }

        public void ts_policy_dump_ext()
        {
            PolicyMgr.getInstance().dumpPolicyEntry_ext();
        }

        public void ts_process_dump()
        {
            PolicyMgr.getInstance().dumpPolicyProcess_process();
        }

        public void ts_process_dump_active()
        {
            PolicyMgr.getInstance().dumpPolicyProcess_process_active();
        }

        public void ts_process_dump_enc()
        {
            PolicyMgr.getInstance().dumpPolicyProcess_process_enc();
        }

        public void ts_process_dump_backup()
        {
            PolicyMgr.getInstance().dumpPolicyProcess_process_backup();
        }

        public void ts_process_dump_watermark()
        {
            PolicyMgr.getInstance().dumpPolicyProcess_process_screen_watermark();
        }

        /// <summary>
        /// Calls cmd_token directly instead of going through handle_cmd.
        /// </summary>
        public void ts_token_dump()
        {
            DebugConsole.debugInputThread.cmd_token("");
        }

        public void ts_watermark_dump()
        {
            AgentMgr.getInstance().watermarkCtrl.dumpScreenWatermark();
        }

        public void ts_monitor_dump()
        {
            AgentMgr.getInstance().monitorMgr.dumpFolder();
        }

        public void ts_monitor_dump_state()
        {
            AgentMgr.getInstance().monitorMgr.dumpFolder_State();
        }

        public void ts_monitor_dump_queue()
        {
            AgentMgr.getInstance().monitorMgr.dumpQueue();
        }

        public void ts_log_dump()
        {
            AgentMgr.getInstance().logMgr.dumpLogInfo();
        }

        public void ts_log_dump_setting()
        {
            AgentMgr.getInstance().logMgr.dumpLogSetting();
        }

        /// <summary>
        /// Each ts_action_ method sends its update command first and its display command second, so
        /// the display reflects state after the update was triggered.
        /// </summary>
        public void ts_action_up_update()
        {
            DebugConsole.debugInputThread.handle_cmd("ui update");
            DebugConsole.debugInputThread.handle_cmd("policy");
        }


        public void ts_action_log_sync()
        {
            DebugConsole.debugInputThread.handle_cmd("log sync");
            DebugConsole.debugInputThread.handle_cmd("log");
        }

        public void ts_action_background_plf()
        {
            DebugConsole.debugInputThread.handle_cmd("background plf update");
            DebugConsole.debugInputThread.handle_cmd("background plf");
        }

        public void ts_action_background_expire()
        {
            DebugConsole.debugInputThread.handle_cmd("background expire update");
            DebugConsole.debugInputThread.handle_cmd("background expire");
        }

        /// <summary>
        /// Flag reads and writes are delegated to the tsCtrl of the current AgentMgr instance.
        /// </summary>
        public DSAgentTSFlag ts_flag_get()
        {
            return AgentMgr.getInstance().tsCtrl.ts_flag_get();
        }

        public void ts_flag_set(DSAgentTSFlag flags)
        {
            AgentMgr.getInstance().tsCtrl.ts_flag_set(flags);
        }
    }
}
