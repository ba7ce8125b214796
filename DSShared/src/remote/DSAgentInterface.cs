/*
 * Declares the remote contract between the agent and its clients. It covers agent state (client,
 * UI and login modes, login name, UI language), control over policy processes, session objects
 * exchanged with setters and getters, vault queries, key handling, and shell notifications. A
 * large group of ts_ methods forms a troubleshooting channel that dumps internal state and
 * triggers background actions. A separate callback interface lets the agent call back into a
 * registered client.
 */
using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.vault;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.remote
{
    /// <summary>
    /// Implemented by the client side and passed to setCallbackInterface, so the agent can call
    /// into the client.
    /// </summary>
    public interface DSAgentCallbackInterface
    {
        String testCallback(String abc);
    }

    public interface DSAgentInterface
    {
        Boolean isAlive();

        int stopDSAgent();

        int getClientMode();
        int getUIMode();

        void setLoginMode(int mode);
        int getLoginMode();

        void setLoginName(String n);
        String getLoginName();

        void setUILanguage(String lang);
        String getUILanguage();

        int hasPolicyProcessRunning();

        bool killPolicyProcess(int pid);

        void setSO_NetCtrl(com.lanmeno.dsclient.session.NetCtrl_SO obj);
        com.lanmeno.dsclient.session.NetCtrl_SO getSO_NetCtrl();

        void setSO_OnlineAccountMC(com.lanmeno.dsclient.session.OnlineAccountMC_SO obj);
        com.lanmeno.dsclient.session.OnlineAccountMC_SO getSO_OnlineAccountMC();

        /// <summary>
        /// Registers the callback object that the agent uses to call back into the client, declared
        /// by DSAgentCallbackInterface above.
        /// </summary>
        void setCallbackInterface(DSAgentCallbackInterface i);
        void trigger_RetryConnect();

        String getUseLicenseFilename();
        void debugMsg(String msg);
        void writeException(Exception ex);

        Boolean isPolicyProcess(String processName);

        bool isExpireFileID(String fileid);

        #region 變更與 shell 溝通的 method 規格

        int ui_settingChange(int uiModeType);
        void ui_writeAvailableList();
        #endregion
        void hideTaskbarMsg();


        List<Vault> queryVaultList();
        bool isVaultPath(String path);
        int handleDisableKey(int vkCode);

        void ui_triggerSyncLogToServer();

        #region DSAgentTS

        /// <summary>
        /// The ts_ members below form a troubleshooting channel: ts_Protocol_Version reports a
        /// protocol version, the dump methods report internal state, and the action methods trigger
        /// updates, log sync and background work.
        /// </summary>
        int ts_Protocol_Version();
        void ts_TroubleShootingConnect();   
        void ts_openConsole();
        void ts_command(String cmd);

        void ts_policy_dump_acl();  
        void ts_policy_dump_ext();
        void ts_process_dump();
        void ts_process_dump_active();
        void ts_process_dump_enc();
        void ts_process_dump_backup();
        void ts_process_dump_watermark();
        void ts_token_dump();
        void ts_watermark_dump();
        void ts_monitor_dump();
        void ts_monitor_dump_state();
        void ts_monitor_dump_queue();
        void ts_log_dump();
        void ts_log_dump_setting();
        void ts_action_up_update();
        void ts_action_log_sync();
        void ts_action_background_plf();
        void ts_action_background_expire();
        /// <summary>
        /// Troubleshooting flags are read and replaced as a whole DSAgentTSFlag value.
        /// </summary>
        DSAgentTSFlag ts_flag_get();
        void ts_flag_set(DSAgentTSFlag flags);

        #endregion
    }
}
