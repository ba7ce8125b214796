using System;
using System.Threading;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.online
{
    /// <summary>
    /// The online agent that logged in with a licence file: the session and policies come from
    /// the licence (verified for this machine), the server it names is watched as online mode
    /// does, and the licence is refreshed from it while connected.
    /// </summary>
    public class OnlineAM_License : OnlineAM
    {
        public PolicyLicenseFile plFile;
        public String plfFilename;

        public OnlineAM_License(int uiModeType)
            : base(uiModeType)
        {
        }

        public override int getClientMode()
        {
            return 5;
        }

        public override void readArgs(string[] args)
        {
            plfFilename = args[3];
            plFile = new PolicyLicenseFile(plfFilename);
            webPath = dsSettingCtrl.getWebPath();
            init_webRoot = dsSettingCtrl.init_WebRoot;
            init_webPath = dsSettingCtrl.init_WebPath;
            init_webUpload = dsSettingCtrl.init_WebUpload;
        }

        public override void startAgent()
        {
            String hostID = dsSettingCtrl.getHostGUID();
            if (plFile.readFromFile(hostID == null ? "" : hostID, GUtilCtrl.getInstance().getWindowsHostName()) != 0)
            {
                Logger.getInstance().logMsg("[錯誤] [DSAgent] 授權檔 (" + plfFilename + ") 驗証失敗, 無法啟動 DSAgent.");
                AgentMgr.Exit(0, Global.DSAgent_Exit_Code_Parameter_Error);
                return;
            }
            connectServerIP = plFile.dlpIP;
            connectServerPort = plFile.dlpPort;
            webPath = plFile.getWebPath();
            init_webRoot = plFile.webRoot;
            init_webPath = plFile.webPath;
            init_webUpload = plFile.webUpload;
            isSlaveServer = !dsSettingCtrl.isMasterDLPServer(connectServerIP, connectServerPort);

            policyCheckTimes_Min = DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().PolicyCheckMinTimes;
            policyCheckTimes_Max = DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().PolicyCheckMaxTimes;
            rnd = new Random(Guid.NewGuid().GetHashCode());
            policyCheckTimes = rnd.Next(policyCheckTimes_Min, policyCheckTimes_Max);

            sessionMgr.readSessionDataFromPLF(plFile);
            policyMgr.readPolicyEntryFromPLF(plFile);

            logMgr.startSyncLogToServer(connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
            backgroundMgr.setBackgroundMgrEnv(connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);

            base_startAgent();

            onlineThread = new OnlineThread_AutoChangeToMaster(this);
            onlineThreadInstance = new Thread(new ThreadStart(onlineThread.checkNetworkAlive));
            onlineThreadInstance.Start();

            backgroundMgr.startExpireMgr();
            backgroundMgr.monitorPlf(plFile);
        }

        public override long getAgentTimeOut()
        {
            return plFile.idleTimeOut;
        }
    }
}
