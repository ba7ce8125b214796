/*
 * Runs the online, server-connected client mode. The static methods check the network, the
 * server's protocol version and its login method, then pick an account, NT-domain or host mode
 * controller, or an offline fallback based on the session licence file. The instance methods run
 * the login, setting-change and logout sequences in a fixed order: initLoginInfo copies the user
 * settings from the session data and initializes each sub-controller, and loginSuccess starts log
 * sync, the server event thread and the alert monitor. doLogoutProcess stops those again before
 * calling the server logout. Main-form menu items are shown and enabled per phase, and offline,
 * exchange and include-list requests are forwarded to their controllers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ClientStub_CSharp;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.action;
using DSLib.com.lanmeno.dslib.form.interfac;
using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form.retry.data;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSShared.com.lanmeno.dsclient.control;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.online.client;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.net.data;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSUI.com.lanmeno.dsclient.ui.session;
using DSUI.com.lanmeno.dsclient.ui.property.firewall;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online
{
    /// <summary>
    /// Passes itself as the owner of the enforced relogin and logout controllers built in the
    /// constructor, and receives network break and reconnection calls through the virtual network_
    /// methods.
    /// </summary>
    public class OnlineMC : ModeCtrl, IEnforceReloginFormOwner, IEnforceLogoutFormOwner, IDSEventReceiver
    {
        // Login results of the online modes: the RESULT_* codes of a login step (the config
        // check's and the server login's success is 1024, the failures are the codes that
        // loginError explains) and what doLoginProcess returns.
        public const int RESULT_LOGIN_OK = Global.LOGIN_OK;
        /// <summary>
        /// Has the same value as RESULT_LOGIN_OK, so a found config file and a successful login
        /// cannot be told apart by code.
        /// </summary>
        public const int RESULT_CONFIG_FILE_EXIST = Global.LOGIN_OK;
        public const int RESULT_CONFIG_FILE_NOT_EXIST = Global.LOGIN_ConfigNotExist;
        public const int RESULT_AGENT_ERROR = Global.LOGIN_StartDSAgent_Failed;
        public const int RESULT_NTDOMAIN_LOGIN_ERROR = Global.LOGIN_Exception;
        public const int RESULT_UNEXPECTED_ERROR = Global.LOGIN_InitAgentInfo_Error;
        public const int RESULT_OFFLINE_LIC_VERIFY_ERROR = Global.LOGIN_BelroVio_OfflineMC_OfflinePolicyFileCantRead;
        public const int RESULT_OFFLINE = Global.LOGIN_ImplementError;
        /// <summary>
        /// A plain 0/1 pair, separate from the Global-based codes above.
        /// </summary>
        public const int LOGIN_SUCCESS = 0;
        public const int LOGIN_FAILURE = 1;
        /// <summary>The UI mode of a licence file that leaves the mode to the local settings.</summary>
        public const int UIMode_Windows = Global.UIMode_DontCare;

        /// <summary>
        /// Built in the constructor with the GUI form library and this instance; setLogoutSuccessUI
        /// cancels all three so that no pending enforcement fires after a logout.
        /// </summary>
        public EnforceReloginCtrl enforceReloginCtrl;
        public EnforceLogoutCtrl enforceLogoutCtrl;
        public EnforceLogoutCtrl_LicenseOverflow enforceLogoutCtrl_LicenseOverflow;
        
        /// <summary>
        /// Created first in the constructor because updateClientCtrl is produced from it.
        /// </summary>
        public SessionCtrl sessionCtrl;
        /// <summary>
        /// Either the old-mode or the current implementation, chosen in the constructor; isOldMode
        /// also decides whether the system event menu item appears after login.
        /// </summary>
        public ServerEventCtrl serverEventCtrl;
        public UpdateClientCtrl updateClientCtrl;
        public IncludeListCtrl includeListCtrl;        
        public ExchangeCtrl exchangeCtrl;
        public OfflineAgentCtrl offlineAgentCtrl;

        /// <summary>
        /// Defaults that apply only until initLoginInfo overwrites them from the session's user
        /// setting.
        /// </summary>
        public bool autoUpdate = false;
  
        /// <summary>
        /// Gates both the logout and the exit menu items after login, so a false value leaves the
        /// user no menu way out of the session.
        /// </summary>
        public bool canLogout = true;
        /// <summary>
        /// Passed unchanged to NetCtrl.loginSuccess during loginSuccess.
        /// </summary>
        public int disconnectionDuration = 30;
        public bool canModifyPassword = true;      

        /// <summary>
        /// Filled by initLoginInfo; the x64 URL is given the same value as the plain one.
        /// </summary>
        public string downloadViewerUrl = "";
        public string downloadViewerUrlX64 = "";

        public override int isJobNotifyIcon()
        {
            // Delegates to the review controller, so the icon's job notification follows the count
            // it reports.
            return reviewCtrl.online_hasJobCount();
        }


        public void userRelogin()
        {
            // Both relogin entry points call menuRelogin and differ only in the two flags, which
            // are swapped between them.
            GUICtrl.getInstance().menuRelogin(true, false);
        }

        public void enforceRelogin()
        {
            GUICtrl.getInstance().menuRelogin(false, true);
        }

        public void userLogout()
        {
            // Logs the notice before exiting, so the log records why the session ended.
            Logger.getInstance().logMsg("[注意] DS-Client 收到強制登出事件, User 立刻執行強制登出.");
            GUICtrl.getInstance().menuExit(true);
        }

        public void enforceLogout(String reason)
        {
            // Launches the message program with the reason as one quoted argument. A null reason
            // becomes empty, and inner double quotes are backslash-escaped so that the text stays
            // a single argument: the reason say "hi" becomes "say \"hi\"". The exit then runs
            // without waiting on that program.
            Process.Start(new ProcessStartInfo(Global.DSMessageExe) { WorkingDirectory = Global.CurrentDirectory,
            Arguments="\""+(reason ?? "").Replace("\"", "\\\"")+"\""});
                    
            Logger.getInstance().logMsg("[注意] DS-Client 收到強制登出事件, 於時間到時, 被 DS-Client 強制登出.(" + reason + ")");
            GUICtrl.getInstance().menuExit(false, true);
        }

        public OnlineMC()
        {
            sessionCtrl = SessionCtrl.createSessionCtrlByDSSetting();

            try
            {
                // Any exception while reading the notify-mode setting falls back to the old-mode
                // event controller, so serverEventCtrl is never left null.
                if (ConfigListCtrl.getInstance().isOldSystemEventNotifyMode())
                {
                    serverEventCtrl = new ServerEventCtrl_OldMode();
                }
                else
                {
                    serverEventCtrl = new ServerEventCtrl();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                serverEventCtrl = new ServerEventCtrl_OldMode();
            }

            updateClientCtrl = sessionCtrl.factoryUpdateClientCtrl();
            includeListCtrl = new IncludeListCtrl();
            exchangeCtrl = new ExchangeCtrl();
            offlineAgentCtrl = new OfflineAgentCtrl();

            // Requires GUICtrl's dsFormLib to exist already, so GUICtrl must be set up before any
            // online mode is constructed.
            enforceReloginCtrl = new EnforceReloginCtrl(GUICtrl.getInstance().dsFormLib, this);
            enforceLogoutCtrl = new EnforceLogoutCtrl(GUICtrl.getInstance().dsFormLib, this);
            enforceLogoutCtrl_LicenseOverflow = new EnforceLogoutCtrl_LicenseOverflow(GUICtrl.getInstance().dsFormLib, this);
        }

        /// <summary>
        /// Virtual hook whose return value becomes initLoginInfo's result; subclasses can change
        /// how session data is taken from the login reply.
        /// </summary>
        protected virtual int initLoginInfo_SessionData()
        {
            return NetCtrl.getInstance().sessionData.initFromLoginSuccess();
        }

        public override int initLoginInfo()
        {
            try
            {
                // The session data is initialized first because every following read goes through
                // sessionData.userSetting. A non-zero ret is still returned only at the end, after
                // all sub-controllers were initialized. Any exception skips the remaining steps
                // and yields -1.
                int ret = initLoginInfo_SessionData();
                autoUpdate = NetCtrl.getInstance().sessionData.userSetting.AutoUpdate;
                canLogout = NetCtrl.getInstance().sessionData.userSetting.CanLogout;

                downloadViewerUrl = NetCtrl.getInstance().getDownloadViewer5Url();
                downloadViewerUrlX64 = downloadViewerUrl;

                // Publishes the URL into the UI settings so other parts of the UI read the same
                // value.
                GUICtrl.getInstance().uiSettingCtrl.sc_DownloadViewerUrl = downloadViewerUrl;

                includeListCtrl.online_initLoginInfo();

                authorizeCtrl.online_initLoginInfo();

                exchangeCtrl.online_initLoginInfo();

                decryptCtrl.online_initLoginInfo();

                encryptCtrl.online_initLoginInfo();

                offlineAgentCtrl.online_initLoginInfo();

                reviewCtrl.online_initLoginInfo();

                // The base initialization runs last, after every sub-controller has its login
                // info.
                base.initLoginInfo();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }


        /// <summary>
        /// Maps the agent's login mode to a controller: 1 is account, 2 is host, 3 is NT domain,
        /// and any other value yields null. These numbers differ from the server login method used
        /// in selectMode.
        /// </summary>
        public static ModeCtrl selectModeByAgent()
        {
            int mode = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getLoginMode();

            switch (mode)
            {
                case 1:
                    return new OnlineAccountMC();
                case 3:
                    return new OnlineNtDomainMC();
                case 2:
                    return new OnlineHostMC();
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when the system configuration is usable. It returns -1 when a cloud ID is set
        /// and the probe service cannot be reached, or when the UI setting check is non-zero; only
        /// the second case shows a message here.
        /// </summary>
        public static int selectMode_checkSystemConfig()
        {
            if (GUICtrl.getInstance().dsSettingCtrl.init_DSCloudID != null
                 && GUICtrl.getInstance().dsSettingCtrl.init_DSCloudID.Length > 0)
            {
                DSDebug.getInstance().logDebug("OnlineMC.selectMode_checkSystemConfig", "Connect to Probe Service ...");
                if (!GUICtrl.getInstance().netCtrl.checkProbeService(true))
                {
                    return -1;
                }
            }

            DSDebug.getInstance().logDebug("OnlineMC.selectMode_checkSystemConfig", "check BelroVio UI Setting...");
            if (GUICtrl.getInstance().checkBelroVioUISetting() != 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg1"));
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 only when the server cannot be reached and checkSessionLicenseFile grants
        /// offline use; a reachable server or no usable licence gives 0.
        /// </summary>
        public static int selectMode_checkSessionLicense(bool isConfirm)
        {
            DSDebug.getInstance().logDebug("OnlineMC.selectMode_checkSessionLicense", "check Session License...");
            NetCtrl nc = NetCtrl.getInstance() ;
            nc.initNet();

            if ( ! nc.checkConnectDS( DSSettingCtrl.getInstance().isCheckSystemConfigInLoginProcess() ) )
            {                
                if (checkSessionLicenseFile(isConfirm) == 1)
                {
                    return 1 ;
                }
            }

            return 0 ;
        }

        /// <summary>
        /// Decides the login mode after the server is reached. The out flag isLoginOK is set only
        /// when an automatic NT-domain login already succeeded. A null return means the caller must
        /// not continue, and a message has already been shown.
        /// </summary>
        public static ModeCtrl selectMode(ref bool isLoginOK)
        {
            DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "check Network...");
            NetCtrl nc = NetCtrl.getInstance();
            nc.initNet() ;

            // Loops until the server answers. With config checking on, the user may edit the
            // config and the check runs again; a failed edit ends with null. With it off, a
            // balloon tip is shown and selection stops at once.
            while ( ! nc.checkConnectDS( DSSettingCtrl.getInstance().isCheckSystemConfigInLoginProcess() ) )            
            {
                if (DSSettingCtrl.getInstance().isCheckSystemConfigInLoginProcess())
                {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg2"));
                    if (GUICtrl.getInstance().menuModifySystemConfig() != 0)
                    {
                        GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg1"));
                        return null;
                    }
                }
                else
                {
                    GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg2"));
                    return null;
                }
            }

            DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "connect to server(" + nc.serverIP + ":" + nc.serverPort + ")(isSlave:" + nc.isSlaveServer + ")");

            try
            {
                nc.server_ClientStubProtocolVer = ClientStub.GetClientStubProtocolVersion(nc.serverIP, nc.serverPort, nc.webPath);
                GUICtrl.getInstance().uiSettingCtrl.sc_ClientStubProtocolVer = nc.server_ClientStubProtocolVer;

                // 1018 is the client's protocol version as written into the logs; a server at or
                // above it passes. A server reporting 1017 is only logged as too old, and login
                // continues. A failed version query is also only logged.
                if( 1018 <= nc.server_ClientStubProtocolVer ) {
                  Logger.getInstance().logMsg("[OnlineMC] ClientStub Protocol 驗証成功.(ClientVer:"+ 1018 
                      +", ServerVer:" + nc.server_ClientStubProtocolVer + ") (ClientOwnerNeedVer:" + ClientStub.useClientStubProtocolVer() +")" );
                }
                else {
                  Logger.getInstance().logMsg("[OnlineMC] ClientStub Protocol 驗証失敗, ClientVer 不該大於 ServerVer, Server 版本過低, 可能會有少 Protocol api.(ClientVer:" + 1018
                    + ", ServerVer:" + nc.server_ClientStubProtocolVer + ") (ClientOwnerNeedVer:" + ClientStub.useClientStubProtocolVer() +")");
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("[OnlineMC] 透過 ClientStub.GetClientStubProtocolVersion 取得 Server Protocol 失敗. (ClientProtocl:" + 1018 + ")");
                Logger.getInstance().logException(e);            
            }

            try
            {
                DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "dsSettingCtrl.setDSSettingByPS_BeforeLogin()");
                // Unlike the version check, a failure here is fatal: it shows the server address
                // in a message and returns null.
                GUICtrl.getInstance().dsSettingCtrl.setDSSettingByPS_BeforeLogin();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg7"), nc.serverIP, nc.serverPort);
                GUICtrl.getInstance().showSystemMsgBox(msg);
                return null;
            }

            try
            {
                // Login method 1 tries NT-domain login first when the computer name differs from
                // the user domain name, ignoring case; "PC01" against "pc01" counts as equal and
                // goes straight to account login. The NT-domain controller is set as GUICtrl's
                // current mode before its UI and login run, and is cleared again when
                // doLoginProcess returns non-zero, which falls back to account login.
                int mode = (int)ClientStub.GetLoginMethod(nc.serverIP, nc.serverPort, nc.webPath, nc.getClientInfo());
                DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "ClientStub.GetLoginMethod-ret:" + mode);
                switch (mode)
                {
                    case 1:
                        DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "computerName:(" + GUtilCtrl.getInstance().getComputerName() + "), userDomain:(" + GUtilCtrl.getInstance().getUserDomainName() + ")");
                        if (!GUtilCtrl.getInstance().getComputerName().ToLower().Equals(GUtilCtrl.getInstance().getUserDomainName().ToLower()))
                        {
                            DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "create OnlineNtDomainMC ...");
                            ModeCtrl newModeCtrl = new OnlineNtDomainMC();
                            GUICtrl.getInstance().modeCtrl = newModeCtrl;

                            newModeCtrl.initModeUI();
                            if (newModeCtrl.doLoginProcess() == 0)
                            {
                                isLoginOK = true;
                                return newModeCtrl;
                            }

                            GUICtrl.getInstance().modeCtrl = null;
                        }
                        DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "Login by user.");
                        return new OnlineAccountMC();
                    case 2:
                        DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "Login by host.");
                        return new OnlineHostMC();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            // Reached for any login method other than 1 or 2, or when the query throws.
            string msg2 = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg3"), nc.serverIP, nc.serverPort);
            GUICtrl.getInstance().showSystemMsgBox(msg2);

            return null;
        }

        /// <summary>
        /// Returns 1 when the session policy file exists, reads correctly for this host, and the
        /// current time lies within its offline window, and when the user confirms if isConfirm is
        /// set. Every other path returns 0.
        /// </summary>
        public static int checkSessionLicenseFile(bool isConfirm)
        {
            String offlineInfoFilePath = GUtilCtrl.getInstance().getUserSettingPath(Global.SessionPolicyFile);            
            if (File.Exists(offlineInfoFilePath))
            {
                DSDebug.getInstance().logDebug("OnlineMC.checkSessionLicenseFile", "check Session License File(" + offlineInfoFilePath + ").");
                
                PolicyLicenseFile PL = new PolicyLicenseFile(offlineInfoFilePath);
                if ( PL.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName) != 0 ) {
                    return 0 ;
                }

                // A start time of 0 marks a licence that has never been used: its endTime holds a
                // duration, which is turned into an end point. With endTime 86400000 the new
                // endTime is now plus 86400. The file is rewritten so the window stays fixed from
                // then on; a failed write denies offline use.
                if (PL.startTime == 0)
                {
                    try
                    {
                        PL.startTime = OfflineAgentCtrl.getCurrentTime();
                        PL.endTime = PL.startTime + PL.endTime / 1000;
                        PL.writeToFile();
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().logException(e);
                        return 0;
                    }
                }

                if (OfflineAgentCtrl.isInOfflineTime(PL))
                {
                    DateTime startTime = GUtilCtrl.getInstance().convertCToDateTime(PL.startTime);
                    DateTime endTime = GUtilCtrl.getInstance().convertCToDateTime(PL.endTime);

                    String warningMsg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg6"), new Object[] { startTime.ToString(), endTime.ToString() });

                    // With isConfirm false the licence is accepted without asking; otherwise a
                    // declined dialog falls through to 0.
                    if (!isConfirm || GUICtrl.getInstance().showSystemCheckMsgBox(warningMsg))
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        public override String getModelLabel()
        {
            return "Online Model";
        }

        public override String getLoginName()
        {
            return "Online name";
        }

        public override String getNotifyIconName()
        {
            // Only loginState 1 shows the online icon; every other state shows the initial icon.
            if (loginState == 1)
                return "OnlineIcon";

            return "InitIcon";
        }

        public override void loadModeInfo(List<InfoData> infoList)
        {
            base.loadModeInfo(infoList);

            SystemInfoCtrl sysInfoCtrl = GUICtrl.getInstance().sysInfoCtrl;

            // All rows share this group label; the rows added after the base entries are the mode
            // name, login name, server address, connection state and protocol versions.
            String typestr = sysInfoCtrl.getTypeStr(1, GUICtrl.getInstance().getResString("SysInfo_Msg8"));
            infoList.Add(new InfoData(typestr, sysInfoCtrl.getTypeStr(1, GUICtrl.getInstance().getResString("SysInfo_Msg9")), getModelLabel()));
            infoList.Add(new InfoData(typestr, sysInfoCtrl.getTypeStr(2, GUICtrl.getInstance().getResString("SysInfo_Msg10")), getLoginName()));

            String httpPortocol = "http://";
            if (ClientStub.httpProtocol == HttpProtocol.HTTP)
            {
                httpPortocol = "http://";
            }
            else
            {                
                httpPortocol = "https://";
            }
            infoList.Add(new InfoData(typestr, sysInfoCtrl.getTypeStr(3, GUICtrl.getInstance().getResString("SysInfo_Msg11")), httpPortocol + NetCtrl.getInstance().serverIP + ":" + NetCtrl.getInstance().serverPort));
            infoList.Add(new InfoData(typestr, sysInfoCtrl.getTypeStr(4, GUICtrl.getInstance().getResString("SysInfo_Msg12")), NetCtrl.getInstance().getConnectStat() ));

            // Shows the server's protocol version next to the client's 1018.
            infoList.Add(new InfoData(typestr, sysInfoCtrl.getTypeStr(5, GUICtrl.getInstance().getResString("SysInfo_Msg63")), "( " + NetCtrl.getInstance().server_ClientStubProtocolVer + " / "+ 1018 +" )" ));

            uiMode.loadModeInfo(this, infoList);
        }

        /// <summary>
        /// Uses the same connect loop as selectMode, but returns 0 once connected and -1 where
        /// selectMode returns null.
        /// </summary>
        public override int initAutoLoginProcess()
        {
            DSDebug.getInstance().logDebug("OnlineMC.decisionMode", "check Network...");
            NetCtrl nc = NetCtrl.getInstance();
            nc.initNet();

            while ( ! nc.checkConnectDS( DSSettingCtrl.getInstance().isCheckSystemConfigInLoginProcess() ) )
            {
                if (DSSettingCtrl.getInstance().isCheckSystemConfigInLoginProcess())
                {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg2"));
                    if (GUICtrl.getInstance().menuModifySystemConfig() != 0)
                    {
                        GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg1"));
                        return -1;
                    }
                }
                else
                {
                    GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg2"));
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Menu state before login: login, settings, config, import and exit are usable, while
        /// logout, system event and email-offline are hidden. uiMode applies its own changes last.
        /// </summary>
        public override void initModeUI()
        {
            Form1 mainForm = GUICtrl.getInstance().mainForm;
            mainForm.aboutMI.Visible = true;
            mainForm.aboutMI.Enabled = true;

            mainForm.settingMI.Visible = true;
            mainForm.settingMI.Enabled = true;

            mainForm.systemConfigMI.Visible = true;
            mainForm.systemConfigMI.Enabled = true;

            mainForm.systemEventMI.Visible = false;
            mainForm.systemEventMI.Enabled = false;

            mainForm.importOfflineMI.Visible = true;
            mainForm.importOfflineMI.Enabled = true;

            mainForm.emailOfflineMI.Visible = false;
            mainForm.emailOfflineMI.Enabled = false;

            mainForm.loginMI.Visible = true;
            mainForm.loginMI.Enabled = true;

            mainForm.logoutMI.Visible = false;
            mainForm.exitMI.Visible = true;
            mainForm.exitMI.Enabled = true;

            uiMode.initModeUI();
        }

        /// <summary>
        /// Locks login, settings, config and offline import while a login runs so they cannot be
        /// started again mid-process.
        /// </summary>
        public override void setLoginProcessUI()
        {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.loginMI.Enabled = false;

            mainForm.settingMI.Enabled = false;
            mainForm.systemConfigMI.Enabled = false;

            mainForm.importOfflineMI.Enabled = false;
            mainForm.emailOfflineMI.Enabled = false;
        }

        /// <summary>
        /// Shared by setLoginSuccessUI and settingChange_SuccessUI, so a setting change restores
        /// the same menu state as a fresh login.
        /// </summary>
        protected void loginSuccessUI()
        {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.aboutMI.Enabled = true;

            mainForm.settingMI.Enabled = true;
            mainForm.systemConfigMI.Enabled = true;

            mainForm.importOfflineMI.Enabled = true;
            mainForm.emailOfflineMI.Enabled = false;

            mainForm.loginMI.Visible = false;

            mainForm.logoutMI.Visible = true;
            mainForm.logoutMI.Enabled = canLogout;
            mainForm.exitMI.Enabled = canLogout;

            mainForm.reLoginMI.Visible = true;
            mainForm.reLoginMI.Enabled = true;            

            if ( ! serverEventCtrl.isOldMode() )
            {
                mainForm.systemEventMI.Visible = true;
                mainForm.systemEventMI.Enabled = true;
            }

            uiMode.setLoginSuccessUI(this);
        }

        public override void setLoginSuccessUI()
        {
            base.setLoginSuccessUI();
            DSDebug.getInstance().logDebug("OnlineMC.setLoginSuccessUI", "setLoginSuccessUI()");

            loginSuccessUI();
            GUICtrl.getInstance().setNotifyIconIcon();
        }

        public override void setLoginCancelUI()
        {
            base.setLoginCancelUI();

            GUICtrl.getInstance().initUI();
            GUICtrl.getInstance().setNotifyIconIcon("InitIcon");
        }

        /// <summary>
        /// Reports the agent type derived from the current uiMode together with the configured
        /// agent version; failures are only logged, so a login is never stopped here.
        /// </summary>
        protected virtual void ackClientAgentInfo()
        {
            try
            {
                String versionInfo = DSSettingCtrl.getInstance().init_AgentVersion;
                int psAgentType = UIMode.getPSAgentTypeByUIMode(uiMode) ;
                NetCtrl.getInstance().ackClientAgentInfo(psAgentType, versionInfo);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// When the factory returns a UI mode, it replaces uiMode, is stored in the UI settings,
        /// and the agent info is sent again. A null result leaves everything unchanged.
        /// </summary>
        public override void syncServerSettingAfterLogin()
        {
            UIMode newMode = UIMode.factoryUIModeByPSAgentType(uiMode) ;
            if ( newMode != null )
            {
                this.uiMode = newMode ;

                GUICtrl.getInstance().uiSettingCtrl.sc_UIMode = uiMode.getUIMode();
                Logger.getInstance().logMsg("OnlineMC.syncServerSettingAfterLogin", "change UIMode to ("+uiMode.getUIMode()+")");

                ackClientAgentInfo();
            }
        }

        public override void loginSuccess_InitAgentInfo()
        {
            base.loginSuccess_InitAgentInfo();
        }

        /// <summary>
        /// Order after login: UI event, client version check, menus and icon, network state, then
        /// the background work (log sync, server event thread, alert monitor) that doLogoutProcess
        /// stops. The login name and session cookie are saved last. The result is always 0.
        /// </summary>
        public override int loginSuccess()
        {
            GUICtrl.getInstance().eventCtrl.ui_loginSuccess();
            updateClientCtrl.checkClientVersion();

            setLoginSuccessUI();

            NetCtrl.getInstance().loginSuccess(disconnectionDuration);

            logMgr.startSyncLogToServer();

            serverEventCtrl.initServerEventThread();
            alertMgr.initAlertMgr();
            alertMgr.startAlertMonitor();

            GUICtrl.getInstance().uiSettingCtrl.sc_LoginName = getLoginName();
            GUICtrl.getInstance().uiSettingCtrl.writeSessionCookie();

            return 0;
        }

        public override int doLogoutProcess(bool isEnforcement)
        {
            // Supplies the default title, progress and error resource keys for the full logout.
            return doLogoutProcess(isEnforcement, "Title_WaitingForm_Msg2", "InfoMsg_OnlineMC_Msg3", "ErrorMsg_OnlineMC_Msg5");
        }

        public override void setLogoutSuccessUI()
        {
            uiMode.setLogoutSuccessUI(this);
            authorizeCtrl.online_setLogoutSuccessUI();
            encryptCtrl.online_setLogoutSuccessUI();
            decryptCtrl.setLogoutSuccessUI();
            exchangeCtrl.online_setLogoutSuccessUI();
            reviewCtrl.online_setLogoutSuccessUI();
            enforceReloginCtrl.cancelCtrl();
            enforceLogoutCtrl.cancelCtrl();
            enforceLogoutCtrl_LicenseOverflow.cancelCtrl();

            base.setLogoutSuccessUI();
        }

        /// <summary>
        /// A voluntary logout is cancelled with 1 when checkHasProtectAppRunning reports a running
        /// protected app. An enforced logout still runs that check but ignores its result. The
        /// agent and background work are stopped before the server logout; a failed server call is
        /// only logged, so the local logout always completes and returns 0.
        /// </summary>
        public override int doLogoutProcess(Boolean isEnforcement, String msgTitle, String msgCode, String errorCode)
        {
            if ( ! isEnforcement ) {
                if ( checkHasProtectAppRunning( errorCode, false ) ) {
                    return 1;
                }
            }
            else {
                checkHasProtectAppRunning( errorCode, true );
            }

            setLogoutProcessUI();

            WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(msgTitle, GUICtrl.getInstance().getResString(msgCode));
            GUICtrl.getInstance().agentBroker.stopAgent();

            logMgr.stopSyncLogToServer();
            serverEventCtrl.closeServerEventCtrl();
            alertMgr.stopAlertMonitor();

            //server logout
            try
            {
                // The session id is sent as its string form.
                ClientStub.Logout2(
                    NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort
                    , NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo()
                    , "" + NetCtrl.getInstance().sessionData.sessionId
                );
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            NetCtrl.getInstance().doLogoutProcess();

            GUICtrl.getInstance().eventCtrl.ui_Logout_atWorkingDialog();

            GUICtrl.getInstance().closeWaitingForm(waitingForm);

            setLogoutSuccessUI();

            return 0;
        }
        
        public override int settingChange_Doing()
        {
            return 0;
        } 
        
        /// <summary>
        /// The UI mode is synchronized first so that the agent is told the new mode. Agent info and
        /// login info are then rebuilt before the menus are refreshed, and initLoginInfo's result
        /// is returned.
        /// </summary>
        public override int settingChagne_Success()
        {
            syncServerSettingAfterLogin();

            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().ui_settingChange(uiMode.getUIMode()) ;

            loginSuccess_InitAgentInfo();

            int ret = initLoginInfo();
            
            settingChange_SuccessUI();
            
            return ret;
        }
        
        public override void settingChange_SuccessUI()
        {
            loginSuccessUI();

            alertMgr.init_SettingChange();
        }
        
        /// <summary>
        /// Logs the failure only; the session keeps its previous settings and 0 is returned.
        /// </summary>
        public override int settingChagne_Failed()
        {
            Logger.getInstance().logMsg("[OnlineMC] [錯誤] SettingChange 失敗.");
            return 0;
        }

        /// <summary>
        /// Marks the connection as broken and shows the retry-connect menu item, which
        /// network_Reconnection hides again.
        /// </summary>
        public virtual void network_Broken()
        {
          NetCtrl.getInstance().connectState = NetCtrl.State_ConnectionBroken ;
          GUICtrl.getInstance().mainForm.retryConnectMI.Visible = true ;

          GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OnlineMC_Msg7"));
        }

        /// <summary>
        /// The reconnect may land on a different server, so its address, port and slave flag
        /// replace the stored ones.
        /// </summary>
        public virtual void network_Reconnection(string ip, int port, bool isSlave)
        {
          NetCtrl.getInstance().connectState = NetCtrl.State_Connected ;          
          NetCtrl.getInstance().serverIP = ip ;
          NetCtrl.getInstance().serverPort = port ;
          NetCtrl.getInstance().isSlaveServer = isSlave ;
          GUICtrl.getInstance().mainForm.retryConnectMI.Visible = false;

          GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OnlineMC_Msg8"));
        }

        public void network_retryConnect()
        {
          try
          {
            // Only asks the agent to retry; the outcome arrives later through
            // network_Reconnection, and exceptions here are just logged.
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().trigger_RetryConnect();
          }
          catch (Exception e)
          {
            Logger.getInstance().logException(e);
          }
        }

        public void requestOfflineAgent()
        {
            offlineAgentCtrl.online_requestOfflineAgent();
        }

        public void requestOfflineOther()
        {
            offlineAgentCtrl.online_requestOfflineOther();
        }

        public void requestOfflineDownload()
        {
            offlineAgentCtrl.online_downloadQuery();
        }

        public void getOfflineAgent()
        {
            offlineAgentCtrl.online_getOfflineAgent();
        }

        public void returnOfflineAgent()
        {
            offlineAgentCtrl.online_returnOfflineAgent();
        }

        public void exchangeDo()
        {
            exchangeCtrl.online_exchangeDo();
        }

        public void exchageRequest()
        {
            exchangeCtrl.online_exchangeRequest();
        }

        public void exchangeQuery()
        {
            exchangeCtrl.online_exchangeQuery();
        }

        public void includeList_Do()
        {
            includeListCtrl.online_Do();
        }

        public override bool canDecryptFile()
        {
            return this.decryptCtrl.canDecryptFiles;
        }

        /// <summary>
        /// If files can be decrypted, a request is allowed only when the config enables decrypt
        /// requests. If they cannot be decrypted, a request is always allowed.
        /// </summary>
        public override bool canRequestDecryptFile()
        {
            if (this.decryptCtrl.canDecryptFiles)
            {
                if (ConfigListCtrl.getInstance().isEnableRequestDecrypt())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public override bool canEncryptFile()
        {
            return true;
        }

        public override bool canAuthorizeFile()
        {
            // Mirrors the session's enableAuthorizeFile flag.
            if (NetCtrl.getInstance().sessionData.enableAuthorizeFile)
                return true;

            return false;
        }

        public ServerEventCtrl getServerEventCtrl()
        {
            return serverEventCtrl;
        }
    }
}
