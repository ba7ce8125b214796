/*
 * Holds the state of one login: user tokens and settings, role tokens, app packages, watermark and
 * security policies, alert rules and client identity. initFromLoginSuccess fills it under
 * SessionDataLock by trying three sources in turn: a cached policy license file on disk, then one
 * session-data file downloaded from the server, then a series of single server calls. After
 * loading it syncs the app robot configuration for each server policy. The client identity fields
 * are set separately, either from the local machine or from a license file, and getClientInfo
 * packs them for server calls. The getters guard only against missing tokens and do not take the
 * lock.
 */
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.user;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using DSLib.com.lanmeno.dslib.util;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.property;
using System;
using System.Collections.Generic;
using GUtilCtrl = DSShared.com.lanmeno.dsclient.util.GUtilCtrl;
using Global = DSShared.com.lanmeno.dsclient.util.Global;
namespace DSUI.com.lanmeno.dsclient.ui.net
{
    public class SessionData
    {
        public UserTokens userTokens;
        public UserSetting userSetting;
        public bool enableScreenWatermark;
        public WatermarkInfo screenWMInfo;
        public bool enableAuthorizeFile;
        public bool isDCCMember;
        public bool isAutoSyncConfig;
        /// <summary>
        /// Stays null until a login source sets it; the first element is read as the user's first
        /// role elsewhere.
        /// </summary>
        public int[] roleTokenList;
        public string[] appPackName;
        public SecurityPolicys serverPolicy;
        public int sessionId;
        public string winLoginName;
        public string winHostName;
        public string clientIP;
        public string clientMAC;
        public string hostID;
        /// <summary>
        /// Taken by initFromLoginSuccess and initFromLoginSuccess_Offline while they overwrite
        /// fields; the getters read without it.
        /// </summary>
        public object SessionDataLock = new object();
        /// <summary>
        /// Empty until a key is fetched; a failed fetch keeps the previous value.
        /// </summary>
        public string privateKey = "";
        /// <summary>
        /// These defaults stand until a login source replaces them; the old server path never sets
        /// isAutoSyncLicense, isAutoSyncConfig, licenseType, idleTimeOut or the alert rules, so
        /// after that path these keep their earlier values.
        /// </summary>
        public bool enableCheckExpireFile = true;
        public bool isAutoSyncLicense = true;
        public int licenseType = 1;
        public Int64 idleTimeOut = -1;
        /// <summary>
        /// Begin empty; the new and offline paths replace each list with the one from their source.
        /// </summary>
        public List<ClientAlertRule> alert_DecryptRules = new List<ClientAlertRule>();
        public List<ClientAlertRule> alert_DeleteRules = new List<ClientAlertRule>();
        public List<ClientAlertRule> alert_CopyRules = new List<ClientAlertRule>();

        //zero token
        public SessionData()
        {
            // Zero tokens: write token 0 and no read tokens, so the token getters give usable
            // values before login.
            userTokens = new UserTokens();
            userTokens.WriteToken = 0;
            userTokens.ReadTokens = new int[0];
            userSetting = new UserSetting();
            // An all-zero watermark in Arial with empty text keeps WMInfo non-null before login.
            userSetting.WMInfo = new WatermarkInfo("Arial", 0, 0, 0, 0, 0, 0, 0, 0, "");
        }

        public int[] getUserReadToken()
        {
            // Null only when userTokens itself is null; a loaded user may still have an empty
            // array.
            if (userTokens == null)
            {
                return null;
            }
            return userTokens.ReadTokens;
        }

        public int getUserWriteToken()
        {
            if (userTokens == null)
            {
                return 0;
            }
            // The write token is taken out of the stored WriteToken value by TokenInfoUtil rather
            // than returned raw; 0 when no tokens exist.
            return TokenInfoUtil.getInstance().getWriteToken(userTokens.WriteToken);
        }

        public int getUserSecureLevel()
        {
            if (userTokens == null)
            {
                return 0;
            }
            // Taken from the same stored WriteToken value as getUserWriteToken, through a
            // different TokenInfoUtil method.
            return TokenInfoUtil.getInstance().getSecureLevel(userTokens.WriteToken);
        }

        /// <summary>
        /// Fallback login path built from one server call per item. A private-key failure is logged
        /// and ignored. If any of the next six calls throws, the method returns -1 but fields set
        /// before the failure keep their new values.
        /// </summary>
        public int initFromLoginSuccess_Old()
        {
            try
            {
                GetPrivateKeyAPI getPrivateKey_api = new GetPrivateKeyAPI(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath);
                getPrivateKey_api.doPost();
                privateKey = getPrivateKey_api.privateKey;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            try
            {
                //UserSetting
                userSetting = ClientStub.GetUserSetting(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                //getUserTokens
                userTokens = ClientStub.GetUserTokens(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                //getUserRoleToken
                roleTokenList = ClientStub.ListUserRoleTokens(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                //ListAppPacks
                appPackName = ClientStub.ListAppPacks(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                //CanScreenWatermark
                enableScreenWatermark = ClientStub.CanScreenWatermark(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath);
                //screenWMInfo
                screenWMInfo = ClientStub.GetScreenWatermarkSetting(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                //Server Policy
                try
                {
                    // Policy, authorize and DCC lookups each fail on their own: the error is
                    // logged and the method still returns 0.
                    serverPolicy = ClientStub.ListPolicys(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    serverPolicy = null;
                }
                //User Setting CanAuthorizeFiles
                try
                {
                    enableAuthorizeFile = ClientStub.GetUserSetting_CanAuthorizeFiles(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
                //GetUserSetting_IsDCCMember
                try
                {
                    isDCCMember = ClientStub.GetUserSetting_IsDCCMember(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                    // DCC members skip the expire check; if this call throws, both values keep
                    // their previous state.
                    enableCheckExpireFile = !isDCCMember;
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
                return 0;
            }
            catch (Exception ee)
            {
                Logger.getInstance().logException(ee);
                return -1;
            }
        }

        /// <summary>
        /// Preferred server path: one call tells where the session-data file is, the file is
        /// downloaded to the user temp folder, and every field is filled from it. A non-success
        /// retCode from the server is returned as is, which makes initFromLoginSuccess fall through
        /// to the old path.
        /// </summary>
        public int initFromLoginSuccess_New()
        {
            try
            {
                GetPrivateKeyAPI getPrivateKeyApi = new GetPrivateKeyAPI(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath);
                getPrivateKeyApi.doPost();
                privateKey = getPrivateKeyApi.privateKey;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            string tmpFile = null;
            try
            {
                GetUserSessionDataAPI api = new GetUserSessionDataAPI(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath, NetCtrl.getInstance().getClientInfo());
                api.doPost();
                if (api.retCode != (int)ErrorCode.SUCCESS)
                {
                    return api.retCode;
                }
                tmpFile = GUtilCtrl.getInstance().getUserTmpPath(api.filename);
                ClientStub.DownloadMethodFile(
                   NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath,
                   api.webRoot, api.filename, tmpFile);
                // If the download leaves no file, -1 is returned with no field changed.
                if (System.IO.File.Exists(tmpFile))
                {
                    UserSessionDataFile ursdFile = new UserSessionDataFile();
                    ursdFile.readFromFile(tmpFile);

                    this.userSetting = ursdFile.userSetting;
                    this.userTokens = ursdFile.userTokens;
                    // Must follow the userSetting assignment; set earlier, it would land on the
                    // object that is being replaced.
                    this.userSetting.WMInfo = ursdFile.userWMInfo;
                    this.roleTokenList = ursdFile.roleTokenList;
                    this.appPackName = ursdFile.appPackName;
                    this.enableScreenWatermark = ursdFile.canScreenWatermark;
                    this.screenWMInfo = ursdFile.screenWMInfo;
                    this.serverPolicy = ursdFile.serverPolicy;
                    // Here the authorize and DCC flags come from the downloaded userSetting, not
                    // from separate server calls.
                    this.enableAuthorizeFile = userSetting.CanAuthorizeFiles;
                    this.isDCCMember = userSetting.isDCCMember;
                    this.enableCheckExpireFile = !this.isDCCMember;
                    this.isAutoSyncLicense = ursdFile.isAutoSyncLicense;
                    this.isAutoSyncConfig = ursdFile.isAutoSyncConfig;
                    this.licenseType = ursdFile.licenseType;
                    this.idleTimeOut = ursdFile.idleTimeOut;
                    this.alert_DecryptRules = ursdFile.decryptRuleList;
                    this.alert_DeleteRules = ursdFile.deleteRuleList;
                    this.alert_CopyRules = ursdFile.copyRuleList;
                    return (int)ErrorCode.SUCCESS;
                }
                return -1;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
            finally
            {
                // Runs on every exit once tmpFile is set, so the downloaded file is removed after
                // success, a missing file or an exception; an early server error leaves tmpFile
                // null and nothing to delete.
                if (tmpFile != null && System.IO.File.Exists(tmpFile))
                {
                    System.IO.File.Delete(tmpFile);
                }
            }
        }

        /// <summary>
        /// First source tried: the session policy file in the user setting folder. A missing file
        /// or a failed read returns -1, so the caller moves on to the server.
        /// </summary>
        public int initFormLoginSuccess_SessionLicenseFile()
        {
            try
            {
                string plsFile = GUtilCtrl.getInstance().getUserSettingPath(Global.SessionPolicyFile);
                if (!System.IO.File.Exists(plsFile))
                {
                    return -1;
                }
                PolicyLicenseFile plf = new PolicyLicenseFile(plsFile);
                if (plf.readFromFile() != (int)ErrorCode.SUCCESS)
                {
                    return -1;
                }
                initFromLoginSuccess_Offline(plf);
                return (int)ErrorCode.SUCCESS;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        /// <summary>
        /// Entry point after login. Each step runs only while the previous result is not SUCCESS;
        /// for example with no license file (-1) and a server error from the new path, the old path
        /// runs, and its 0 makes the whole call succeed. A failure of all three returns the last
        /// code and skips robot sync.
        /// </summary>
        public int initFromLoginSuccess()
        {
            try
            {
                lock
                (SessionDataLock)
                {
                    int ret = initFormLoginSuccess_SessionLicenseFile();
                    if (ret != (int)ErrorCode.SUCCESS)
                    {
                        ret = initFromLoginSuccess_New();
                    }
                    if (ret != (int)ErrorCode.SUCCESS)
                    {
                        ret = initFromLoginSuccess_Old();
                    }
                    if (ret != (int)ErrorCode.SUCCESS)
                    {
                        return ret;
                    }
                }
                // The lock is already released here. Robot configs are synced per app only when
                // policies exist and checkAppRobotZip returns false.
                if (serverPolicy != null && serverPolicy.Policys != null && serverPolicy.Policys.Length > 0 && !GUICtrl.getInstance().modeCtrl.configCtrl.checkAppRobotZip())
                {
                    var syncStart = DateTime.Now;
                    foreach (SecurityPolicy sp in serverPolicy.Policys)
                    {
                        // Substring(2) drops the two-character "*\" prefix, e.g. "*\winword.exe"
                        // gives "winword.exe"; a name shorter than two characters throws and the
                        // outer catch returns -1.
                        GUICtrl.getInstance().modeCtrl.configCtrl.checkAppRobotConfig(sp.ApplicationName.Substring(2));
                    }
                    TimeSpan dd = DateTime.Now - syncStart;
                    // Logs the number of policies and the elapsed time in milliseconds.
                    Logger.getInstance().logMsg("Sync App(" + serverPolicy.Policys.Length + ") Robot Config Time: " + dd.TotalMilliseconds + " ms");
                }
                return (int)ErrorCode.SUCCESS;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        /// <summary>
        /// Fills the session from a policy license file without server calls. Unlike the online
        /// paths, isDCCMember is derived from enableCheckExpireFile rather than the reverse, and
        /// privateKey comes from the file.
        /// </summary>
        public void initFromLoginSuccess_Offline(PolicyLicenseFile plf)
        {
            lock
            (SessionDataLock)
            {
                this.privateKey = plf.privateKey;
                this.userSetting = plf.userSetting;
                this.userTokens = plf.userTokens;
                this.roleTokenList = plf.roleTokenList;
                this.enableAuthorizeFile = userSetting.CanAuthorizeFiles;
                this.enableScreenWatermark = plf.enableScreenWatermark;
                this.screenWMInfo = plf.screenWMInfo;
                this.enableCheckExpireFile = plf.enableCheckExpireFile;
                this.isDCCMember = !this.enableCheckExpireFile;
                this.isAutoSyncLicense = plf.isAutoSyncLicense;
                this.isAutoSyncConfig = plf.isAutoSyncConfig;
                this.licenseType = plf.licenseType;
                this.idleTimeOut = plf.idleTimeOut;
                this.alert_DecryptRules = plf.alert_DecryptRules;
                this.alert_DeleteRules = plf.alert_DeleteRules;
                this.alert_CopyRules = plf.alert_CopyRules;
                try
                {
                    // Any exception here, for example from a null policy list, leaves serverPolicy
                    // null, which later code treats as having no policies.
                    this.serverPolicy = new SecurityPolicys(0, plf.policys.ToArray());
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    this.serverPolicy = null;
                }
                // appPackName is never null after this: no package settings give an empty array.
                if (plf.packageSetting == null || plf.packageSetting.Count == 0)
                {
                    this.appPackName = new string[0];
                }
                else
                {
                    this.appPackName = new string[plf.packageSetting.Count];
                    int in1 = 0;
                    // Copies package names in list order; the index fills the array exactly
                    // because its size is the list count.
                    foreach (PackageString pkgStr in plf.packageSetting)
                    {
                        appPackName[in1++] = pkgStr.packageName;
                    }
                }
            }
        }

        /// <summary>
        /// Matches only entries written as "*\" plus the process name, ignoring case; e.g.
        /// "WINWORD.EXE" becomes "*\winword.exe". The first matching policy wins, and the result is
        /// null when nothing matches or no policies are loaded.
        /// </summary>
        public SecurityPolicy getSecurityPolicyByProcessName(string processName)
        {
            if (serverPolicy == null || serverPolicy.Policys == null || serverPolicy.Policys.Length == 0)
            {
                return null;
            }
            string appName = "*\\" + processName;
            appName = appName.ToLower();
            foreach (SecurityPolicy sec in serverPolicy.Policys)
            {
                if (sec.ApplicationName.ToLower() == appName)
                {
                    return sec;
                }
            }
            return null;
        }

        public bool isSecurityPolicyByFreeViewer(string processName)
        {
            // Answered from ProcessListCtrl's list; serverPolicy is not consulted.
            return ProcessListCtrl.getInstance().isFreeViewerSupportApList(processName);
        }

        /// <summary>
        /// Reads identity from the local machine and settings; sessionId comes from
        /// SessionMutexUtil.
        /// </summary>
        public void initClientInfo()
        {
            this.winLoginName = GUtilCtrl.getInstance().getWindowsUserName();
            this.winHostName = GUtilCtrl.getInstance().getWindowsHostName();
            this.clientIP = GUtilCtrl.getInstance().getFirstIPAddress();
            this.clientMAC = GUtilCtrl.getInstance().getMACAddress();
            this.hostID = DSSettingCtrl.getInstance().getHostGUID();
            this.sessionId = DSShared.com.lanmeno.dsclient.sessionfile.SessionMutexUtil.sid;
        }

        public void resetHostGUID()
        {
            // Replaces hostID with the new GUID that the settings controller returns.
            this.hostID = DSSettingCtrl.getInstance().resetHostGUID();
        }

        /// <summary>
        /// Takes identity from a license file instead of the machine; sessionId is left unchanged.
        /// </summary>
        public void initClientInfo(PolicyLicenseFile plFile)
        {
            this.winLoginName = plFile.clientInfo.WindowLoginName;
            this.winHostName = plFile.clientInfo.WindowHostName;
            this.clientIP = plFile.clientInfo.ClientIP;
            this.clientMAC = plFile.clientInfo.ClientMac;
            this.hostID = plFile.hostID;
        }

        public CClientInfo getClientInfo()
        {
            // The host GUID sent is taken from UIMode for the current UI mode, not from the hostID
            // field.
            return new CClientInfo(winLoginName, winHostName, clientIP, clientMAC,
                mode.uimode.UIMode.getHostGUID(GUICtrl.getInstance().dsSettingCtrl.getUIMode()));
        }
    }
}
