using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.user;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.session
{
    /// <summary>
    /// The signed-in user's session as the agent holds it: settings, tokens, roles, the screen
    /// watermark and the private key, read from the server (or from the licence file offline), and
    /// the session licence file written for DSUI so a session can go on while the server is away.
    /// </summary>
    public class SessionMgr
    {
        public String winLoginName = "";
        public String winHostName = "";
        public String clientIP = "";
        public String clientMAC = "";
        public int sessionId = SessionMutexUtil.sid;

        public String privateKey = "";
        public UserSetting userSetting;
        public UserTokens userTokens;
        public int[] roleTokenList = new int[0];
        public String[] appPackName = new String[0];
        public bool enableScreenWatermark = false;
        public WatermarkInfo screenWatermark;
        public bool enableCheckExpireFile = true;
        public bool isAutoSyncLicense = true;
        public bool isAutoSyncConfig = true;
        public int licenseType = 1;
        public int sessionUIMode = -1;
        public long serverTime = 0;
        public List<ClientAlertRule> decryptRuleList = new List<ClientAlertRule>();
        public List<ClientAlertRule> deleteRuleList = new List<ClientAlertRule>();
        public List<ClientAlertRule> copyRuleList = new List<ClientAlertRule>();

        /// <summary>Milliseconds the session may go on while the server can't be reached.</summary>
        public long disconnectionDuration = 30 * 60000;
        /// <summary>Idle time-out in milliseconds, -1 for none.</summary>
        public long idleTimeOut = -1;

        public SessionMgr()
        {
            winHostName = GUtilCtrl.getInstance().getWindowsHostName();
            clientIP = GUtilCtrl.getInstance().getFirstIPAddress();
            clientMAC = GUtilCtrl.getInstance().getMACAddress();
            userTokens = new UserTokens();
            userTokens.WriteToken = 0;
            userSetting = new UserSetting();
            userSetting.WMInfo = new WatermarkInfo("Arial", 0, 0, 0, 0, 0, 0, 0, 0, "");
            disconnectionDuration = ConfigListCtrl.getInstance().DisconnectionDuration * 60000L;
        }

        public static SessionMgr getInstance()
        {
            return AgentMgr.getInstance().sessionMgr;
        }

        /// <summary>The write token a raw file or user token carries.</summary>
        public static int GetWriteToken(int token)
        {
            return TokenInfoUtil.getInstance().getWriteToken(token);
        }

        public int getUserWriteToken()
        {
            if (userTokens == null)
            {
                return 0;
            }
            return GetWriteToken(userTokens.WriteToken);
        }

        /// <summary>
        /// The client as the server knows it; the host ID is the one of the agent's UI mode.
        /// </summary>
        public CClientInfo getClientInfo()
        {
            return new CClientInfo(winLoginName, winHostName, clientIP, clientMAC, AgentMgr.getInstance().uiMode.getHostGUID());
        }

        /// <summary>
        /// Reads the user's session data file from the server. 0 on success, else the server's code
        /// or -1; the parsed file is handed back for the policy read.
        /// </summary>
        public int readSessionDataFromDLP(ref UserSessionDataFile sessionDataFile)
        {
            AgentMgr am = AgentMgr.getInstance();
            String ip = am.getDLP_IP();
            int port = am.getDLP_Port();
            String webPath = am.getDLP_WebPath();
            try
            {
                privateKey = ClientStub.GetPrivateKey(ip, port, webPath);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            String tmpFile = null;
            try
            {
                GetUserSessionDataAPI api = new GetUserSessionDataAPI(ip, port, webPath, getClientInfo());
                api.doPost();
                if (api.retCode != 0)
                {
                    Logger.getInstance().logMsg("[SessionMgr] GetUserSessionData 失敗. (retCode:" + api.retCode + ")");
                    return api.retCode;
                }
                tmpFile = GUtilCtrl.getInstance().getUserTmpPath(api.filename);
                ClientStub.DownloadMethodFile(ip, port, webPath, api.webRoot, api.filename, tmpFile);
                if (!File.Exists(tmpFile))
                {
                    return -1;
                }
                UserSessionDataFile file = new UserSessionDataFile();
                file.readFromFile(tmpFile);
                setSessionData(file);
                sessionDataFile = file;
                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
            finally
            {
                if (tmpFile != null && File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
            }
        }

        /// <summary>
        /// The session's screen watermark with the machine's and the user's tags filled (%IP% %MA%
        /// %HN% %WN% %UN% %N%): the policy processes' watermarks made from it fill only the file's
        /// tags, and the paint the clock's.
        /// </summary>
        protected WatermarkInfo parseScreenWatermark(WatermarkInfo info)
        {
            if (info != null && info.Text != null)
            {
                try
                {
                    new DSAgent.com.lanmeno.dsclient.agent.watermark.Parser().firstParse(ref info.Text, null);
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
            return info;
        }

        protected void setSessionData(UserSessionDataFile file)
        {
            userSetting = file.userSetting;
            userSetting.WMInfo = file.userWMInfo;
            userTokens = file.userTokens;
            roleTokenList = file.roleTokenList;
            appPackName = file.appPackName;
            enableScreenWatermark = file.canScreenWatermark;
            screenWatermark = parseScreenWatermark(file.screenWMInfo);
            enableCheckExpireFile = !userSetting.isDCCMember;
            isAutoSyncLicense = file.isAutoSyncLicense;
            isAutoSyncConfig = file.isAutoSyncConfig;
            licenseType = file.licenseType;
            idleTimeOut = file.idleTimeOut;
            sessionUIMode = file.uiMode;
            serverTime = file.serverTime;
            decryptRuleList = file.decryptRuleList;
            deleteRuleList = file.deleteRuleList;
            copyRuleList = file.copyRuleList;
        }

        /// <summary>
        /// The session of an agent started from a licence file: everything comes from the file.
        /// </summary>
        public void readSessionDataFromPLF(PolicyLicenseFile plf)
        {
            privateKey = plf.privateKey;
            userSetting = plf.userSetting;
            userTokens = plf.userTokens;
            roleTokenList = plf.roleTokenList;
            enableScreenWatermark = plf.enableScreenWatermark;
            screenWatermark = parseScreenWatermark(plf.screenWMInfo);
            enableCheckExpireFile = plf.enableCheckExpireFile;
            isAutoSyncLicense = plf.isAutoSyncLicense;
            isAutoSyncConfig = plf.isAutoSyncConfig;
            licenseType = plf.licenseType;
            idleTimeOut = plf.idleTimeOut;
            sessionUIMode = plf.uiMode;
            decryptRuleList = plf.alert_DecryptRules;
            deleteRuleList = plf.alert_DeleteRules;
            copyRuleList = plf.alert_CopyRules;
            if (plf.clientInfo != null)
            {
                winLoginName = plf.clientInfo.WindowLoginName;
            }
            if (plf.packageSetting != null)
            {
                appPackName = new String[plf.packageSetting.Count];
                for (int i = 0; i < plf.packageSetting.Count; i++)
                {
                    appPackName[i] = plf.packageSetting[i].packageName;
                }
            }
        }

        /// <summary>
        /// Writes the session licence (user setting folder, Global.SessionPolicyFile) valid from
        /// startTime to endTime (C seconds): what DSUI reads to go on with this session.
        /// </summary>
        public int writeSessionLicense(long startTime, long endTime)
        {
            AgentMgr am = AgentMgr.getInstance();
            PolicyLicenseFile plf = new PolicyLicenseFile(GUtilCtrl.getInstance().getUserSettingPath(Global.SessionPolicyFile));
            plf.dlpIP = am.getDLP_IP() == null ? "" : am.getDLP_IP();
            plf.dlpPort = am.getDLP_Port();
            plf.dlpSSLPort = am.getDLP_Port();
            plf.dlpProtocol = ClientStub.HttpProtocolStr;
            plf.webRoot = am.dsSettingCtrl.init_WebRoot;
            plf.webPath = am.dsSettingCtrl.init_WebPath;
            plf.webUpload = am.dsSettingCtrl.init_WebUpload;
            plf.startTime = startTime;
            plf.endTime = endTime;
            plf.clientInfo = getClientInfo();
            plf.hostID = plf.clientInfo.HostID;
            plf.privateKey = privateKey;
            plf.userSetting = userSetting;
            plf._userTokens = userTokens;
            if (roleTokenList == null || roleTokenList.Length == 0)
            {
                plf._roleTokenListCount = 0;
                plf._roleTokenList = null;
            }
            else
            {
                plf._roleTokenListCount = roleTokenList.Length;
                plf._roleTokenList = roleTokenList;
            }
            plf.policys = new List<SecurityPolicy>();
            if (am.policyMgr.serverPolicy != null && am.policyMgr.serverPolicy.Policys != null)
            {
                plf.policys.AddRange(am.policyMgr.serverPolicy.Policys);
            }
            plf.appHashTable = new Hashtable();
            plf.packageSetting = new List<PackageString>();
            if (appPackName != null)
            {
                foreach (String a in appPackName)
                {
                    PackageString ps = new PackageString();
                    ps.isCheck = true;
                    ps.packageName = a;
                    plf.packageSetting.Add(ps);
                }
            }
            plf.enableScreenWatermark = enableScreenWatermark;
            plf.screenWMInfo = screenWatermark;
            plf.uiMode = am.uiMode.getUIMode();
            plf.enableCheckExpireFile = enableCheckExpireFile;
            plf.isAutoSyncLicense = isAutoSyncLicense;
            plf.isAutoSyncConfig = isAutoSyncConfig;
            plf.licenseType = licenseType;
            plf.idleTimeOut = idleTimeOut;
            plf.alert_DecryptRules = decryptRuleList;
            plf.alert_DeleteRules = deleteRuleList;
            plf.alert_CopyRules = copyRuleList;
            return plf.writeToFile();
        }

        /// <summary>
        /// The session licence from now for as long as the session may go on without the server.
        /// </summary>
        public int writeSessionLicense_Default()
        {
            long now = AgentMgr.getInstance().getCurrentTime();
            return writeSessionLicense(now, now + disconnectionDuration / 1000);
        }

        /// <summary>
        /// Hands the session's private key to the agentless components (LorviTo reads ALMP01).
        /// </summary>
        public void writeSessionInfoToDSSetting(DSSettingCtrl dsSettingCtrl)
        {
            dsSettingCtrl.write_ALMP("ALMP01", privateKey == null ? "" : privateKey);
        }
    }
}
