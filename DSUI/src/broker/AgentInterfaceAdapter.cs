/*
 * Forwards each agent call to a wrapped DSAgentInterface and keeps failures inside: a null wrapped
 * object or a thrown call becomes a log line and a default such as -1, null or false. For the
 * mode, session-object, language and license-file getters, the callback and the setters, failure
 * also runs errorAction. errorAction warns the user that the agent link is lost, kills the agent
 * processes in one session and exits the GUI. Other calls fail more quietly, by logging or by only
 * returning the default. The only shared state is the wrapped reference fixed by the constructor,
 * and no method depends on another having run first.
 */
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.vault;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    // AgentInterfaceAdapter
    public class AgentInterfaceAdapter : DSAgentInterface
    {
        //===變數區===
        private DSAgentInterface remoteObj = null;

        //===初始區===
        public AgentInterfaceAdapter(DSAgentInterface dsai)
        {
            // The reference is assigned only here and never replaced. If null is passed in, every
            // forwarding method takes its null branch for the adapter's whole life.
            this.remoteObj = dsai;
        }

        //===實作 DSAgentInterface區===

        public void errorAction()
        {
            // The user is warned first, before any agent process is killed and before guiExit
            // runs.
            GUICtrl.getInstance().showSystemMsgBox("與 Agent 連線中斷, 請重新登入.");
            // This lists every process with the agent's name in all sessions, so the SessionId
            // check below limits the kill. For example, with two users logged in, only the agent
            // whose SessionId equals SessionMutexUtil.sid is killed.
            Process[] processes = Process.GetProcessesByName(Global.DSAgentName);
            foreach (Process p in processes)
            {
                // The try wraps each process on its own. One that cannot be inspected or killed,
                // for example because it has already exited or access is denied, is logged and the
                // loop moves on to the rest.
                try
                {
                    if (p.SessionId == SessionMutexUtil.sid)
                    {
                        p.Kill();
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
            // Exit comes after the loop, whether or not any matching process was found or killed.
            GUICtrl.getInstance().guiExit("");
        }

        /// <summary>
        /// Diagnostic forwarding: a null remote object or a failed call is only logged and never
        /// reaches errorAction, so a lost debug line cannot end the UI.
        /// </summary>
        public void debugMsg(String msg)
        {
            // The message text goes into the local log line, so it is kept even though it cannot
            // reach the agent.
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (debugMsg) the remoteObj is null.(msg:" + msg + ")");
                return;
            }
            try
            {
                remoteObj.debugMsg(msg);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Failure handling is the same log-only pattern as debugMsg; neither branch calls
        /// errorAction.
        /// </summary>
        public void writeException(Exception ex)
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (writeException) the remoteObj is null.");
                return;
            }
            try
            {
                remoteObj.writeException(ex);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// On a null remote object or any exception from the remote call, errorAction runs and -1
        /// is returned. The value of a successful remote call passes through unchanged.
        /// </summary>
        public int getClientMode()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getClientMode) the remoteObj is null.");
                errorAction();
                return -1;
            }
            try
            {
                return remoteObj.getClientMode();
            }
            catch (Exception e)
            {
                // Logging comes first, so the exception is recorded before errorAction's message
                // box, kills and guiExit.
                Logger.getInstance().logException(e);
                errorAction();
            }
            // This line is reached only when the catch ran, because a successful try returns
            // directly.
            return -1;
        }

        /// <summary>
        /// The null and exception handling is the same as in getClientMode.
        /// </summary>
        public int getUIMode()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getUIMode) the remoteObj is null.");
                errorAction();
                return -1;
            }
            try
            {
                return remoteObj.getUIMode();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return -1;
        }

        /// <summary>
        /// The null and exception handling is the same as in getClientMode.
        /// </summary>
        public int getLoginMode()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getLoginMode) the remoteObj is null.");
                errorAction();
                return -1;
            }
            try
            {
                return remoteObj.getLoginMode();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return -1;
        }

        public String getLoginName()
        {
            return null;
        }

        /// <summary>
        /// Reference results use null as the failure value. null comes back after errorAction both
        /// for a missing remote object and for a failed call, so callers need a null check.
        /// </summary>
        public DSShared.com.lanmeno.dsclient.session.NetCtrl_SO getSO_NetCtrl()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getSO_NetCtrl) the remoteObj is null.");
                errorAction();
                return null;
            }
            try
            {
                return remoteObj.getSO_NetCtrl();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return null;
        }

        public DSShared.com.lanmeno.dsclient.session.OnlineAccountMC_SO getSO_OnlineAccountMC()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getSO_OnlineAccountMC) the remoteObj is null.");
                errorAction();
                return null;
            }
            try
            {
                return remoteObj.getSO_OnlineAccountMC();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return null;
        }

        /// <summary>
        /// The handling is the same as in getSO_NetCtrl: null after errorAction on a missing remote
        /// object or a thrown call.
        /// </summary>
        public String getUILanguage()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getUILanguage) the remoteObj is null.");
                errorAction();
                return null;
            }
            try
            {
                return remoteObj.getUILanguage();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return null;
        }

        public String getUseLicenseFilename()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (getUseLicenseFilename) the remoteObj is null.");
                errorAction();
                return null;
            }
            try
            {
                return remoteObj.getUseLicenseFilename();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
            return null;
        }

        /// <summary>
        /// Unlike the getters above, this method and killPolicyProcess neither log nor call
        /// errorAction when the remote object is null. Only an exception is logged, and -1 is
        /// returned either way, so the UI keeps running.
        /// </summary>
        public int hasPolicyProcessRunning()
        {
            if (remoteObj == null)
            {
                return -1;
            }
            try
            {
                return remoteObj.hasPolicyProcessRunning();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return -1;
        }

        /// <summary>
        /// false is returned alike for a null remote object, a thrown call and a remote false.
        /// </summary>
        public bool killPolicyProcess(int pid)
        {
            if (remoteObj == null)
            {
                return false;
            }
            try
            {
                return remoteObj.killPolicyProcess(pid);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return false;
        }

        public bool isAlive()
        {
            return false;
        }

        public bool isPolicyProcess(String processName)
        {
            return false;
        }

        /// <summary>
        /// On null or on exception this runs errorAction, as do setLoginMode, setSO_NetCtrl,
        /// setSO_OnlineAccountMC and setUILanguage below.
        /// </summary>
        public void setCallbackInterface(DSAgentCallbackInterface i)
        {

            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (setCallbackInterface) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.setCallbackInterface(i);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }

        }

        public void setLoginMode(int mode)
        {
            if (remoteObj == null)
            {
                // The requested mode goes into the log line, so the value that could not be sent
                // can be seen later.
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (setLoginMode) the remoteObj is null.(mode:" + mode + ")");
                errorAction();
                return;
            }
            try
            {
                remoteObj.setLoginMode(mode);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
        }

        public void setLoginName(String n)
        {
        }

        public void setSO_NetCtrl(DSShared.com.lanmeno.dsclient.session.NetCtrl_SO obj)
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (setSO_NetCtrl) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.setSO_NetCtrl(obj);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
        }

        public void setSO_OnlineAccountMC(DSShared.com.lanmeno.dsclient.session.OnlineAccountMC_SO obj)
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (setSO_OnlineAccountMC) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.setSO_OnlineAccountMC(obj);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
        }

        public void setUILanguage(String lang)
        {
            if (remoteObj == null)
            {
                // As in setLoginMode, the requested language is kept in the log line.
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (setUILanguage) the remoteObj is null.(lang:" + lang + ")");
                errorAction();
                return;
            }
            try
            {
                remoteObj.setUILanguage(lang);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                errorAction();
            }
        }
        public int stopDSAgent()
        {
            return 0;
        }

        /// <summary>
        /// A null remote object runs errorAction, but an exception from the remote call is only
        /// logged. isExpireFileID, ui_settingChange, ui_writeAvailableList and
        /// ui_triggerSyncLogToServer split failure the same way.
        /// </summary>
        public void trigger_RetryConnect()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (trigger_RetryConnect) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.trigger_RetryConnect();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// A thrown remote call is logged and yields false, the same value as a remote false.
        /// </summary>
        public bool isExpireFileID(String fileid)
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (isExpireFileID) the remoteObj is null.");
                errorAction();
                return false;
            }
            try
            {
                return remoteObj.isExpireFileID(fileid);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return false;
        }

        /// <summary>
        /// -1 comes back for a null remote object (after errorAction) or for a thrown call (logged
        /// only). Any other value is the remote result.
        /// </summary>
        public int ui_settingChange(int uiModeType)
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (ui_settingChange) the remoteObj is null.");
                errorAction();
                return -1;
            }
            try
            {
                return remoteObj.ui_settingChange(uiModeType);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return -1;
        }

        public void ui_writeAvailableList()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (ui_writeAvailableList) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.ui_writeAvailableList();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// This fails quietly: a null remote object gets no log and no errorAction, and an
        /// exception is only logged. queryVaultList, isVaultPath and handleDisableKey behave the
        /// same way.
        /// </summary>
        public void hideTaskbarMsg()
        {
            if (remoteObj == null)
            {
                return;
            }
            try
            {
                remoteObj.hideTaskbarMsg();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// On failure this returns null, not an empty list, so callers that iterate the result need
        /// a null check.
        /// </summary>
        public List<Vault> queryVaultList()
        {
            if (remoteObj == null)
            {
                return null;
            }
            try
            {
                return remoteObj.queryVaultList();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return null;
        }

        public bool isVaultPath(string path)
        {
            if (remoteObj == null)
            {
                return false;
            }
            try
            {
                return remoteObj.isVaultPath(path);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return false;
        }

        /// <summary>
        /// -1 is returned when the key code cannot be handed to the remote object, on null or on
        /// exception; otherwise the remote result passes through.
        /// </summary>
        public int handleDisableKey(int vkCode)
        {
            if (remoteObj == null)
            {
                return -1;
            }
            try
            {
                return remoteObj.handleDisableKey(vkCode);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return -1;
        }

        public void ui_triggerSyncLogToServer()
        {
            if (remoteObj == null)
            {
                Logger.getInstance().logMsg("[AgentInterfaceAdapter] (ui_triggerSyncLogToServer) the remoteObj is null.");
                errorAction();
                return;
            }
            try
            {
                remoteObj.ui_triggerSyncLogToServer();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public int ts_Protocol_Version()
        {
            return 1000;
        }

        public void ts_TroubleShootingConnect()
        {
        }

        public void ts_openConsole()
        {
        }

        public void ts_command(string cmd)
        {
        }

        public void ts_policy_dump_acl()
        {

        }

        public void ts_policy_dump_ext()
        {

        }

        public void ts_process_dump()
        {

        }

        public void ts_process_dump_active()
        {

        }

        public void ts_process_dump_watermark()
        {

        }

        public void ts_process_dump_enc()
        {

        }

        public void ts_process_dump_backup()
        {

        }

        public void ts_token_dump()
        {
        }

        public void ts_watermark_dump()
        {
        }

        public void ts_monitor_dump()
        {
        }

        public void ts_monitor_dump_state()
        {
        }

        public void ts_monitor_dump_queue()
        {
        }

        public void ts_log_dump()
        {
        }

        public void ts_log_dump_setting()
        {
        }

        public void ts_action_up_update()
        {
        }

        public void ts_action_log_sync()
        {
        }

        public void ts_action_background_plf()
        {
        }

        public void ts_action_background_expire()
        {
        }

        public DSAgentTSFlag ts_flag_get()
        {
            return null;
        }

        public void ts_flag_set(DSAgentTSFlag flags)
        {
        }

    }//end AgentInterfaceAdapter
}
