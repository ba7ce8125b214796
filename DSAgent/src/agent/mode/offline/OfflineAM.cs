using System;
using System.Diagnostics;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.offline
{
    /// <summary>
    /// The offline agent: the session, policies and the allowed start/end window come from the
    /// offline licence (.plf) named on the command line, verified for this machine. OfflineThread
    /// watches the window; outside it, or with the clock set back, the agent ends.
    /// </summary>
    public class OfflineAM : AgentMgr
    {
        public PolicyLicenseFile plFile;
        public String plfFilename;
        public OfflineThread offlineThread;
        protected Thread offlineThreadInstance;

        public OfflineAM(int uiModeType)
            : base(uiModeType)
        {
        }

        public override int getClientMode()
        {
            return 2;
        }

        public override void readArgs(string[] args)
        {
            plfFilename = args[3];
            plFile = new PolicyLicenseFile(plfFilename);
        }

        public override string getDLP_IP()
        {
            return plFile.dlpIP;
        }

        public override int getDLP_Port()
        {
            return plFile.dlpPort;
        }

        public override string getDLP_WebPath()
        {
            return plFile.getWebPath();
        }

        public override string getDLP_UploadPath()
        {
            return plFile.getUploadWebPath();
        }

        /// <summary>
        /// Reads the licence and checks that it was issued for this machine; false when it can't
        /// be used.
        /// </summary>
        protected virtual bool verifyPLF()
        {
            String hostID = dsSettingCtrl.getHostGUID();
            if (hostID == null)
            {
                hostID = "";
            }
            return plFile.readFromFile(hostID, GUtilCtrl.getInstance().getWindowsHostName()) == 0;
        }

        public override void startAgent()
        {
            if (!verifyPLF())
            {
                Logger.getInstance().logMsg("[錯誤] [DSAgent] 授權檔 (" + plfFilename + ") 驗証失敗, 無法啟動 DSAgent.");
                AgentMgr.Exit(0, Global.DSAgent_Exit_Code_Parameter_Error);
                return;
            }
            if (isIllegalTime())
            {
                offlineIllegalTimeAction();
                return;
            }
            if (getCurrentTime() > plFile.endTime)
            {
                offlineTimeoutAction();
                return;
            }
            syncCurrentTime();

            sessionMgr.readSessionDataFromPLF(plFile);
            policyMgr.readPolicyEntryFromPLF(plFile);

            backgroundMgr.setBackgroundMgrEnv(plFile.dlpIP, plFile.dlpPort, plFile.webRoot, plFile.webPath, plFile.webUpload);

            base.startAgent();

            offlineThread = new OfflineThread(this);
            offlineThreadInstance = new Thread(new ThreadStart(offlineThread.run));
            offlineThreadInstance.Start();

            backgroundMgr.monitorPlf(plFile);
        }

        public override void stopAgent()
        {
            backgroundMgr.stopOfflineLicenseMgr();
            if (offlineThread != null)
            {
                offlineThread.isWork = false;
                offlineThread = null;
            }
            base.stopAgent();
        }

        public override long getAgentTimeOut()
        {
            return plFile.idleTimeOut;
        }

        /// <summary>
        /// The clock counts as tampered with when it stands before the licence's start or before
        /// the last time the agent recorded.
        /// </summary>
        public virtual bool isIllegalTime()
        {
            long now = getCurrentTime();
            if (now < plFile.startTime)
            {
                return true;
            }
            return now < regCtrl.queryCurrentTime();
        }

        /// <summary>
        /// Records the agent's time, so a clock set back later is seen by isIllegalTime.
        /// </summary>
        public void syncCurrentTime()
        {
            long now = getCurrentTime();
            if (now > regCtrl.queryCurrentTime())
            {
                regCtrl.setCurrentTime(now);
            }
        }

        public void offlineIllegalTimeAction()
        {
            Logger.getInstance().logMsg("[OfflineAM] 判斷該電腦己處於非法時間, 強制關閉 DSAgent 行程。");
            DebugConsole.debug("[OfflineAM] 判斷該電腦己處於非法時間, 強制關閉 DSAgent 行程。");
            AgentMgr.Exit(1, Global.DSAgent_Exit_Code_Illegal_Time);
        }

        public void offlineTimeoutAction()
        {
            Logger.getInstance().logMsg("[OfflineAM] 己超過離線可用時間, 強制關閉 DSAgent 行程。");
            DebugConsole.debug("[OfflineAM] 己超過離線可用時間, 強制關閉 DSAgent 行程。");
            AgentMgr.Exit(1, Global.DSAgent_Exit_Code_Expire_Offline_Time);
        }

        public override PolicyEntry getPolicyEntryByProcess(Process p)
        {
            PolicyEntry pe = new PolicyEntry();
            pe.mode = -1;
            if (policyMgr.serverPolicy != null && policyMgr.serverPolicy.Policys != null && policyMgr.serverPolicy.Policys.Length != 0)
            {
                ClientStub_CSharp.SecurityPolicy policy = policyMgr.getSecurityPolicyByParentProcess(p.Id);
                if (policy != null)
                {
                    pe.mode = getUIMode();
                    pe.policy = policy;
                }
            }
            return pe;
        }

        public override void logIo(int pid, String processName, int logType, String filename, String filename2, DateTime time)
        {
            logMgr.logIo(pid, processName, logType, filename, filename2, time);
        }

        public override void dumpFile_AgentInfo(DumpFile dumpFile)
        {
            base.dumpFile_AgentInfo(dumpFile);
            dumpFile.dumpMsg(String.Format("{0, -25} {1}", "License-File:", plfFilename));
            dumpFile.dumpMsg(String.Format("{0, -25} {1}", "License-Start:", GUtilCtrl.getInstance().convertCToDateTime(plFile.startTime)));
            dumpFile.dumpMsg(String.Format("{0, -25} {1}", "License-End:", GUtilCtrl.getInstance().convertCToDateTime(plFile.endTime)));
        }
    }
}
