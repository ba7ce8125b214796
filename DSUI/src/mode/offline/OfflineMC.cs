/*
 * Implements the offline working mode. Static selectors decide from a policy license file whether
 * offline or session-license mode may start, and the instance then drives login, UI state, setting
 * changes and logout. Login reads the license file bound to this host, picks the UI mode from it
 * and starts the agent. Only when all of that succeeds is the file copied into plFile and NetCtrl,
 * and initLoginInfo then derives the session times and controller state from plFile. Logout stops
 * the agent, log sync and alert monitor before the UI is reset, and the capability checks report
 * which file operations offline mode allows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.sysinfo;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSShared.com.lanmeno.dsclient.@base;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.controls;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.property.config;
using DSUI.com.lanmeno.dsclient.ui.agent;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.net.data;
using DSUI.com.lanmeno.dsclient.ui.report;
using DSShared.com.lanmeno.dsclient.policy;

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    public class OfflineMC : ModeCtrl
    {
        /// <summary>
        /// initLoginInfo always sets this to true. It decides whether the logout and exit menu
        /// items are enabled.
        /// </summary>
        public bool canLogout = true;
        /// <summary>
        /// Path of the policy license file that offlineLogin and settingChange_Doing read again.
        /// </summary>
        public string plf_filename;

        public IncludeListCtrl includeListCtrl;
        public ExchangeCtrl exchangeCtrl;

        /// <summary>
        /// License in effect for the session. It is replaced from offlineLoginPLF only after a
        /// successful login or setting change, and initLoginInfo reads it.
        /// </summary>
        public PolicyLicenseFile plFile;
        /// <summary>
        /// Copied with endTime from plFile in initLoginInfo, and turned into DateTime with
        /// convertCToDateTime for display.
        /// </summary>
        public long startTime;
        public long endTime;
        /// <summary>
        /// Time kept through regCtrl, raised to the current clock whenever it lags behind it.
        /// </summary>
        public long regeditCurrentTime;
        public string hostName;
        public string macAddress;
        /// <summary>
        /// License freshly read during login or a setting change, held here before it is promoted
        /// to plFile.
        /// </summary>
        protected PolicyLicenseFile offlineLoginPLF;

        public  static void gui_initUI()
        {
        }   

        public OfflineMC(string filename)
        {
            includeListCtrl = new IncludeListCtrl();
            exchangeCtrl = new ExchangeCtrl();
            plf_filename = filename;
        }
        
        /// <summary>
        /// Chooses offline mode from the license file the running agent reports. Returns null when
        /// the agent gives no file name, when the file fails to read for this host ID and Windows
        /// host name, when the offline period does not cover now, or when the clock is judged
        /// illegal. Otherwise the file already read becomes plFile of the new instance.
        /// </summary>
        public static  ModeCtrl selectModeByAgent()
        {
            string useLicenseFilename = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getUseLicenseFilename();

            if (useLicenseFilename == null || useLicenseFilename.Length == 0)
            {
                return null;
            }

            DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile plFile = new PolicyLicenseFile(useLicenseFilename);
            if (plFile.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName) != 0)
            {
                return null;
            }

            if (OfflineAgentCtrl.isInOfflineTime(plFile) == false)
            {
                return null;
            }

            if (OfflineAgentCtrl.isIllegalTime())
            {
                return null;
            }

            return new OfflineMC(useLicenseFilename){plFile = plFile}; 
        }
        

        /// <summary>
        /// Chooses offline mode from the user's policy file. It returns null both when offline time
        /// does not apply and when the user declines, so callers read isUserCancel to tell the two
        /// apart. isConfrom false skips the confirmation box and accepts directly.
        /// </summary>
        public static ModeCtrl selectMode(bool isConfrom,ref bool isUserCancel)
        {
            isUserCancel = false;

            String useLicenseFileName = GUtilCtrl.getInstance().getUserSettingPath(Global.BelroVioPolicyFile);

            if (OfflineAgentCtrl.isInOfflineTime(useLicenseFileName))
            {
                if (OfflineAgentCtrl.isIllegalTime())
                {
                    // An illegal clock stops offline mode with a message and leaves isUserCancel
                    // false.
                    GUICtrl.getInstance().showSystemMsgBox("判斷目前電腦處於非法時間, 無法使用離線作業, 請連線修正電腦時間後, 才能使用離線作業.");
                    return null;
                }
                if (isConfrom == false || GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_GUICtrl_Msg1")))
                {
                    return new OfflineMC(useLicenseFileName);
                }
                else
                {
                    //本來應該執行上線  , 本次 SystemCheckMsgBox , User 按取消 ....
                    isUserCancel = true;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same offline-time and clock checks to the session policy file, but the
        /// result type depends on configuration. It returns OnlineMC_License when online session
        /// licensing is enabled, otherwise OfflineSessionMC, which adds the background server
        /// check.
        /// </summary>
        public static ModeCtrl selectMode_SessionLicense()
        {
            String useLicenseFileName = GUtilCtrl.getInstance().getUserSettingPath(Global.SessionPolicyFile);

            if (OfflineAgentCtrl.isInOfflineTime(useLicenseFileName))
            {
                if (OfflineAgentCtrl.isIllegalTime())
                {
                    GUICtrl.getInstance().showSystemMsgBox("判斷目前電腦處於非法時間, 無法使用離線作業, 請連線修正電腦時間後, 才能使用離線作業.");
                    return null;
                }

                if (ConfigListCtrl.getInstance().enableOnlineSessionLicense())
                {
                    return new DSUI.com.lanmeno.dsclient.ui.mode.online.OnlineMC_License(useLicenseFileName);
                }
                else
                {
                    return new OfflineSessionMC(useLicenseFileName);
                }
            }

            return null;
        }

        //---------------------------------------------------

        public override String getModelLabel()
        {
            return GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg1");
        }

        public override String getLoginName()
        {
            return "Offline name";
        }

        public override String getNotifyIconName()
        {
            // loginState 1 selects the offline icon; every other state gets the initial icon.
            if (loginState == 1)
            {
                return "OfflineIcon";
            }
            else
            {
                return "InitIcon";
            }
        }

        public override void loadModeInfo(List<InfoData> infoList)
        {
            // Base rows come first, then mode, start, end and remaining time; uiMode adds its own
            // rows last.
            base.loadModeInfo(infoList);

            SystemInfoCtrl sicl = GUICtrl.getInstance().sysInfoCtrl;
            String type1 = GUICtrl.getInstance().sysInfoCtrl.getTypeStr(SystemInfoCtrl.TYPE_ID_1, GUICtrl.getInstance().getResString("SysInfo_Msg13"));
            infoList.Add(new InfoData(type1, sicl.getNameStr(1, GUICtrl.getInstance().getResString("SysInfo_Msg14")), getModelLabel()));            //模式

            GUtilCtrl guc = GUtilCtrl.getInstance();
            DateTime ftStartTime = guc.convertCToDateTime(startTime);
            DateTime ftEndTime = guc.convertCToDateTime(endTime);
            infoList.Add(new InfoData(type1, sicl.getNameStr(2, GUICtrl.getInstance().getResString("SysInfo_Msg15")), ftStartTime.ToString()));                         //開始時間
            infoList.Add(new InfoData(type1, sicl.getNameStr(3, GUICtrl.getInstance().getResString("SysInfo_Msg16")), ftEndTime.ToString()));                         //結束時間


            DateTime now = System.DateTime.Now;
            TimeSpan dd = ftEndTime - now;
            string showMsg = "";
            // Remaining time is rounded up to the next whole unit: 30 hours gives (int)1.25 + 1 =
            // 2 days, 90 minutes gives (int)1.5 + 1 = 2 hours, and 10.5 minutes gives 11 minutes.
            if (dd.TotalHours > 24)
            {
                showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg7"), (int)dd.TotalDays + 1);
            }
            else if (dd.TotalMinutes > 60)
            {
                showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg8"), (int)dd.TotalHours + 1);
            }
            else if (dd.TotalMinutes > 2)
            {
                showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg9"), (int)dd.TotalMinutes + 1);
            }
            else
            {
                // Below 2 minutes the seconds are truncated with no +1. Once endTime has passed
                // the span is negative, so this branch is used too and shows a negative count.
                showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg10"), (int)dd.TotalSeconds);
            }
            infoList.Add(new InfoData(type1, sicl.getNameStr(4, GUICtrl.getInstance().getResString("SysInfo_Msg17")), showMsg));                         //過期時間
            uiMode.loadModeInfo(this, infoList);
        }

        /// <summary>
        /// Needs plFile set, which offlineLogin or settingChange_Doing does first. Session data is
        /// initialized from plFile, then the times, host identity and protocol string are taken,
        /// and the controllers are initialized last. It returns 0 in every case.
        /// </summary>
        public override int initLoginInfo()
        {
            //--------------------------
            //init common  ...
            NetCtrl.getInstance().sessionData.initFromLoginSuccess_Offline(plFile);
            startTime = plFile.startTime;
            endTime = plFile.endTime;

            regeditCurrentTime = GUICtrl.getInstance().regCtrl.queryCurrentTime();
            long curTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
            // Keeps regeditCurrentTime from being earlier than the local clock; a stored value one
            // hour behind now is replaced by now.
            if (regeditCurrentTime < curTime) regeditCurrentTime = curTime;
            hostName = NetCtrl.getInstance().sessionData.winHostName;
            macAddress = NetCtrl.getInstance().sessionData.clientMAC;
            // HttpProtocolStr is a static member, so the license's protocol setting applies
            // process-wide to ClientStub.
            ClientStub.HttpProtocolStr = plFile.dlpProtocol;

            //永遠允許
            canLogout = true;
            
            encryptCtrl.online_initLoginInfo();
            decryptCtrl.offline_initLoginInfo();
            exchangeCtrl.offline_initLoginInfo();
            authorizeCtrl.online_initLoginInfo();
            return 0;
        }

        public override void initModeUI()
        {
            // Hides and disables the email offline request item in this mode.
            uiMode.initModeUI();

            Form1 main = GUICtrl.getInstance().mainForm;
            main.emailOfflineMI.Visible = false;
            main.emailOfflineMI.Enabled = false;
        }

        public override void setLoginProcessUI()
        {
            Form1 main = GUICtrl.getInstance().mainForm;
            // Prevents starting another login while this one runs.
            main.loginMI.Enabled = false;
        }

        /// <summary>
        /// Sets the offline menu layout. Switching to online is offered, the offline request, fetch
        /// and return items are hidden, and logout and exit follow canLogout. Both login success
        /// and setting-change success use it, and it ends with uiMode's own adjustments.
        /// </summary>
        protected void loginSuccessUI()
        {
            Form1 main = GUICtrl.getInstance().mainForm;
            main.aboutMI.Enabled = true;                    //永遠允許開啟
            main.settingMI.Enabled = true;                  //永遠允許...
            main.systemConfigMI.Enabled = true;
            main.importOfflineMI.Enabled = true;

            main.emailOfflineMI.Enabled = false;
            main.offlineWorkMI.Visible = true;
            main.offlineInfoMI.Visible = false;
            main.offlineInfoMI.Enabled = false;
            main.offlineRequestMI.Visible = false;
            main.offlineGetMI.Visible = false;
            main.offlineReturnMI.Visible = false;

            main.changeToOnlineMI.Visible = true;
            main.changeToOnlineMI.Enabled = true;
            main.changeToOfflineMI.Visible = false;
            main.toolStripSeparator3.Visible = false;
            main.offlineOtherMI.Visible = false;
            main.offlineDownloadMI.Visible = false;
            main.toolStripSeparator2.Visible = true;

            //-------
            main.loginMI.Visible = false;
            main.logoutMI.Visible = true;
            main.logoutMI.Enabled = canLogout;
            main.exitMI.Enabled = canLogout;
            uiMode.setLoginSuccessUI(this);
        }

        public override void setLoginSuccessUI()
        {
            // Base UI first, then the menus, then the tray icon, tooltip text and balloon tip for
            // offline mode.
            base.setLoginSuccessUI();
            loginSuccessUI();

            GUICtrl.getInstance().setNotifyIconIcon();
            string displayText = GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg1");
            GUICtrl.getInstance().setNotifyIconMsg( displayText );
            displayText = GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg2");
            GUICtrl.getInstance().setNotifyIconBalloonTip(displayText);
        }

        public override void setLoginCancelUI()
        {
            // Used when offline login fails, to bring the UI and tray icon back to the
            // not-logged-in state.
            base.setLoginCancelUI();

            //從 離線選成失敗時 , 回復到未登入狀態 , 要做的事 ...
            GUICtrl.getInstance().initUI();
            GUICtrl.getInstance().setNotifyIconIcon("InitIcon");
        }

        public override void loginSuccess_InitAgentInfo()
        {
            base.loginSuccess_InitAgentInfo();
        }

        /// <summary>
        /// doLoginProcess calls this only after initLoginInfo. It starts log syncing to the server
        /// and alert monitoring, which doLogoutProcess stops again.
        /// </summary>
        public override int loginSuccess()
        {
            //enter to login success UI
            GUICtrl.getInstance().eventCtrl.ui_loginSuccess();
            setLoginSuccessUI();
            logMgr.startSyncLogToServer();
            alertMgr.initAlertMgr();
            alertMgr.startAlertMonitor();

            return 0;
        }

        /// <summary>
        /// Picks uiMode from offlineLoginPLF. A stored value other than -1 goes to the factory as
        /// is, and -1 uses the parameterless factory. A null factory result keeps the current
        /// uiMode, and nothing changes when offlineLoginPLF is null.
        /// </summary>
        public override void syncServerSettingAfterLogin()
        {
            if (offlineLoginPLF != null)
            {
                if (offlineLoginPLF.uiMode != -1)
                {
                    UIMode useMode = UIMode.factoryUIMode(offlineLoginPLF.uiMode);
                    if (useMode != null)
                    {
                        uiMode = useMode;
                        DSDebug.getInstance().logDebug("OfflineMC.syncServerSettingAfterLogin", "change UIMode to (" + uiMode.getUIMode() + ")");
                    }
                }
                else
                {
                    UIMode useMode = UIMode.factoryUIMode();
                    if (useMode != null)
                    {
                        uiMode = useMode;
                        DSDebug.getInstance().logDebug("OfflineMC.syncServerSettingAfterLogin", "change UIMode to (" + uiMode.getUIMode() + ")");
                    }
                }
            }
        }

        /// <summary>
        /// Returns 200 when the license fails to read, FAIL_ERROR_CREATE_OPER_6 when the agent does
        /// not start, FAIL_ERROR_CREATE_OBJ_1000 when agent info setup throws, and 1024 on full
        /// success. plFile and NetCtrl are updated only on 1024.
        /// </summary>
        protected int offlineLogin()
        {
            offlineLoginPLF = new PolicyLicenseFile(plf_filename);
            if (offlineLoginPLF.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName) != 0)
            {
                return 200;
            }

            // Must run before startAgent_OfflineMode, which receives uiMode.getUIMode() taken from
            // the license just read.
            syncServerSettingAfterLogin();

            int result = GUICtrl.getInstance().agentBroker.startAgent_OfflineMode(offlineLoginPLF.licenseFilename, uiMode.getUIMode());
            if (result != Global.SUCCESS_0)
            {
                result = Global.FAIL_ERROR_CREATE_OPER_6;
            }

            if (result == Global.SUCCESS_0)
            {
                // From here 1024 marks success; doLoginProcess compares against it rather than
                // Global.SUCCESS_0.
                result = 1024;

                try
                {
                    loginSuccess_InitAgentInfo();
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);

                    //startAgent was successfull ... and loginSuccess_InitAgentInfo going wrong ...
                    GUICtrl.getInstance().agentBroker.killAgent();
                    result = Global.FAIL_ERROR_CREATE_OBJ_1000;
                }
            }

            if (result == 1024)
            {
                plFile = offlineLoginPLF;
                NetCtrl.getInstance().initByPolicyLicenseFile(plFile);
            }

            return result;
        }

        /// <summary>
        /// Closes the waiting form on every path before reporting. On failure loginError gets the
        /// specific code while the method returns FAIL_GENERAL_1. On success initLoginInfo runs
        /// while the waiting form is still up, then loginSuccess runs.
        /// </summary>
        public override int doLoginProcess()
        {
            setLoginProcessUI();
            WaitingForm wfm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg3"));

            // Missing configuration aborts before any license is read or agent started.
            if (configCtrl.checkAllConfigExist() == false)
            {
                GUICtrl.getInstance().closeWaitingForm(wfm);
                loginError(DSShared.com.lanmeno.dsclient.message.Message.NO_CONFIG_FILE_4);
                setLoginCancelUI();
                return DSShared.com.lanmeno.dsclient.message.Message.NO_CONFIG_FILE_4;
            }

            int result = offlineLogin();
            if (result == 1024)
            {
                initLoginInfo();
                GUICtrl.getInstance().closeWaitingForm(wfm);
                loginSuccess();
                return 0;
            }
            else
            {
                GUICtrl.getInstance().closeWaitingForm(wfm);
                loginError(result);
                setLoginCancelUI();
                return DSShared.com.lanmeno.dsclient.message.Message.FAIL_GENERAL_1;
            }
        }

        public override int doLogoutProcess( bool isEnforcement )
        {
            return doLogoutProcess(isEnforcement,"Title_WaitingForm_Msg2", "InfoMsg_OfflineMC_Msg6", "InfoMsg_OfflineMC_Msg5" );
        }

        public override void setLogoutSuccessUI()
        {
            base.setLogoutSuccessUI();
            uiMode.setLogoutSuccessUI(this);
            encryptCtrl.online_setLogoutSuccessUI();
            authorizeCtrl.online_setLogoutSuccessUI();
            decryptCtrl.setLogoutSuccessUI();
            exchangeCtrl.online_setLogoutSuccessUI();
        }

        /// <summary>
        /// A normal logout is refused with FAIL_GENERAL_1 while a protected application runs. An
        /// enforced logout still calls the check, passing true, but continues. Shutdown goes agent,
        /// log sync, alert monitor, then the logout event and the UI reset.
        /// </summary>
        public override int doLogoutProcess( bool isEnforcement , String msgTitle , String msgCode , String errorCode )
        {
            if (isEnforcement == false)
            {
                if (checkHasProtectAppRunning(errorCode,false))
                {
                    return DSShared.com.lanmeno.dsclient.message.Message.FAIL_GENERAL_1;
                }

            }
            else
            {
                checkHasProtectAppRunning(errorCode,true);
            }

            setLogoutProcessUI();
            WaitingForm wfm = GUICtrl.getInstance().showWaitingForm(msgTitle, GUICtrl.getInstance().getResString(msgCode));

            GUICtrl.getInstance().agentBroker.stopAgent();
            logMgr.stopSyncLogToServer();
            alertMgr.stopAlertMonitor();

            GUICtrl.getInstance().eventCtrl.ui_Logout_atWorkingDialog();

            GUICtrl.getInstance().closeWaitingForm(wfm);
            setLogoutSuccessUI();

            return 0;
        }

        /// <summary>
        /// First half of a setting change. It reads the license file again, using readFromFile
        /// without the host arguments that offlineLogin passes. It then selects uiMode again and
        /// replaces plFile, which settingChagne_Success reads through initLoginInfo.
        /// </summary>
        public override int settingChange_Doing()
        {
            offlineLoginPLF = new PolicyLicenseFile(plf_filename);
            offlineLoginPLF.readFromFile();

            syncServerSettingAfterLogin();

            plFile = offlineLoginPLF;
            return 0;
        }

        /// <summary>
        /// Must follow settingChange_Doing so that initLoginInfo sees the new plFile. Agent info is
        /// refreshed first, then login data, then menus and alerts.
        /// </summary>
        public override int settingChagne_Success()
        {
            loginSuccess_InitAgentInfo();
            initLoginInfo();

            settingChange_SuccessUI();

            return 0;
        }

        public override void settingChange_SuccessUI()
        {
            loginSuccessUI();
            alertMgr.init_SettingChange();
        }

        public override int settingChagne_Failed()
        {
            // Only logs; the plFile that settingChange_Doing already replaced stays in place.
            Logger.getInstance().logMsg("[OfflineMC] [錯誤] SettingChange 失敗.");
            return 0;
        }

        //----------------------------------
        public void showOfflineInfoForm()
        {
            // GUICtrl.offlineInfoForm is the single-instance guard: while it is set, calls return
            // without opening another form.
            if (GUICtrl.getInstance().offlineInfoForm != null)
            {
                return;
            }

            GUICtrl.getInstance().offlineInfoForm = new OfflineInfoForm();
            OfflineInfoForm offlineForm = GUICtrl.getInstance().offlineInfoForm;
            
            GUtilCtrl guc = GUtilCtrl.getInstance();
            DateTime ftStartTime = guc.convertCToDateTime(startTime);
            DateTime ftEndTime = guc.convertCToDateTime(endTime);            
            offlineForm.setstartTimeLabel(ftStartTime.ToString());
            offlineForm.setendTimeLabel( ftEndTime.ToString());


            DateTime now = System.DateTime.Now;
            TimeSpan dd = ftEndTime - now;
            // Same rounding as loadModeInfo. The colour is blue above 24 hours, green above 60
            // minutes, and red below that.
            if (dd.TotalHours > 24)
            {
                string showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg7"), (int)dd.TotalDays + 1);
                offlineForm.setexpireTimeLabel(showMsg, System.Drawing.Color.Blue );
            }
            else if (dd.TotalMinutes > 60)
            {
                string showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg8"), (int)dd.TotalHours + 1);
                offlineForm.setexpireTimeLabel(showMsg, System.Drawing.Color.Green );
            }
            else if (dd.TotalMinutes > 2)
            {
                string showMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg9"), (int)dd.TotalMinutes + 1);
                offlineForm.setexpireTimeLabel(showMsg, System.Drawing.Color.Red );
            }
            else
            {
                string showMsg = string.Format( GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg10"), (int)dd.TotalSeconds);
                offlineForm.setexpireTimeLabel(showMsg, System.Drawing.Color.Red );
            }

            offlineForm.Show();
        }

        public void includeList_Do()
        {
            includeListCtrl.online_Do();
        }


        public override bool canDecryptFile()
        {
            // Both the decrypt controller's flag and the configuration must allow decryption;
            // either one alone blocks it.
            if (decryptCtrl.canDecryptFiles == false)
            {
                return false;
            }

            if (ConfigListCtrl.getInstance().disableOfflineDecrypt())
            {
                return false;
            }

            return true;
        }

        public override bool canRequestDecryptFile()
        {
            // Offline mode offers no decrypt requests, while encryption is always allowed.
            return false;
        }

        public override bool canEncryptFile()
        {
            return true;
        }

        public override bool canAuthorizeFile()
        {
            // Follows the session data flag set at login.
            if (NetCtrl.getInstance().sessionData.enableAuthorizeFile)
            {
                return true;
            }
            return false;
        }

    }
}
