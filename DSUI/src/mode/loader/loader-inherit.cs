/*
 * Chooses which mode controller the UI runs and starts it, both at program start and on each later
 * switch between online and offline. LoaderCtrl owns one instance of each loader. On each switch,
 * a loader's decisionMode supplies a ModeCtrl, which is stored in GUICtrl.modeCtrl and, unless
 * decisionMode reports a finished login, passed to doMode or doAutoMode. Around that,
 * decisionMode_DoingGUI disables the login and setting menu items, and decisionMode_CancelGUI
 * re-enables them when no mode was chosen. The loader subclasses override decisionMode, and
 * Loader_AgentAlive also overrides doMode so that it adopts an agent that is already running
 * instead of logging in.
 */
using ClientStub_CSharp;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.adp;
using DSUI.com.lanmeno.dsclient.ui.mode.exchange;
using DSUI.com.lanmeno.dsclient.ui.mode.offline;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Raccess = System.Reflection.Assembly;

namespace DSUI.com.lanmeno.dsclient.ui.mode.loader
{
    public class LoaderCtrl
    {
        /// <summary>
        /// 一般的新登入ModeCtrl summy class
        /// </summary>
        private Loader_New newLoader;
        /// <summary>
        /// 在DSAgent不死, DSUI被強制重新執行的一種特殊ModeCtrl
        /// </summary>

        private Loader_AgentAlive aliveLoader;
        /// <summary>
        /// 網路通暢情況下離開離線模式, 登入上線用的ModeCtrl
        /// </summary>
        private Loader_Online onlineLoader;
        /// <summary>
        /// 點選離線模式後, 進入的離線ModeCtrl
        /// </summary>
        private Loader_Offline offlineLoader;
        /// <summary>
        /// 網路通暢, 但是因為config強制不準DSAgent登入, 故特別產生的Loader
        /// </summary>
        private Loader_Enforce enforceLoader;
        /// <summary>
        /// 最近使用的ModeCtrl(當有網路刪除, 此控制器會判定開啟哪個online, offline,再註冊此ModeCtrl)
        /// </summary>
        private ModeCtrl autoModeCtrl;

        /// <summary>
        /// All five loaders are created once and reused for every switch; autoModeCtrl stays null
        /// until changeToOffline stores a controller.
        /// </summary>
        public LoaderCtrl()
        {
            this.newLoader = new Loader_New();
            this.aliveLoader = new Loader_AgentAlive();
            this.onlineLoader = new Loader_Online();
            this.offlineLoader = new Loader_Offline();
            this.enforceLoader = new Loader_Enforce();
        }

        /// <summary>
        ///  decison and init the loader
        /// </summary>
        /// <returns></returns>
        public Loader_New decisionLoader()
        {
            // The order matters: a reachable running agent wins over everything, then the
            // enforce-at-network-broken setting, then the normal loader. Because
            // connectToAliveAgent is called here, every start attempts that connection first.
            if (GUICtrl.getInstance().agentBroker.connectToAliveAgent() == 0) { return this.aliveLoader; }

            if (ConfigListCtrl.getInstance().enforceLoginAtNetworkBroken())
                return this.enforceLoader;

            return this.newLoader;
        }

        /// <summary>
        /// the Init of Login
        /// </summary>
        public void doStartLogin()
        {
            // The main form is hidden and the language is chosen before any loader shows a dialog
            // or message.
            GUICtrl.getInstance().mainForm.startHide();

            GUICtrl.getInstance().decisionLanguage();

            Loader_New newLoader = this.decisionLoader();
            if (newLoader == null) { return; }

            // DoingGUI avoid the user login twice.
            newLoader.decisionMode_DoingGUI();

            // decide the ModeCtrl
            bool isLoginOK = false;
            // decisionMode may set isLoginOK to true, in which case doMode is skipped. A null
            // result re-enables the menu items disabled just above and stops.
            GUICtrl.getInstance().modeCtrl = newLoader.decisionMode(ref isLoginOK);
            if (GUICtrl.getInstance().modeCtrl == null)
            {
                newLoader.decisionMode_CancelGUI();
                return;
            }

            if (!isLoginOK)
            {
                newLoader.doMode(GUICtrl.getInstance().modeCtrl);
            }

            return;
        }

        /// <summary>
        /// change the mode to online.
        /// </summary>
        public void changeToOnline()
        {
            // create Login Ctrl;
            Loader_New loginCtrl;

            loginCtrl = this.onlineLoader;
            // DoingGUI avoid the user login twice.
            loginCtrl.decisionMode_DoingGUI();

            // With no remembered controller, the online loader decides a new mode. Otherwise the
            // controller saved by changeToOffline is put back and logged in through doAutoMode.
            // autoModeCtrl is not cleared here, so later calls reuse the same controller.
            if (this.autoModeCtrl == null)
            {
                // decide the ModeCtrl
                bool isLoginOK = false;
                GUICtrl.getInstance().modeCtrl = loginCtrl.decisionMode(ref isLoginOK);
                if (GUICtrl.getInstance().modeCtrl == null)
                {
                    loginCtrl.decisionMode_CancelGUI();
                    return;
                }

                if (!isLoginOK)
                {
                    loginCtrl.doMode(GUICtrl.getInstance().modeCtrl);
                }
            }

            else
            {
                GUICtrl.getInstance().modeCtrl = this.autoModeCtrl;
                // Loader_Offline does not override doAutoMode, so this runs the Loader_New
                // implementation.
                this.offlineLoader.doAutoMode(GUICtrl.getInstance().modeCtrl);
            }
        }

        /// <summary>
        /// change the mode to offline.
        /// </summary>
        public void changeToOffline()
        {
            // 離線按鈕按下
            if (GUICtrl.getInstance().dsSettingCtrl.isAutoLogin())
            {
                // The current controller is remembered for changeToOnline only when auto-login is
                // enabled, and this must happen before decisionMode replaces GUICtrl.modeCtrl
                // below.
                this.autoModeCtrl = GUICtrl.getInstance().modeCtrl;
            }

            // create Login Ctrl;
            Loader_New loginCtrl;

            loginCtrl = this.offlineLoader;

            // DoingGUI avoid the user login twice.
            loginCtrl.decisionMode_DoingGUI();

            // decide the ModeCtrl
            bool isLoginOK = false;
            GUICtrl.getInstance().modeCtrl = loginCtrl.decisionMode(ref isLoginOK);
            if (GUICtrl.getInstance().modeCtrl == null)
            {
                loginCtrl.decisionMode_CancelGUI();
                return;
            }

            if (!isLoginOK)
            {
                loginCtrl.doMode(GUICtrl.getInstance().modeCtrl);
            }
        }

        /// <summary>
        /// 系統因為網路的關係下, 直接登出並且進行重新對應模式.
        /// logout it and create other login ctrl to relogin.
        /// </summary>
        public void reAutoLogin(bool isEnforcement)
        {
            if (GUICtrl.getInstance().modeCtrl == null) { return; }

            // Logs out through the current controller using reconnect-specific resource keys. A
            // non-zero result, such as a refused non-enforced logout, ends the method and leaves
            // the old mode in place.
            int logoutRet = GUICtrl.getInstance().modeCtrl.doLogoutProcess(isEnforcement, "Title_WaitingForm_Msg2_1", "InfoMsg_OfflineMC_Msg6_1", "InfoMsg_OfflineMC_Msg5_1");
            if (logoutRet != 0) { return; } // 登出失敗或被取消 不再進行任何動作.

            // The type test runs on the controller that was just logged out. An OnlineMC_License
            // controller gets a fresh online decision, while any other controller is logged back
            // in as it is through newLoader.doAutoMode.
            if (GUICtrl.getInstance().modeCtrl != null &&
                GUICtrl.getInstance().modeCtrl is OnlineMC_License)
            {
                // find online....
                // create Login Ctrl;
                Loader_New loginCtrl;

                loginCtrl = this.onlineLoader;

                // decide the ModeCtrl
                bool isLoginOK = false;
                GUICtrl.getInstance().modeCtrl = loginCtrl.decisionMode(ref isLoginOK);
                if (GUICtrl.getInstance().modeCtrl == null)
                {
                    loginCtrl.decisionMode_CancelGUI();
                    return;
                }

                if (!isLoginOK)
                {
                    loginCtrl.doMode(GUICtrl.getInstance().modeCtrl);
                }
            }
            else
            {
                this.newLoader.doAutoMode(GUICtrl.getInstance().modeCtrl);
            }
        }


    }

    /// <summary>
    /// 在DSAgent不死, DSUI被強制重新執行的ModeCtrl
    /// 此Loader將會自動找尋是哪個模式的DSAgent正處於run state
    /// </summary>
    public class Loader_AgentAlive : Loader_New
    {
        /// <summary>
        /// Asks the running agent for its client mode and builds the matching controller: 1 gives
        /// ExchangeMC, 4 AdpMC, 0 OnlineMC and 2 OfflineMC. Any other value shows a message, calls
        /// guiExit and returns null, so doStartLogin re-enables the menus and stops. isLoginOK is
        /// never set here, so doStartLogin goes on to doMode.
        /// </summary>
        public override ModeCtrl decisionMode(ref bool isLoginOK)
        {
            // log DSUI 
            Logger.getInstance().logMsg("[注意] DSUI 發現 DSAgent 已經活著, 執行 DSAgent alive loign.");

            // 在DSUI 父上任之後, DSAgent仍然存活, DSUI被強制重新執行的ModeCtrl
            DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find exist agent...");

            int agentMode = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getClientMode();

            ModeCtrl ret = null;

            switch (agentMode)
            {
                case 1:
                    DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find Current mode DSAgent.");
                    ret = ExchangeMC.selectModeByAgent();
                    break;
                case 4:
                    DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find AdP mode DSAgent.");
                    ret = AdpMC.selectModeByAgent();
                    break;
                case 0:
                    DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find Normal mode DSAgent.");
                    ret = OnlineMC.selectModeByAgent();
                    break;
                case 2:
                    DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find Offline mode DSAgent.");
                    ret = OfflineMC.selectModeByAgent();
                    break;
                default:
                    DSDebug.getInstance().logDebug("ModeCtrl.decisionMode", "find Unknown DSAgent.");
                    GUICtrl.getInstance().showSystemMsgBox("該 DSUI 尚未支援正在執行 DSAgent 的模式(AgentMode:"
                                                                            + agentMode + "), 請洽系統管理員確認, 是否為正確的版本.");
                    GUICtrl.getInstance().guiExit("");
                    return null;

            }

            if (ret != null)
            {
                // The UI mode is read from the agent too, not from DSSettingCtrl as in the other
                // loaders.
                int uiMode = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getUIMode();
                ret.uiMode = UIMode.factoryUIMode(uiMode);
            }
            return ret;
        }

        /// <summary>
        /// Adopts the running agent without calling doLoginProcess, so the agent is not started
        /// again. The order is fixed: mode UI, information read from the agent, login info, then
        /// loginSuccess. It always returns 0.
        /// </summary>
        public override int doMode(ModeCtrl modeCtrl)
        {
            //使用 agentAlive login 模式.
            GUICtrl.getInstance().modeCtrl = modeCtrl;

            GUICtrl.getInstance().modeCtrl.initModeUI();

            // set dsuiDBHash
            GUICtrl.getInstance().modeCtrl.loginSuccess_GetInfoInAgent();

            GUICtrl.getInstance().modeCtrl.initLoginInfo();

            GUICtrl.getInstance().modeCtrl.loginSuccess();

            return 0;
        }
    }

    /// <summary>
    /// 網路通暢, 但是因為config強制不準DSAgent登入
    /// 此Loader將詢問要使用ExchangeMode, OfflineMode开启DSUI
    /// 決定 DSAgent 現在的模式
    /// </summary>
    public class Loader_Enforce : Loader_New
    {
        /// <summary>
        /// Has the same shortcuts as Loader_New: uiMode 1 gives ExchangeMC and 5 gives AdpMC. After
        /// that, the system config check comes first and returns null when it is non-zero. Offline
        /// modes are tried only when the session license check, called with false, returns 1, and
        /// the online mode is the fallback.
        /// </summary>
        public override ModeCtrl decisionMode(ref bool isLoginOK)
        {
            int uiMode = DSSettingCtrl.getInstance().getUIMode();
            switch (uiMode)
            {
                case 1:
                    return ExchangeMC.selectMode();
                case 5:
                    return AdpMC.selectMode();
            }

            if (OnlineMC.selectMode_checkSystemConfig() != 0) { return null; }

            if (OnlineMC.selectMode_checkSessionLicense(false) == 1)
            {
                bool isHaveRecord = false;
                // The stored offline record is tried before the session-license offline mode, and
                // the first one that returns a controller wins.
                ModeCtrl offlineMC = OfflineMC.selectMode(false, ref isHaveRecord);
                if (offlineMC != null) { return offlineMC; }

                offlineMC = OfflineMC.selectMode_SessionLicense();
                if (offlineMC != null) { return offlineMC; }
            }

            return OnlineMC.selectMode(ref isLoginOK);
        }
    }

    /// <summary>
    ///  一般的新登入ModeCtrl summy class
    /// </summary>
    public class Loader_New
    {

        /// <summary>
        /// work GUI when decisionMode
        /// </summary>
        public virtual void decisionMode_DoingGUI()
        {
            // Disables six login and setting items; decisionMode_CancelGUI enables exactly the
            // same six again.
            Form1 form1 = GUICtrl.getInstance().mainForm;
            form1.loginMI.Enabled = false;
            form1.settingMI.Enabled = false;
            form1.systemConfigMI.Enabled = false;
            form1.workDirMI.Enabled = false;
            form1.importOfflineMI.Enabled = false;
            form1.emailOfflineMI.Enabled = false;
        }

        /// <summary>
        /// when decisionMode finished, canel the GUI
        /// </summary>
        public virtual void decisionMode_CancelGUI()
        {
            Form1 form1 = GUICtrl.getInstance().mainForm;
            form1.loginMI.Enabled = true;
            form1.settingMI.Enabled = true;
            form1.systemConfigMI.Enabled = true;
            form1.workDirMI.Enabled = true;
            form1.importOfflineMI.Enabled = true;
            form1.emailOfflineMI.Enabled = true;
        }

        /// <summary>
        /// decide the ModeCtrl
        /// </summary>
        /// <param name="isLoginOK"></param>
        /// <returns></returns>
        public virtual ModeCtrl decisionMode(ref bool isLoginOK)
        {
            // 一般 DSUI 開啟, 因為有網路的關係, 故預設走 online mode
            // decide mode..
            int uiMode = DSSettingCtrl.getInstance().getUIMode();
            // uiMode 1 and 5 return ExchangeMC and AdpMC at once, and any other value falls
            // through to the offline and online checks.
            switch (uiMode)
            {
                case 1:
                    return ExchangeMC.selectMode();
                case 5:
                    return AdpMC.selectMode();
            }

            bool isHaveRecord = false;
            // Unlike Loader_Enforce, this loader tries an offline record before the system config
            // check, with true as the first argument. If that call sets isHaveRecord, the
            // session-license offline path is skipped. For example, no offline controller with
            // isHaveRecord true goes straight to OnlineMC.selectMode after the config check.
            ModeCtrl offlineMC = OfflineMC.selectMode(true, ref isHaveRecord);
            if (offlineMC != null)
            {
                return offlineMC;
            }

            if (OnlineMC.selectMode_checkSystemConfig() != 0)
            {
                return null;
            }

            if (!isHaveRecord && OnlineMC.selectMode_checkSessionLicense(true) == 1)
            {
                offlineMC = OfflineMC.selectMode_SessionLicense();
                if (offlineMC != null) { return offlineMC; }
            }

            return OnlineMC.selectMode(ref isLoginOK);
        }

        /// <summary>
        /// to do Mode, when finish close the gui
        /// </summary>
        /// <param name="modeCtrl"></param>
        /// <returns></returns>
        public virtual int doMode(ModeCtrl modeCtrl)
        {
            // init the mode UI
            modeCtrl.initModeUI();

            // do the Login Process
            int loginState = modeCtrl.doLoginProcess();
            // A failed login clears GUICtrl.modeCtrl so the failed controller does not stay
            // current; the code is returned in both cases.
            if (loginState != 0)
            {
                GUICtrl.getInstance().modeCtrl = null;
                return loginState;
            }

            return loginState;
        }

        ///<summary>
        /// to do Mode, when finish close the gui, without login Dialog
        /// </summary>
        /// <param name="modeCtrl"></param>
        /// <returns></returns>
        public virtual int doAutoMode(ModeCtrl modeCtrl)
        {
            // init the mode UI
            modeCtrl.initModeUI();

            // init AutoLoginProcess, validate the process on local;
            int loginState = modeCtrl.initAutoLoginProcess();
            // Both steps must return 0. The first non-zero code clears GUICtrl.modeCtrl and is
            // returned, and doAutoLoginProcess is not called after a failed initAutoLoginProcess.
            if (loginState != 0)
            {
                GUICtrl.getInstance().modeCtrl = null;
                return loginState;
            }

            // do the Login Process
            loginState = modeCtrl.doAutoLoginProcess();
            if (loginState != 0)
            {
                GUICtrl.getInstance().modeCtrl = null;
                return loginState;
            }

            return loginState;
        }
    }

    /// <summary>
    ///  離線模式Loader
    /// </summary>
    public class Loader_Offline : Loader_New
    {
        public override ModeCtrl decisionMode(ref bool isLoginOK)
        {
            bool isHaveRecord = false;
            // Considers only an existing offline record, with false as the first argument; a null
            // result makes the caller re-enable the menus and stop.
            return OfflineMC.selectMode(false, ref isHaveRecord);
        }
    }

    /// <summary>
    ///  網路通暢情況下離開離線模式, 登入上線用的Loader
    /// </summary>
    public class Loader_Online : Loader_New
    {
        public override ModeCtrl decisionMode(ref bool isLoginOK)
        {
            // Skips the exchange, AdP and offline checks. A failed system config check returns
            // null; otherwise OnlineMC.selectMode decides and may set isLoginOK.
            if (OnlineMC.selectMode_checkSystemConfig() != 0)
            {
                return null;
            }

            return OnlineMC.selectMode(ref isLoginOK);
        }
    }
}
