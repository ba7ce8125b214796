/*
 * Serves a remoting object that other local components call into to query and drive this UI. Most
 * answers hang on GUICtrl's current modeCtrl: null means not logged in, so queries return false,
 * -1, null or "", and the add* requests show a message box. Requests that open forms run on
 * remoting threads, so they set the thread culture first and queue the real work on the main form
 * with BeginInvoke. They return 0 as soon as it is queued, not when the work is done. Session
 * policy comes from NetCtrl, and vault and archive checks go through the agent broker's remote
 * adapter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using D_Interface;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using LorviTo;
using System.Windows.Forms;
using ClientStub_CSharp;
using System.Threading;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;
using DSShared.com.lanmeno.dsclient.util;
using System.Globalization;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSUI.com.lanmeno.dsclient.ui.alert;
using DSShared.com.lanmeno.dsclient.vault;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib;

namespace DSUI.com.lanmeno.dsclient.ui.remote {
    /// <summary>
    /// Derives from MarshalByRefObject, so callers get a proxy and every method runs in this
    /// process.
    /// </summary>
    public class CysatoDSImplements : MarshalByRefObject, CysatoDSInterface {
        /// <summary>
        /// Prefixes that getRoleTokenName puts before group names and user names.
        /// </summary>
        public static string PreGroupRoleName = "G-", PreUserRoleName = "U-";
        /// <summary>
        /// Lazily loaded name tables, each loaded from dsFormLib on first use and kept for this
        /// object's lifetime.
        /// </summary>
        private TokenXML tokenXML = null;
        private OrgTreeXML orgTreeXML = null;
        private SecureLevelXML slXML = null;
        /// <summary>
        /// True only when logged in and the server session data holds a security policy for this
        /// process name.
        /// </summary>
        public bool isPolicyProcess(String processName) {
            if (!isBelroVioLogin())
                return false;
            if (NetCtrl.getInstance().sessionData.getSecurityPolicyByProcessName(processName) != null) {
                GUICtrl.getInstance().agent_Debug("[DSUI] 判斷 " + processName + " 是保護行程( By Server-Policy ).");
                return true;
            }
            return false;
        }
        public bool isFreeViewerProcess(String processName) {
            if (!isBelroVioLogin())
                return false;
            // The config switch is checked first; when it is off, session data is never consulted.
            if (ConfigListCtrl.getInstance().enableFreeViewerPolicy()
                && NetCtrl.getInstance().sessionData.isSecurityPolicyByFreeViewer(processName)
                ) {
                GUICtrl.getInstance().agent_Debug("[DSUI] 判斷 " + processName + " 是保護行程( By FreeViewer-Policy ).");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reacts only in online mode; in any other mode the call does nothing.
        /// </summary>
        public void trigger_online_disconnect(long disconnecDuration) {
            decisionLanguage();
            if ((GUICtrl.getInstance().modeCtrl as OnlineMC) != null)
                (GUICtrl.getInstance().modeCtrl as OnlineMC).network_Broken();
        }
        public void trigger_online_reconnect_success(String ip, int port, bool isSlave) {
            decisionLanguage();
            if ((GUICtrl.getInstance().modeCtrl as OnlineMC) != null)
                (GUICtrl.getInstance().modeCtrl as OnlineMC).network_Reconnection(ip, port, isSlave);
        }
        /// <summary>
        /// Returns 0 when the file selection was queued on the UI thread, -1 when not logged in, -2
        /// when authorizing is not allowed, -3 when an authorize form is already open; each failure
        /// also shows a message.
        /// </summary>
        public int addAuthorizeFiles(String[] path) {
            decisionLanguage();
            if (GUICtrl.getInstance().modeCtrl == null) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Authorize_Msg1"));
                return -1;
            }
            if (!GUICtrl.getInstance().modeCtrl.canAuthorizeFile()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Authorize_Msg2"));
                return -2;
            }
            if (GUICtrl.getInstance().modeCtrl.authorizeCtrl.authorizeCtrl.online_authorizeDo_hasWorkingForm()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Authorize_Msg3"));
                return -3;
            }
            // BeginInvoke queues the work and returns at once, so the 0 below means queued, not
            // finished.
            GUICtrl.getInstance().mainForm.BeginInvoke(
                GUICtrl.getInstance().modeCtrl.authorizeCtrl.myAuthorizeDo_SelectFiles, new object[] { path }
            );

            return 0;
        }
        /// <summary>
        /// Unknown tokens give "" rather than null, so remote callers never receive null.
        /// </summary>
        public String getUserTokenName(int token) {
            if (tokenXML == null) {
                tokenXML = new TokenXML(GUICtrl.getInstance().dsFormLib);
                tokenXML.loadXML();
            }
            String name = tokenXML.getTokenName(token);
            if (name != null)
                return name;
            return "";
        }
        public String getRoleTokenName(int role) {
            if (orgTreeXML == null) {
                orgTreeXML = new OrgTreeXML(GUICtrl.getInstance().dsFormLib);
                orgTreeXML.loadXML();
            }
            // Role 1 is fixed to "G-EveryOne" without a lookup.
            if (role == 1)
                return PreGroupRoleName + "EveryOne";
            // A group name wins over a user name for the same id: if role 5 names group "Sales",
            // the result is "G-Sales" even when a user 5 also exists. No match in either gives "".
            String name = orgTreeXML.getGroupRoleName(role);
            if (name != null && name.Length > 0)
                return PreGroupRoleName + name;
            name = orgTreeXML.getUserRoleName(role);
            if (name != null && name.Length > 0)
                return PreUserRoleName + name;
            return "";
        }
        public String getSecureLevelName(int secureLevel) {
            if (slXML == null) {
                slXML = new SecureLevelXML(GUICtrl.getInstance().dsFormLib);
                slXML.loadXML();
            }
            String name = slXML.getSecureLevelName(secureLevel);
            if (name != null)
                return name;
            return "";
        }
        /// <summary>
        /// Sets both culture and UI culture on the calling remoting thread, so resource strings and
        /// formatting follow the configured default language.
        /// </summary>
        public void decisionLanguage() {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(UISettingCtrl.getInstance().default_language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(UISettingCtrl.getInstance().default_language);
        }
        /// <summary>
        /// Being logged in here means only that a mode controller exists.
        /// </summary>
        public bool isBelroVioLogin() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return false;
            return true;
        }
        public int launchURL(String url) {
            if (GUICtrl.getInstance().modeCtrl == null) {
                return -1;
            }
            return -2;
        }
        /// <summary>
        /// Same codes as addAuthorizeFiles: 0 queued, -1 not logged in, -2 not allowed, -3 an
        /// encrypt form already open.
        /// </summary>
        public int addEncryptFiles(String[] path) {
            decisionLanguage();
            if (GUICtrl.getInstance().modeCtrl == null) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Encrypt_Msg1"));
                return -1;
            }
            if (!GUICtrl.getInstance().modeCtrl.canEncryptFile()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Encrypt_Msg2"));
                return -2;
            }
            if (GUICtrl.getInstance().modeCtrl.encryptCtrl.online_encryptDo_hasWorkingForm()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Encrypt_Msg3"));
                return -3;
            }
            GUICtrl.getInstance().mainForm.BeginInvoke(
                GUICtrl.getInstance().modeCtrl.encryptCtrl.myEncryptDo_SelectFiles,
                new object[] { path }
            );
            return 0;
        }
        /// <summary>
        /// Adds -4 to the usual codes, returned when the decrypt alert rule is locked; the checks
        /// run in order, so an open decrypt form (-3) is reported before the lock.
        /// </summary>
        public int addDecryptFiles(String[] path) {
            decisionLanguage();
            if (GUICtrl.getInstance().modeCtrl == null) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg1"));
                return -1;
            }
            if (!canDecryptFile()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg5"));
                return -2;
            }
            if (GUICtrl.getInstance().modeCtrl.decryptCtrl.online_decryptDo_haveWorkingForm()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg3"));
                return -3;
            }

            if (GUICtrl.getInstance().modeCtrl.alertMgr.isAlertLock(AlertRule.Decrypt_Alert))
            {
                GUICtrl.getInstance().showSystemMsgBox("已達解密檔案上限, 請稍候再試, 或洽系統管理者.");
                return -4;
            }

            GUICtrl.getInstance().mainForm.BeginInvoke(
                GUICtrl.getInstance().modeCtrl.decryptCtrl.myDecryptDo_SelectFiles,
                new object[] { path }
            );
            return 0;
        }
        /// <summary>
        /// Answer false when not logged in, otherwise defer to the mode controller.
        /// </summary>
        public bool canDecryptFile() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return false;
            return GUICtrl.getInstance().modeCtrl.canDecryptFile();
        }
        public bool canRequestDecryptFile() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return false;
            return GUICtrl.getInstance().modeCtrl.canRequestDecryptFile();
        }
        public bool canAuthorizeFile() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return false;
            return GUICtrl.getInstance().modeCtrl.canAuthorizeFile();
        }
        /// <summary>
        /// Uses the "request decrypt" form and checks, not the direct decrypt ones; codes 0, -1,
        /// -2, -3 as in the other add methods.
        /// </summary>
        public int addRequestDecryptFile(String[] path) {
            decisionLanguage();
            if (GUICtrl.getInstance().modeCtrl == null) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg1"));
                return -1;
            }
            if (!canRequestDecryptFile()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg6"));
                return -2;
            }
            if (GUICtrl.getInstance().modeCtrl.decryptCtrl.online_decryptRequest_hasWorkingForm()) {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_CysatoDSImplements_Decrypt_Msg4"));
                return -3;
            }
            GUICtrl.getInstance().mainForm.BeginInvoke(
                GUICtrl.getInstance().modeCtrl.decryptCtrl.myDecryptRequest_SelectFiles,
                new object[] { path }
            );
            return 0;
        }
        /// <summary>
        /// Splits a "|"-separated extension string and appends each new part, keeping first-seen
        /// order and skipping duplicates across all policies.
        /// </summary>
        protected void addPolicyExtToArrayList(ArrayList list, String ext) {
            String[] exts = ext.Split('|');
            foreach (String e in exts) {
                if (list.Contains(e))
                    continue;
                list.Add(e);
            }
        }
        /// <summary>
        /// Collects the extensions of every server policy; for "doc|xls" and "xls|ppt" the result
        /// is doc, xls, ppt. Missing session data or no policies give an empty array.
        /// </summary>
        public String[] listEncryptExt() {
            try {
                if (NetCtrl.getInstance().sessionData == null
                    || NetCtrl.getInstance().sessionData.serverPolicy == null
                    || NetCtrl.getInstance().sessionData.serverPolicy.Policys == null
                    || NetCtrl.getInstance().sessionData.serverPolicy.Policys.Length == 0
                    )
                    return new String[] { };
                ArrayList extList = new ArrayList();
                foreach (SecurityPolicy policy in NetCtrl.getInstance().sessionData.serverPolicy.Policys)
                    addPolicyExtToArrayList(extList, policy.ExtensionName);
                if (extList.Count == 0)
                    return new String[] { };
                String[] retList = new String[extList.Count];
                int pos = 0;
                foreach (string e in extList)
                    retList[pos++] = e;

                return retList;
            }
            catch (Exception e) {
                Logger.getInstance().logException(e);
                return new String[] { };
            }
        }
        /// <summary>
        /// Remote failures are logged and read as "not expired".
        /// </summary>
        public bool isExpireArchiveID(string archiveID) {
            try {
                return GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID);
            }
            catch (Exception e) {
                Logger.getInstance().logException(e);
                return false;
            }
        }
        /// <summary>
        /// Only offline mode reacts; otherwise nothing happens.
        /// </summary>
        public void trigger_offline_license_update() {
            if ((GUICtrl.getInstance().modeCtrl as DSUI.com.lanmeno.dsclient.ui.mode.offline.OfflineMC) == null)
                return;
            GUICtrl.getInstance().modeCtrl.settingChange();
        }
        public delegate void Do_Logout_Action(int type);
        public String trigger_DSUI_command(String cmd, params String[] args) {
            return GUICtrl.getInstance().uiCmdMgr.doUICmd(cmd, args);
        }
        public void fireCustomizeLog(int category, int type, String filename, String description) {
            if (GUICtrl.getInstance().modeCtrl == null || GUICtrl.getInstance().modeCtrl.logMgr == null)
                return;

            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientCustomize(category, type, filename, description);
        }
        /// <summary>
        /// Called from a remoting thread, so the logout is queued on the main form's UI thread.
        /// </summary>
        public void trigger_do_logout(int type) {
            GUICtrl.getInstance().mainForm.BeginInvoke(
                new Do_Logout_Action(do_logout_action), new object[] { type }
            );
        }
        public void do_logout_action(int type) {
            switch (type) {
                case 1: // 對方踢掉我
                    GUICtrl.getInstance().menuExit(false);
                    break;
                case 2: // 強制登出 
                    GUICtrl.getInstance().menuExit(false, true);
                    break;
                case 0: // 一般登出 
                // Any unknown type falls through to the normal logout.
                default:
                    GUICtrl.getInstance().menuExit(true);
                    break;
            }
        }
        /// <summary>
        /// -1 means not logged in; otherwise the current mode's own UI mode value.
        /// </summary>
        public int getUIMode() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return -1;

            return GUICtrl.getInstance().modeCtrl.uiMode.getUIMode();
        }
        /// <summary>
        /// Only online mode reacts; the global setting-change lock serializes this refresh with
        /// other holders of the same lock, and the log lines before and after it show any wait.
        /// </summary>
        public void trigger_online_setting_change() {
            if (GUICtrl.getInstance().modeCtrl == null || !(GUICtrl.getInstance().modeCtrl is OnlineMC))
                return;
            OnlineMC omc = GUICtrl.getInstance().modeCtrl as OnlineMC;
            GUICtrl.getInstance().agent_Debug("[DSUI] 收到 DLP Server 要求同步 SessionData.");
            Logger.getInstance().logMsg("[GetServerEventThread] - wait(Global_Lock_SettingChange) - GUICtrl.getInstance().modeCtrl.settingChange()");
            lock (GUICtrl.Global_Lock_SettingChange) {
                Logger.getInstance().logMsg("[GetServerEventThread] GUICtrl.getInstance().modeCtrl.settingChange()");
                omc.settingChange();
            }
        }
        /// <summary>
        /// Each incoming event is copied into a ClientStub DSEvent (Type and Message only), turned
        /// into a ServerEvent by the mode's factory and queued in array order; types with no
        /// matching ServerEvent are logged and skipped.
        /// </summary>
        public void trigger_online_fire_dsevent(CysatoDSEvent[] events) {
            if (GUICtrl.getInstance().modeCtrl == null || !(GUICtrl.getInstance().modeCtrl is IDSEventReceiver))
                return;
            IDSEventReceiver ser = GUICtrl.getInstance().modeCtrl as IDSEventReceiver;
            ClientStub_CSharp.DSEvent evt;
            foreach (CysatoDSEvent dse in events) {
                evt = new ClientStub_CSharp.DSEvent();
                evt.Type = dse.Type;
                evt.Message = dse.Message;
                GUICtrl.getInstance().agent_Debug("[DSUI] 收到 DSEvent(Type:" + evt.Type + ")."); 
                ServerEvent se = ser.getServerEventCtrl().factoryEventByDSEventInfo(evt);
                if (se != null) {
                    ser.getServerEventCtrl().putEventToQueue(se);
                }
                else {
                    GUICtrl.getInstance().agent_Debug("[DSUI] 無法產生相對應該 ServerEvent. (DSEvent-Type:" + dse.Type + ").");
                    Logger.getInstance().logMsg("[DSUI] 無法產生相對應該 ServerEvent. (DSEvent-Type:" + dse.Type + ").");
                }
            }
        }
        /// <summary>
        /// With no login there is no alert manager, so copying is allowed.
        /// </summary>
        public bool canDoCopy() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return true;
            return GUICtrl.getInstance().modeCtrl.alertMgr.canDo(AlertRule.Copy_Alert);
        }
        public bool canDoDelete() {
            if (GUICtrl.getInstance().modeCtrl == null)
                return true;
            return GUICtrl.getInstance().modeCtrl.alertMgr.canDo(AlertRule.Delete_Alert);
        }
        /// <summary>
        /// jsonStr is reset to null first and filled only when canDo_Rule reports a matching rule;
        /// it then carries the JSON of that rule's current lock.
        /// </summary>
        public bool canDoCopy(ref String jsonStr) {
            jsonStr = null;
            if (GUICtrl.getInstance().modeCtrl == null)
                return true;
            AlertRule ar = null;
            bool ret = GUICtrl.getInstance().modeCtrl.alertMgr.canDo_Rule(AlertRule.Copy_Alert, ref ar);

            if (ar != null) {
                AlertLock al = GUICtrl.getInstance().modeCtrl.alertMgr.getAlertLock(AlertRule.Copy_Alert);
                jsonStr = AlertLock.toJsonStr(al);
            }

            return ret;
        }
        public bool canDoDelete(ref String jsonStr) {
            jsonStr = null;
            if (GUICtrl.getInstance().modeCtrl == null)
                return true;
            AlertRule ar = null;
            bool ret = GUICtrl.getInstance().modeCtrl.alertMgr.canDo_Rule(AlertRule.Delete_Alert, ref ar);

            if (ar != null) {
                AlertLock al = GUICtrl.getInstance().modeCtrl.alertMgr.getAlertLock(AlertRule.Delete_Alert);
                jsonStr = AlertLock.toJsonStr(al);
            }

            return ret;
        }

        /// <summary>
        /// True only when the "CK" config value is non-empty.
        /// </summary>
        public bool canChangeKey() {
            String pass = ConfigListCtrl.getInstance().getConfigValue_String("CK", "");
            if (pass == null || pass.Length == 0)
                return false;

            return true;
        }
        /// <summary>
        /// Requires a logged-in mode that supports vaults; action 0 needs CanOutofEncrypt and 1
        /// needs CanOutofDecrypt, and any other action or missing permission gives false.
        /// </summary>
        public bool canOutofVault(String path, int action) {
            if (GUICtrl.getInstance().modeCtrl != null && GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault()) {
                switch (action) {
                    case 0:
                        if (NetCtrl.getInstance().sessionData.userSetting.CanOutofEncrypt) {
                            // A missing or stopped agent broker gives false; a failing remote
                            // check is logged and the exception goes on to the caller.
                            if (GUICtrl.getInstance().agentBroker == null || GUICtrl.getInstance().agentBroker.isWork == false)
                                return false;
                            try {
                                return GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isVaultPath(path);
                            }
                            catch (Exception e) {
                                Logger.getInstance().logException(e);
                                throw e;
                            }
                        }
                        break;
                    case 1:
                        if (NetCtrl.getInstance().sessionData.userSetting.CanOutofDecrypt) {
                            if (GUICtrl.getInstance().agentBroker == null || GUICtrl.getInstance().agentBroker.isWork == false)
                                return false;
                            try {
                                return GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isVaultPath(path);
                            }
                            catch (Exception e) {
                                Logger.getInstance().logException(e);
                                throw e;
                            }
                        }
                        break;
                }
            }
            return false;
        }
        public void sendTaskbarMsg(string msg) {
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(
                GUICtrl.getInstance().getResString("SystemMsg_Title"),
                msg);
        }
        /// <summary>
        /// Returns 0 after queuing the encrypt (0) or decrypt (1) take-out form, -1 when not logged
        /// in or vaults are unsupported, -3 when that take-out form is already open.
        /// </summary>
        public int addOutofVault(String[] path, int action) {
            decisionLanguage();
            if (GUICtrl.getInstance().modeCtrl == null) {
                GUICtrl.getInstance().showSystemMsgBox("尚未登入成功，無法進行取出作業。");
                return -1;
            }
            if (!GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault()) {
                GUICtrl.getInstance().showSystemMsgBox("不支援保除櫃模式，無法進行取出作業。");
                return -1;
            }
            switch (action) {
                case 0:
                    if (GUICtrl.getInstance().modeCtrl.vaultCtrl.online_outofVaultEncrypt_hasWorkingForm()) {
                        GUICtrl.getInstance().showSystemMsgBox("取出視窗已經被開啟，請先完成取出動作後，才能進行新的取出作業。");
                        return -3;
                    }
                    GUICtrl.getInstance().mainForm.BeginInvoke(
                        GUICtrl.getInstance().modeCtrl.vaultCtrl.myOutofVaultEncrypt_SelectFiles,
                        new object[] { path }
                    );
                    break;
                case 1:
                    if (GUICtrl.getInstance().modeCtrl.vaultCtrl.online_outofVaultDecrypt_hasWorkingForm()) {
                        GUICtrl.getInstance().showSystemMsgBox("取出視窗已經被開啟，請先完成取出動作後，才能進行新的取出作業。");
                        return -3;
                    }
                    GUICtrl.getInstance().mainForm.BeginInvoke(
                        GUICtrl.getInstance().modeCtrl.vaultCtrl.myOutofVaultDecrypt_SelectFiles,
                        new object[] { path }
                    );
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Returns the vault paths from the agent, or null when not logged in, vaults are
        /// unsupported, the broker is down, or the agent returns no list; remote errors are logged
        /// and rethrown.
        /// </summary>
        public String[] queryVaultList() {
            if (GUICtrl.getInstance().modeCtrl == null || !GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault())
                return null;

            if (GUICtrl.getInstance().agentBroker == null || GUICtrl.getInstance().agentBroker.isWork == false)
                return null;
            try {
                List<Vault> resultlist = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().queryVaultList();
                if (resultlist == null)
                    return null;
                String[] retList = new String[resultlist.Count];
                int pos = 0;
                foreach (Vault v in resultlist)
                    retList[pos++] = v.path;
                return retList;
            }
            catch (Exception e) {
                Logger.getInstance().logException(e);
                throw e;
            }
        }
        /// <summary>
        /// Any failure, including a missing agent broker, is logged and swallowed, so the caller
        /// never sees it.
        /// </summary>
        public void triggerSyncLog() {
            try {
                GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().ui_triggerSyncLogToServer();
            }
            catch (Exception e) {
                Logger.getInstance().logException(e);
            }
        }
    }
}
