/*
 * Base controller for one client mode. It owns a set of helper controllers, a login state and
 * status fields, plus virtual hooks for each login, logout and setting-change step; most hooks are
 * empty or return 0 here so that subclasses supply the behaviour. The concrete code shows login
 * and agent-start errors as message boxes, finds and kills policy-protected processes through the
 * agent, imports an offline license file with a temp/backup file rotation, and runs a setting
 * change under a global lock as a Doing step followed by Success or Failed. It also fills InfoData
 * rows for the system-info view from tokens, roles, ACL flags, watermarks and app packs.
 */
using System;
using System.Collections.Generic;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib.util;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.policy.outmachine;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.watermark;
using DSUI.com.lanmeno.dsclient.ui.alert;
using DSUI.com.lanmeno.dsclient.ui.log;
using DSUI.com.lanmeno.dsclient.ui.mode.config;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSUI.com.lanmeno.dsclient.ui.filekeeper;

using System.IO;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.form;
using ConfigCtrl = DSUI.com.lanmeno.dsclient.ui.mode.config.ConfigCtrl;
using GUtilCtrl = DSShared.com.lanmeno.dsclient.util.GUtilCtrl;
using Global = DSShared.com.lanmeno.dsclient.util.Global;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Holds shared per-mode state and default behaviour. Callers use the virtual methods, so an
    /// override in a subclass changes the whole flow (for example, doAutoLoginProcess ends up in
    /// the overridden doLoginProcess).
    /// </summary>
    public class ModeCtrl
    {
        //---------------------------------------------
        // public
        //---------------------------------------------
        public UIMode uiMode = null;
        /// <summary>
        /// These controllers start as null and the constructor replaces each with a new instance,
        /// so they are non-null after construction unless a caller or subclass reassigns these
        /// public fields.
        /// </summary>
        public ConfigCtrl configCtrl = null;
        public LogMgr logMgr = null;
        public AgentCallbackCtrl agentCallbackCtrl = null;
        public FilterCtrl filterCtrl = null;
        public DecryptCtrl decryptCtrl = null;
        public EncryptCtrl encryptCtrl = null;
        public AuthorizeCtrl authorizeCtrl = null;
        public ReviewCtrl reviewCtrl = null;
        public VaultCtrl vaultCtrl = null;
        public AlertMgr alertMgr = null;

        /// <summary>
        /// The two values loginState takes: setLoginSuccessUI sets Login, and setLoginCancelUI and
        /// setLogoutSuccessUI set Logout.
        /// </summary>
        public const int LoginState_Logout = 0;
        public const int LoginState_Login = 1;
        /// <summary>
        /// The base class returns placeholder text here and -1 from isJobNotifyIcon; concrete modes
        /// are expected to override these getters.
        /// </summary>
        public virtual string getModelLabel() { return "Base Model";  }
        public virtual string getLoginName() { return "Base name"; }
        public virtual string getNotifyIconName() { return "InitIcon"; }
        public virtual int isJobNotifyIcon() { return -1; }
        /// <summary>
        /// A new controller starts logged out until setLoginSuccessUI runs.
        /// </summary>
        public int loginState = LoginState_Logout;
        /// <summary>
        /// importOfflineLicenseFile sets these from the chosen file's start and end times before
        /// its expiry check, so they keep the last file's range even when that import is rejected
        /// or cancelled.
        /// </summary>
        public DateTime esDateTime;
        public DateTime eeDateTime;
        /// <summary>
        /// settingChange overwrites this with success, retry or failure text after each run; until
        /// then it keeps its initial text.
        /// </summary>
        public string settingChangeInfo = "尚未更新過";
        /// <summary>
        /// Set when the object is constructed, then reset inside the lock at the start of each
        /// settingChange call, so it records when the last change began rather than when it
        /// finished.
        /// </summary>
        public DateTime settingChangeTime = DateTime.Now;
        public 	ModeCtrl()
            : base()
        {
            configCtrl = new ConfigCtrl();
            logMgr = new LogMgr();
            // UIMode comes from its static factory, not from a constructor, so the concrete UI
            // mode is chosen there.
            uiMode = UIMode.factoryUIMode();
            agentCallbackCtrl = new AgentCallbackCtrl();
            filterCtrl = new FilterCtrl();
            decryptCtrl = new DecryptCtrl();
            encryptCtrl = new EncryptCtrl();
            authorizeCtrl = new AuthorizeCtrl();
            reviewCtrl = new ReviewCtrl();
            vaultCtrl = new VaultCtrl();
            alertMgr = new AlertMgr();
        }

        //=================================================================

        // Mode Initial UI
        public virtual void initModeUI()
        {
        }

        // setLoginProcessUI
        public virtual void setLoginProcessUI()
        {
        }

        // setLoginSuccessUI
        public virtual void setLoginSuccessUI()
        {
            // Overrides that call base keep loginState in step with the UI; an override that skips
            // base leaves the state at Logout.
            DSDebug.getInstance().logDebug("ModeCtrl.setLoginSuccessUI", "setLoginSuccessUI()");
            loginState = LoginState_Login;
        }
        // setLoginCancelUI
        public virtual void setLoginCancelUI()
        {
            // Cancelling a login returns the state to Logout without touching the UI.
            loginState = LoginState_Logout;
        }

        // setWorkingUI
        public virtual void setWorkingUI()
        {
        }

        // setWorkedUI
        public virtual void setWorkedUI()
        {
        }

        // setLogoutProcessUI
        public virtual void setLogoutProcessUI()
        {
        }


        // setLogoutSuccessUI
        public virtual void setLogoutSuccessUI()
        {
            // The state is reset before the UI is reinitialised, so code run by initUI already
            // sees the Logout state; a balloon tip from resources then reports the logout.
            loginState = LoginState_Logout;
            GUICtrl.getInstance().initUI();
            GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg1"));
        }

        // syncServerSettingAfterLogin
        public virtual void syncServerSettingAfterLogin() 
        {
        }
        // doLogin
        public virtual int doLoginProcess()
        {
            // The base login does nothing and reports 0; the real login comes from an override.
            return 0;
        }

        // initAutoLoginProcess
        public virtual int initAutoLoginProcess()
        {
            return 0;
        }

        // doAutoLoginProcess
        public virtual int doAutoLoginProcess()
        {
            // Auto-login reuses the normal login through virtual dispatch, so a mode that only
            // overrides doLoginProcess also gets auto-login.
            return doLoginProcess();
        }

        /// <summary>
        /// Pushes data from the UI to the agent: it registers agentCallbackCtrl for callbacks, then
        /// sends the current default UI language.
        /// </summary>
        public virtual void loginSuccess_InitAgentInfo()
        {
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setCallbackInterface(agentCallbackCtrl);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setUILanguage(UISettingCtrl.getInstance().default_language);
        }
       
        /// <summary>
        /// Works in the opposite direction from loginSuccess_InitAgentInfo: after registering the
        /// callback, it takes the UI language from the agent and overwrites the local
        /// default_language.
        /// </summary>
        public virtual void loginSuccess_GetInfoInAgent()
        {
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().setCallbackInterface(agentCallbackCtrl);
            UISettingCtrl.getInstance().default_language = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getUILanguage();
            // An agent that returns null or an empty string would leave no language, so "zh-TW" is
            // used as the fallback.
            if (UISettingCtrl.getInstance().default_language == null || UISettingCtrl.getInstance().default_language.Length == 0)
            {
                UISettingCtrl.getInstance().default_language = "zh-TW";
            }
        }

        public virtual int initLoginInfo()
        {
            return 0;
        }


        public virtual int loginSuccess()
        {
            return 0;
        }

        /// <summary>
        /// Maps a login result code to a message box and always returns 0, whatever the code. The
        /// literal codes are listed out of numeric order (100 and 5 come before 200 and 4). C#
        /// rejects duplicate case labels, so the RetValue constants used here have values different
        /// from 1–6, 100, 200 and 1001.
        /// </summary>
        public virtual int loginError(int loginRet)
        {
            switch (loginRet)
            {
                case 1:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg1"));
                    break;
                case 2:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg2"));
                    break;
                case 3:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg3"));
                    break;
                case 100:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg5"));
                    break;
                case 5:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg8"));
                    break;
                case 200:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg6"));
                    break;
                case 4:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg7"));
                    break;
                case 6:
                    // Code 6 has its own detailed message, built from the agent's recorded exit
                    // code.
                    loginError_StartDSAgent_Failed();
                    break;
                case (int)RetValue.LOGIN_OUT_OF_LICENSE:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg9"));
                    break;
                case (int)RetValue.LOGIN_OUT_OF_WORK:
                    {
                        // The resource text is a format string that takes the product name in both
                        // of its placeholders.
                        String msg = String.Format(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg11"), GUICtrl.getInstance().getProductName(), GUICtrl.getInstance().getProductName());
                        GUICtrl.getInstance().showSystemMsgBox(msg);
                        // Environment.Exit ends the whole process once the message box closes, so
                        // the break below is never reached in this case and the caller never gets
                        // the return value.
                        Environment.Exit(0);
                    }                
                    break;
                case (int)RetValue.LOGIN_USE_OFFLINE_FILE:
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg10"));
                    break;
                case 1001:
                    // This message is a fixed string in the code, not a resource lookup, so it is
                    // not localised.
                    GUICtrl.getInstance().showSystemMsgBox("系統執行到尚未實作的功能, 所以無法登入伺服器.");
                    break;
                default:
                    // Any unlisted code is formatted into the generic Msg4 text, so the user sees
                    // the raw number.
                    GUICtrl.getInstance().showSystemMsgBox(String.Format(GUICtrl.getInstance().getResString("ErrorMsg_ModeCtrl_Msg4"), loginRet));
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Builds one message from a base resource text plus a line chosen by DSAgent_Exit_Code,
        /// which is read from a static field, not passed in. The caller needs to have stored the
        /// agent's exit code there before this runs.
        /// </summary>
        public void loginError_StartDSAgent_Failed()
        {
            int exitcode = DSShared.com.lanmeno.dsclient.property.UISettingCtrl.DSAgent_Exit_Code;
            String info = GUICtrl.getInstance().getResString("ErrorMsg_StartDSAgent_Fail_Msg1");
            switch (exitcode)
            {
                // Unexpected errors and out-of-work exits share the same detail line.
                case (int)RetValue.DSAGENT_UNEXPECTED_ERROR:
                case (int)RetValue.DSAGENT_OUT_OF_WORK:
                    info += "\n(DSAgent 發生非預期錯誤, 詳細問題己記錄至 DS.log)";
                    break;
                case (int)RetValue.DSAGENT_ERROR_ARGUMENT:
                    info += "\n(啟動 DSAgent 時的參數錯誤, 無法啟動 DSAgent)";
                    break;
                case (int)RetValue.DSAGENT_OUT_OVER_ONE_PROGREM:
                    info += "\n(己經有 DSAgent 行程存在, 無法另外再啟動一個 DSAgent)";
                    break;
                case (int)RetValue.DSAGENT_OUT_START_ONE_PROGREM:
                    info += "\n(DSAgent 啟動 DS x86 / x64 失敗)";
                    break;
                case (int)RetValue.DSAGENT_SESSION_EXPIRE:
                    info += "\n(己經超過 DSAgent Auto Exit Time, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_OUT_UNTRUST_DATETIME:
                    info += "\n(DSAgent 判斷該電腦己處於非法時間, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_POLICY_OFFLINE_EXPIRE:
                    info += "\n(己超過離線可用時間, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_DSKERNEL_OFFLINE_EXPIRE:
                    info += "\n(己超過斷線可用時間, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_FILECMD_PROCESS_ERROR:
                    info += "\n(處理 FileCmd 時, 發生錯誤, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_RUN_START_IPC_FAILED:
                    info += "\n(DSAgent 啟動 IPC Channel 失敗, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_RUN_TCP_IPC_FAILED:
                    info += "\n(DSAgent 啟動 TCP Channel 失敗, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_GOT_FINISH_NOTIFY:
                    info += "\n(DSAgent 收到結束通知, 已經正常結束)";
                    break;
                case (int)RetValue.DSAGENT_RUN_START_TCP_FAILED:
                    info += "\n(DSAgent 啟動 TCP Listener 失敗, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_SLOGIN_SERVER_FAIL:
                    info += "\n(從 DLP 取得 SessionData 失敗, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_SRSYNC_POLICY_FAIL:
                    info += "\n(從 DLP 取得 Policy 失敗, DSAgent 已自動結束)";
                    break;
                case (int)RetValue.DSAGENT_DRIVER_STATE_NOT_LOAD:
                    info += "\n(DSVault kernel not alive)";
                    break;
                case (int)RetValue.DSAGENT_CANNOT_START_VM:
                    info += "\n(DSAgent can not start in the VMWare / VPC / XEN / HyperV)";
                    break;
                default:
                    // Unlike every other branch, the default adds the numeric code in parentheses
                    // with no leading newline, so it sits on the same line as the base text.
                    info +=  "(" + exitcode + ")";
                    break;
            }
            GUICtrl.getInstance().showSystemMsgBox(info);
        }

        // doLogout
        public virtual int doLogoutProcess(bool isEnforcement)
        {
            return 0;
        }

        public virtual int doLogoutProcess(bool isEnforcement, String msgTitle, String msgCode, String errorCode)
        {
            return 0;
        }

        /// <summary>
        /// Returns true only when a protected process is still running and the user chose to keep
        /// it. It returns false when the agent is missing or unreachable, when no protected process
        /// remains, or when an outer exception ends the scan. errorCode is a resource key for the
        /// prompt text, not a message.
        /// </summary>
        public bool checkHasProtectAppRunning(String errorCode, bool isEnforceKillProcess)
        {
            // Without a live agent nothing can be queried, so the method reports that nothing is
            // running.
            if (GUICtrl.getInstance().agentBroker.checkDSAgent() == false)
            {
                return false;
            }
            try
            {
                DSAgentInterface dsAgent = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter();
                if (dsAgent == null)
                {
                    return false;
                }

                // The agent returns -1 when no policy process is running; any other value is a
                // process ID to handle.
                int pid = dsAgent.hasPolicyProcessRunning();
                // The loop re-queries after every kill or error and stops only on -1 or when the
                // user keeps a process. Each pass can therefore sleep and prompt again for the
                // next process ID.
                while (pid != -1)
                {
                    try
                    {
                        System.Diagnostics.Process p = null;
                        try
                        {
                            // GetProcessById throws when no process with that ID exists locally;
                            // the exception is logged and p stays null.
                            p = System.Diagnostics.Process.GetProcessById(pid);
                        }
                        catch (Exception ex)
                        {
                            Logger.getInstance().logException(ex);
                        }
                        // The agent still reports a process ID that this side cannot open, so the
                        // agent is asked to kill it, and the short sleep gives that time to take
                        // effect before the next query.
                        if (p == null)
                        {
                            Logger.getInstance().logMsg("[ModeCtrl.checkHasProtectAppRunning] 強制清掉受保護行程(" + pid + ").");
                            dsAgent.killPolicyProcess(pid);
                            System.Threading.Thread.Sleep(500);
                        }
                        else
                        {
                            String processName = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
                            String msg = string.Format(GUICtrl.getInstance().getResString(errorCode), processName);
                            // The OR short-circuits: the confirmation box appears only when
                            // killing is not enforced and the process is not on the windowless
                            // list. Processes on that list are killed without asking.
                            if (isEnforceKillProcess || ProcessListCtrl.getInstance().isWindowLessList(processName) || GUICtrl.getInstance().showSystemCheckMsgBox(msg))
                            {
                                Logger.getInstance().logMsg("[ModeCtrl.checkHasProtectAppRunning] 強制砍掉受保護行程(" + processName + ").");
                                dsAgent.killPolicyProcess(pid);
                                System.Threading.Thread.Sleep(500);
                            }
                            else
                            {
                                // Declining the prompt ends the scan at once and leaves the
                                // process running; later process IDs are not checked.
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().logException(ex);
                        // An error while handling one process ID is logged, and the loop waits a
                        // second before asking the agent again instead of giving up.
                        System.Threading.Thread.Sleep(1000);
                    }
                    pid = dsAgent.hasPolicyProcessRunning();
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-process block, such as in the re-query, ends the scan
                // and falls through to false.
                Logger.getInstance().logException(ex);
            }
            return false;
        }

        /// <summary>
        /// Installs importFile as the policy license in three steps: copy it to P.tmp, move any
        /// existing P to P.bak, then rename P.tmp to P. Here P is the policy file path in the user
        /// settings folder. It returns 0 on success, or -1 after logging any I/O exception.
        /// </summary>
        public virtual int backupCopyOfflineLicenseFile(String importFile)
        {
            try
            {
                String securityPolicyFile = GUtilCtrl.getInstance().getUserSettingPath(Global.BelroVioPolicyFile);
                // File.Copy without overwrite throws if the target exists, so any leftover .tmp
                // from an earlier run is deleted first; File.Delete does not throw for a missing
                // file.
                File.Delete(securityPolicyFile + ".tmp");
                File.Copy(importFile, securityPolicyFile + ".tmp");

                if (File.Exists(securityPolicyFile))
                {
                    // File.Move throws when the destination exists, so the old backup is removed
                    // before the current file becomes the new backup; only one backup generation
                    // is kept.
                    File.Delete(securityPolicyFile + ".bak");
                    File.Move(securityPolicyFile, securityPolicyFile + ".bak");
                }
                // The new file only takes the live name after the full copy has succeeded.
                File.Move(securityPolicyFile + ".tmp", securityPolicyFile);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        /// <summary>
        /// Lets the user pick an offline license file, validates it, asks for confirmation and
        /// installs it. It returns 0 only when backupCopyOfflineLicenseFile succeeds; an invalid
        /// file, a cancelled dialog or a failed copy gives 1. isShowImportOKMsg only controls the
        /// final success box.
        /// </summary>
        public virtual int importOfflineLicenseFile(bool isShowImportOKMsg)
        {
            if (GUICtrl.getInstance().mainForm.openPLFDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String fileName = GUICtrl.getInstance().mainForm.openPLFDialog.FileName;
                PolicyLicenseFile licencePLF = new PolicyLicenseFile(fileName);
                // The file is read against this session's host ID and Windows host name; any
                // nonzero result is treated as an unreadable file.
                int retCode = licencePLF.readFromFile(NetCtrl.getInstance().sessionData.hostID,NetCtrl.getInstance().sessionData.winHostName);
                if (retCode != 0)
                {
                    String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg2"), fileName);
                    GUICtrl.getInstance().showSystemMsgBox(msg);
                    return 1;
                }
                // A license that isOfflineAgentCtrl reports as returned cannot be imported again.
                if (OfflineAgentCtrl.isReturnLicense(licencePLF) == true)
                {
                    String msg = String.Format("所選的檔案({0})為已被歸還的離線授權檔，無法匯入。", fileName);
                    GUICtrl.getInstance().showSystemMsgBox(msg);
                    return 1;
                }

                long esCard = licencePLF.startTime;
                long eeCard = licencePLF.endTime;
                // Zero or negative start or end times count as an invalid file, with the same
                // message used for read errors.
                if (esCard <= 0 || eeCard <= 0)
                {
                    String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg2"), fileName);
                    GUICtrl.getInstance().showSystemMsgBox(msg);
                    return 1;
                }

                DateTime nowDateTime = DateTime.Now;
                
                esDateTime = GUtilCtrl.getInstance().convertCToDateTime(esCard);
                eeDateTime = GUtilCtrl.getInstance().convertCToDateTime(eeCard);
                // Expiry is checked against the local clock; for example, an end time earlier than
                // the current time by even one tick is rejected.
                if (eeDateTime.Ticks < nowDateTime.Ticks)
                {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg3"));
                    return 1;
                }

                // isOldError ends up true exactly when oldPLF.readFromFile() returns 0, that is,
                // when the installed license reads without error.
                bool isOldError = false;
                PolicyLicenseFile oldPLF = new PolicyLicenseFile();
                if (oldPLF.readFromFile() != 0)
                {
                    isOldError = false;
                }
                else
                {
                    isOldError = true;
                }
                {
                    DateTime oesDateTime = DateTime.Now;
                    DateTime oeeDateTime = DateTime.Now;
                    // isImportExpired starts equal to isOldError and is only set to true inside
                    // the isOldError branch, so it ends equal to isOldError. The date check only
                    // decides whether oesDateTime and oeeDateTime hold the old file's dates or
                    // stay at the current time.
                    bool isImportExpired = isOldError;
                    if (isOldError == true)
                    {
                        long osCard = oldPLF.startTime;
                        long oeCard = oldPLF.endTime;
                        if (osCard > 0 && oeCard > 0)
                        {
                            oesDateTime = GUtilCtrl.getInstance().convertCToDateTime(osCard);
                            oeeDateTime = GUtilCtrl.getInstance().convertCToDateTime(oeCard);
                            if (nowDateTime.Ticks < oeeDateTime.Ticks)
                            {
                                isImportExpired = true;
                            }
                        }
                    }
                    if (isImportExpired == true)
                    {
                        // The comparison dialog shows the installed range next to the new one; if
                        // the old times were not positive, both old dates show the current time.
                        ConformImportOfflineAgentFile frm = new ConformImportOfflineAgentFile();
                        frm.setInfo(oesDateTime, oeeDateTime, esDateTime, eeDateTime);
                        frm.ShowDialog();
                        // If the user declines here, execution leaves both blocks and reaches the
                        // final return 1.
                        if (frm.isOK)
                        {
                            if (backupCopyOfflineLicenseFile(fileName) == 0)
                            {
                                if (isShowImportOKMsg)
                                {
                                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg4"));
                                }
                                return 0;
                            }
                            GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg5"));
                            return 1;
                        }
                    }
                    else
                    {
                        // With no readable installed license, the dialog shows only the new file's
                        // range.
                        ConformImportOfflineAgentFile2 frm = new ConformImportOfflineAgentFile2();
                        frm.setInfo(esDateTime, eeDateTime);
                        frm.ShowDialog();
                        if (frm.isOK)
                        {
                            if (backupCopyOfflineLicenseFile(fileName) == 0)
                            {
                                if (isShowImportOKMsg)
                                {
                                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg4"));
                                }
                                return 0;
                            }
                            GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ModeCtrl_Msg5"));
                            return 1;
                        }
                    }
                }
            }
            // Reached when the file dialog is cancelled or when either confirmation dialog is
            // declined.
            return 1;
        }

        #region "Setting Change Process"
        //========================================================
        // Setting Change Process
        //========================================================
        public void settingChange()
        {
            // Logged before taking the lock, so a gap before the next log line shows time spent
            // waiting for another setting change.
            Logger.getInstance().logMsg("[ModeCtrl] - wait(Global_Lock_SettingChange) - SettingChange()");
            // The static lock object makes setting changes run one at a time across every caller
            // that uses it.
            lock (GUICtrl.Global_Lock_SettingChange)
            {
                settingChangeTime = DateTime.Now;
                Logger.getInstance().logMsg("[ModeCtrl] - SettingChange()");
                int retCode = 0;
                try
                {
                    // An exception from the Doing step is treated like a failure code (-1), so the
                    // Failed hook still runs.
                    retCode = settingChange_Doing();
                }
                catch (Exception ex)
                {
                    retCode = -1;
                    Logger.getInstance().logException(ex);
                }

                try
                {
                    // setting Change => Success
                    if (retCode == 0)
                    {
                        // The Success hook can still fail; a nonzero result only changes the log
                        // and status text, and this method does not retry anything itself.
                        retCode = settingChagne_Success();
                        if (retCode == 0)
                        {
                            Logger.getInstance().logMsg("[ModeCtrl] - SettingChange_Success() : retCode(" + retCode + "). 更新成功.");
                            settingChangeInfo = "更新成功";
							// The UI sync time stamp is updated to match the server's only on full
							// success, so after a failure the two stay different.
							GUICtrl.getInstance().uiSettingCtrl.UI_Sync_Time_Stamp = GUICtrl.getInstance().uiSettingCtrl.Server_Sync_Time_Stamp;
							GUICtrl.getInstance().agent_Debug("[ModeCtrl] - SettingChange_Success() : retCode(" + retCode + "). 更新成功.");
                        }
                        else
                        {
                            Logger.getInstance().logMsg("[ModeCtrl] - SettingChange_Success() : retCode(" + retCode + "). 更新失敗, 將再重試.");
                            settingChangeInfo = "更新失敗, 將再重試";
                            GUICtrl.getInstance().agent_Debug("[ModeCtrl] - SettingChange_Success() : retCode(" + retCode + "). 更新失敗, 將再重試.");
                        }
                    }
                    else
                    {
                        // The Failed hook's return value is only logged; settingChangeInfo becomes
                        // the failure text in every case.
                        retCode = settingChagne_Failed();
                        GUICtrl.getInstance().agent_Debug("[ModeCtrl] - SettingChange_Failed() : retCode(" + retCode + "), 更新失敗.");
                        Logger.getInstance().logMsg("[ModeCtrl] - SettingChange_Failed() : retCode(" + retCode + "), 更新失敗.");
                        settingChangeInfo = "更新失敗";
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }
            }
        }

        /// <summary>
        /// With these base hooks all returning 0, the base class always takes the success path in
        /// settingChange.
        /// </summary>
        public virtual int settingChange_Doing()
        {
            return 0;
        }

        public virtual int settingChagne_Success()
        {
            return 0;
        }

        /// <summary>
        /// settingChange does not call this hook; it runs only if a subclass or caller calls it.
        /// </summary>
        public virtual void settingChange_SuccessUI()
        {
        }

        public virtual int settingChagne_Failed()
        {
            return 0;
        }
        #endregion "Setting Change Process"

        #region "Load System Info"
        #region virtual "Load System Info"
        /// <summary>
        /// The base mode adds no rows; modes override this to append their own InfoData.
        /// </summary>
        public virtual void loadModeInfo(List<InfoData> infoList)
        {
            return;
        }

        #endregion "virtual Load System Info"

        #region "Base Load System Info"
        /// <summary>
        /// Adds write and read token rows under the session-data label, loading the token name XML
        /// on each call. A token with a known name is shown as name and (token - 1024), for example
        /// 1030 becomes "Name(6)"; a null userTokens gives two rows with the placeholder text.
        /// </summary>
        public void loadUserTokenInfo(List<InfoData> infoList, UserTokens userTokens)
        {
            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.SessionData, GUICtrl.getInstance().getResString("SysInfo_Msg18"));
            TokenXML tokenXML = new TokenXML(GUICtrl.getInstance().dsFormLib);
            tokenXML.loadXML();
            if (userTokens == null)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_WRITE, GUICtrl.getInstance().getResString("SysInfo_Msg19")), GUICtrl.getInstance().getResString("SysInfo_Msg21")));
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_READ, GUICtrl.getInstance().getResString("SysInfo_Msg20")), GUICtrl.getInstance().getResString("SysInfo_Msg21")));
                return;
            }

            int token = TokenInfoUtil.getInstance().getWriteToken(userTokens.WriteToken);
            String tokenName = tokenXML.getTokenName(token);
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_WRITE, GUICtrl.getInstance().getResString("SysInfo_Msg19")), (tokenName == null) ? GUICtrl.getInstance().getResString("SysInfo_Msg21") : tokenName + "(" + (token - 1024) + ")"));
            // A ReadTokens array with one element or fewer counts as empty, so a single read token
            // is shown as the placeholder, not by name.
            if (userTokens.ReadTokens == null || userTokens.ReadTokens.Length <= 1)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_READ, GUICtrl.getInstance().getResString("SysInfo_Msg20")), GUICtrl.getInstance().getResString("SysInfo_Msg21")));
            }
            else
            {
                for (int i = 0; i < userTokens.ReadTokens.Length; i++)
                {
                    token = userTokens.ReadTokens[i];
                    // Zero entries are skipped, and a token with no known name is shown as its raw
                    // number without the 1024 offset.
                    if (token == 0) continue;
                    tokenName = tokenXML.getTokenName(token);
                    infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_READ, GUICtrl.getInstance().getResString("SysInfo_Msg20")), (tokenName == null) ? ("" + token) : tokenName + "(" + (token - 1024) + ")"));
                }
            }
        }

        /// <summary>
        /// Adds one secure-level row taken from the write token. Nothing is added when userTokens
        /// is null, the write token is 0, or the derived level is 0.
        /// </summary>
        public void loadUserSecureLevelInfo(List<InfoData> infoList, UserTokens userTokens)
        {
            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;
            if (userTokens == null || userTokens.WriteToken == 0)
            {
                return;
            }
            int sl = TokenInfoUtil.getInstance().getSecureLevel(userTokens.WriteToken);
            if (sl != 0)
            {
                SecureLevelXML secureLevelXML = new SecureLevelXML(GUICtrl.getInstance().dsFormLib);
                secureLevelXML.loadXML();
                String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.SessionData, GUICtrl.getInstance().getResString("SysInfo_Msg43"));
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKEN_SECURE_LEVEL, GUICtrl.getInstance().getResString("SysInfo_Msg43")), secureLevelXML.getSecureLevelName(sl) + "(" + sl + ")"));
            }
        }

        /// <summary>
        /// Adds one row per role token, skipping token 1. It tries a user role name first, then a
        /// group's full name, and otherwise shows the raw token as unknown. Each name string starts
        /// with the matching ORG_TREE_SN number and a dot.
        /// </summary>
        public void loadRoleTokenInfo(List<InfoData> infoList, int[] roleTokenList)
        {
            if (roleTokenList == null || roleTokenList.Length == 0) return;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.OrgTree, GUICtrl.getInstance().getResString("SysInfo_Msg22"));
            OrgTreeXML orgTreeXML = new OrgTreeXML(GUICtrl.getInstance().dsFormLib);
            orgTreeXML.loadXML();
            for (int i = 0; i < roleTokenList.Length; i++)
            {
                int roleToken = roleTokenList[i];
                if (roleToken == 1)
                {
                    continue;
                }
                String roleName = orgTreeXML.getUserRoleName(roleToken);
                if (roleName != null && roleName.Length != 0)
                {
                    infoList.Add(new InfoData(label, ((int)SystemInfoCtrl.ORG_TREE_SN.USER) + ".UserList \\ " + roleName, GUICtrl.getInstance().getResString("SysInfo_Msg23")));
                }
                else
                {
                    roleName = orgTreeXML.getGroupRoleFullName(roleToken);
                    if (roleName != null && roleName.Length != 0)
                    {
                        infoList.Add(new InfoData(label, ((int)SystemInfoCtrl.ORG_TREE_SN.GROUP) + "." + roleName, GUICtrl.getInstance().getResString("SysInfo_Msg24")));
                    }
                    else
                    {
                        infoList.Add(new InfoData(label, ((int)SystemInfoCtrl.ORG_TREE_SN.UNKNOW) + "." + roleToken, GUICtrl.getInstance().getResString("SysInfo_Msg25")));
                    }
                }
            }
        }

        /// <summary>
        /// Always adds four ACL rows numbered 1 to 4 by sn. Each row shows one resource value when
        /// its flag is set and another when it is not; the last two rows use their own yes/no
        /// pairs. sessionData and its userSetting must be non-null, or a NullReferenceException is
        /// thrown.
        /// </summary>
        public void loadUserACL(List<InfoData> infoList, SessionData sessionData)
        {
            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.ACL, GUICtrl.getInstance().getResString("SysInfo_Msg53"));

            int sn = 1;
            if (sessionData.userSetting.CanFreeViewer)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg54")),GUICtrl.getInstance().getResString("SysInfo_Msg58")));
            }
            else
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg54")), GUICtrl.getInstance().getResString("SysInfo_Msg59")));
            }

            if (sessionData.userSetting.CanDecryptFiles)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg55")), GUICtrl.getInstance().getResString("SysInfo_Msg58")));
            }
            else
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg55")), GUICtrl.getInstance().getResString("SysInfo_Msg59")));
            }

            if (sessionData.enableAuthorizeFile)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg56")), GUICtrl.getInstance().getResString("SysInfo_Msg58")));
            }
            else
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg56")), GUICtrl.getInstance().getResString("SysInfo_Msg60")));
            }

            if (sessionData.isDCCMember)
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg57")), GUICtrl.getInstance().getResString("SysInfo_Msg61")));
            }
            else
            {
                infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr(sn++, GUICtrl.getInstance().getResString("SysInfo_Msg57")), GUICtrl.getInstance().getResString("SysInfo_Msg62")));
            }

        }

        /// <summary>
        /// WMInfoUtil maps the alignment to a resource key, which is then resolved to localised
        /// text.
        /// </summary>
        public String getAlignStrH(int alignH)
        {
            return GUICtrl.getInstance().getResString(WMInfoUtil.getInstance().getAlignStrH(alignH));
            
        }

        public String getAlignStrV(int alignV)
        {
            return GUICtrl.getInstance().getResString(WMInfoUtil.getInstance().getAlignStrV(alignV));
        }

        /// <summary>
        /// Only flag 1 selects Msg46; 0 and any other value both give Msg45.
        /// </summary>
        public String getRepaintFlag(int alignH, int alignV)
        {
            uint flag = WMInfoUtil.getInstance().getRepaintFlag(alignH, alignV);
            if (flag == 0)
            {
                return GUICtrl.getInstance().getResString("SysInfo_Msg45");
            }
            if (flag == 1)
            {
                return GUICtrl.getInstance().getResString("SysInfo_Msg46");
            }
            return GUICtrl.getInstance().getResString("SysInfo_Msg45");
        }

        /// <summary>
        /// Same mapping as getRepaintFlag, except that flag 1 gives the screen-watermark text
        /// Msg48.
        /// </summary>
        public String getRepaintFlag_ScreenWM(int alignH, int alignV)
        {
            uint flag = WMInfoUtil.getInstance().getRepaintFlag(alignH, alignV);
            if (flag == 0)
            {
                return GUICtrl.getInstance().getResString("SysInfo_Msg45");
            }
            if (flag == 1)
            {
                return GUICtrl.getInstance().getResString("SysInfo_Msg48");
            }
            return GUICtrl.getInstance().getResString("SysInfo_Msg45");
        }

        /// <summary>
        /// A grid count of 0 is shown as 1; for example, counts (0, 3) give "( 1, 3 )".
        /// </summary>
        public String getGridStr(int alignH, int alignV)
        {
            int gridX = WMInfoUtil.getInstance().getGridX(alignH);
            int gridY = WMInfoUtil.getInstance().getGridY(alignV);
            if (gridX == 0) gridX = 1;
            if (gridY == 0) gridY = 1;
            return "( " + gridX + ", " + gridY + " )";
        }

        /// <summary>
        /// Adds the print watermark's colour, angle, alignment, repaint, opacity, font and text
        /// rows; a null wInfo adds nothing.
        /// </summary>
        public void loadWatermarkInfo(List<InfoData> infoList, WatermarkInfo wInfo)
        {
            if (wInfo == null)
            {
                return;
            }

            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.Watermark, GUICtrl.getInstance().getResString("SysInfo_Msg30"));

            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.COLOR, GUICtrl.getInstance().getResString("SysInfo_Msg31")), "(" + wInfo.ColorR + "," + wInfo.ColorG + "," + wInfo.ColorB + ")"));
            int angle = 0;
            // The stored angle is shown mirrored: 0 and 360 stay as they are, and any other value
            // becomes 360 minus it, for example 90 becomes 270.
            if (wInfo.Angle != 0)
            {
                if (wInfo.Angle == 360)
                {
                    angle = 360;
                }
                else
                {
                    angle = 360 - wInfo.Angle;
                }
            }
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.ANGLE, GUICtrl.getInstance().getResString("SysInfo_Msg32")), "" + angle));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.HALIGN, GUICtrl.getInstance().getResString("SysInfo_Msg33")), getAlignStrH(wInfo.HAlign)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.VALIGN, GUICtrl.getInstance().getResString("SysInfo_Msg34")), getAlignStrV(wInfo.VAlign)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.REPAINT, GUICtrl.getInstance().getResString("SysInfo_Msg44")), getRepaintFlag(wInfo.HAlign, wInfo.VAlign)));
            // Opacity is stored on a 0–255 scale and shown as a percent rounded to the nearest 10.
            // For example, 200 gives 78.4, truncated to 78, and (78 + 5) / 10 * 10 = 80; 255 gives
            // 100.
            int opacity = ((int)(wInfo.Opacity * 100d / 255d));
            opacity = ((opacity + 5) / 10 * 10);
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.OPACITY, GUICtrl.getInstance().getResString("SysInfo_Msg35")), "" + (opacity)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.FONT_SIZE, GUICtrl.getInstance().getResString("SysInfo_Msg36")), "" + wInfo.FontSize));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.FONT_NAME, GUICtrl.getInstance().getResString("SysInfo_Msg37")), WMInfoUtil.getInstance().getFontName(wInfo.FontName)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.WATERMARK_SN.TEXT, GUICtrl.getInstance().getResString("SysInfo_Msg38")), wInfo.Text));
        }

        /// <summary>
        /// Adds screen watermark rows in the same way as loadWatermarkInfo, but without the
        /// alignment rows, and with repaint text from getRepaintFlag_ScreenWM.
        /// </summary>
        public void loadScreenWMInfo(List<InfoData> infoList, WatermarkInfo wInfo)
        {
            if (wInfo == null)
            {
                return;
            }

            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.ScreenWatermark, GUICtrl.getInstance().getResString("SysInfo_Msg47"));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.COLOR, GUICtrl.getInstance().getResString("SysInfo_Msg31")), "(" + wInfo.ColorR + "," + wInfo.ColorG + "," + wInfo.ColorB + ")"));
            int angle = 0;
            if (wInfo.Angle != 0)
            {
                if (wInfo.Angle == 360)
                {
                    angle = 360;
                }
                else
                {
                    angle = 360 - wInfo.Angle;
                }
            }
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.ANGLE, GUICtrl.getInstance().getResString("SysInfo_Msg32")), "" + angle));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.REPAINT, GUICtrl.getInstance().getResString("SysInfo_Msg44")), getRepaintFlag_ScreenWM(wInfo.HAlign, wInfo.VAlign)));
            // Uses the same 0–255 to rounded-percent conversion as the print watermark; for
            // example, 128 becomes 50.
            int opacity = ((int)(wInfo.Opacity * 100d / 255d));
            opacity = ((opacity + 5) / 10 * 10);
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.OPACITY, GUICtrl.getInstance().getResString("SysInfo_Msg35")), "" + (opacity)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.FONT_SIZE, GUICtrl.getInstance().getResString("SysInfo_Msg36")), "" + wInfo.FontSize));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.FONT_NAME, GUICtrl.getInstance().getResString("SysInfo_Msg37")), WMInfoUtil.getInstance().getFontName(wInfo.FontName)));
            infoList.Add(new InfoData(label, sysInfoCtrl.getNameStr((int)SystemInfoCtrl.SCREEN_WATERMARK_SN.TEXT, GUICtrl.getInstance().getResString("SysInfo_Msg38")), wInfo.Text));           
        }

        /// <summary>
        /// Adds one row per app pack entry, numbered with the APP_PACK_INFO_SN ID prefix and an
        /// empty value; a null or empty array adds nothing.
        /// </summary>
        public void loadAppPackInfo(List<InfoData> infoList, String[] appPackInfo)
        {
            if (appPackInfo == null || appPackInfo.Length == 0) return;
            String label = GUICtrl.getInstance().sysInfoCtrl.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.AppPackIDInfo, GUICtrl.getInstance().getResString("SysInfo_Msg39"));
            for (int i = 0; i < appPackInfo.Length; i++)
            {
                infoList.Add(new InfoData(label, ((int)SystemInfoCtrl.APP_PACK_INFO_SN.ID) + "." + appPackInfo[i], ""));
            }
        }
        #endregion "Base Load System Info"
        #endregion "Load System Info"

        /// <summary>
        /// Each capability check denies by default; a mode must override it to allow decrypting,
        /// requesting decryption, encrypting or authorizing files.
        /// </summary>
        public virtual bool canDecryptFile()
        {
            return false;
        }

        public virtual bool canRequestDecryptFile()
        {
            return false;
        }

        public virtual bool canEncryptFile()
        {
            return false;
        }

        public virtual bool canAuthorizeFile()
        {
            return false;
        }
    }
}
