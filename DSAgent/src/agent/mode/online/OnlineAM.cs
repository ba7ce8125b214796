/*
 * Runs the agent in online mode, where session data and policies come from a DLP server whose
 * address arrives on the command line and may later move between the configured master and slave
 * servers. readArgs fills the connection fields before startAgent uses them to read session and
 * policy data, start log syncing and background managers, and launch the network-watch thread.
 * That thread's object calls back into the keep-alive, reconnect, broken-connection and timeout
 * methods in the OnlineThread region. The keep-alive path records the server's sync stamp,
 * forwards server events to the UI process, and every randomly chosen number of checks asks the UI
 * to reload settings if its stamps are older. Both dump methods report the same network and
 * policy-check state, one to a file and one to the debug console.
 */
using System;

using DSShared.com.lanmeno.dsclient.property;
using System.Diagnostics;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSLib.com.lanmeno.dscrypt;
using System.Threading;
using D_Interface;
using DSShared.com.lanmeno.dsclient.util;
using System.Windows.Forms;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.agent.file;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSAgent.com.lanmeno.dsclient.agent.log;
using DSAgent.com.lanmeno.dsclient.agent.wjip;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.data;
using DSAgent.com.lanmeno.dsclient.debug;
using ClientStub_CSharp.com.lanmeno.clientstub.Object;
using ClientStub_CSharp.com.lanmeno.clientstub.comm.data;
using DSAgent.com.lanmeno.dsclient.agent.@event;
using ClientStub_CSharp.com.lanmeno.clientstub.offline;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.ui.dsevent;
using DSShared.com.lanmeno.dsclient.property.message;
using ClientStub_CSharp.com.lanmeno.clientstub.login;
using DSShared.com.lanmeno.dsclient.property.dslibinfo.@object;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.online
{
    /// <summary>
    /// Agent manager for online mode, sharing the connection fields below among the startup,
    /// keep-alive and reconnect paths.
    /// </summary>
    public class OnlineAM : AgentMgr
    {

        /// <summary>
        /// Returns the shared instance held by the base class; the C# cast throws
        /// InvalidCastException if that instance is not an OnlineAM, and yields null if none is
        /// set.
        /// </summary>
        public static OnlineAM getInstance()
        {
            return (OnlineAM)thisInstance;
        }
        /// <summary>
        /// The connection defaults below hold only until readArgs replaces them, and tryConnectDS
        /// or tryConnectMasterDS may change the address and slave flag again at run time.
        /// </summary>
        public bool isSlaveServer = false;
        public string connectServerIP = "127.0.0.1";
        public int connectServerPort = 8080;
        public string webPath = "/DLP/servlet/SecurityFSSafeServlet";
        public string init_webRoot = "DLP";
        public string init_webPath = "/servlet/SecurityFSSafeServlet";
        public string init_webUpload = "/servlet/UploadFileServlet";
        /// <summary>
        /// Set by startAgent and cleared by stopAgent; the dump methods treat null as network
        /// detection not running.
        /// </summary>
        public OnlineThread onlineThread = null;
        protected Thread onlineThreadInstance = null;

        protected Random rnd = null;
        /// <summary>
        /// Bounds and current target for how many keep-alive checks pass between setting-change
        /// comparisons; checkTimes counts toward policyCheckTimes.
        /// </summary>
        protected int policyCheckTimes_Min = 0;
        protected int policyCheckTimes_Max = 0;
        protected int policyCheckTimes = 0;
        public int checkTimes = 0;

        /// <summary>
        /// Creates the manager for the WJIP feature with this agent as its owner.
        /// </summary>
        public OnlineAM(int uiModeType)
            : base(uiModeType)
        {
            wjipMgr = new WJIPMgr(this);
        }

        public override int getClientMode()
        {
            return 0;
        }

        /// <summary>
        /// Expects at least six arguments: index 3 is the server IP, 4 the port, 5 the Windows
        /// login name; a shorter array throws IndexOutOfRangeException and a non-numeric port
        /// throws FormatException.
        /// </summary>
        public override void readArgs(string[] args)
        {
            connectServerIP = args[3];
            connectServerPort = Convert.ToInt32(args[4]);
            webPath = dsSettingCtrl.getWebPath();
            // The server counts as a slave whenever the settings do not identify this IP and port
            // as the master.
            isSlaveServer = !dsSettingCtrl.isMasterDLPServer(connectServerIP, connectServerPort);
            init_webRoot = dsSettingCtrl.init_WebRoot;
            init_webPath = dsSettingCtrl.init_WebPath;
            init_webUpload = dsSettingCtrl.init_WebUpload;
            sessionMgr.winLoginName = args[5];
        }


        public override string getDLP_IP()
        {
            return connectServerIP;
        }

        public override int getDLP_Port()
        {
            return connectServerPort;
        }

        public override string getDLP_WebPath()
        {
            return webPath;
        }

        /// <summary>
        /// Built from the init values, not from webPath; with the defaults it gives
        /// "/DLP/servlet/UploadFileServlet".
        /// </summary>
        public override string getDLP_UploadPath()
        {
            return "/" + init_webRoot + init_webUpload;
        }

        public override bool getDLP_IsSlave()
        {
            return isSlaveServer;
        }

        /// <summary>
        /// Appends this mode's network and policy-check state after the base class's agent
        /// information.
        /// </summary>
        public override void dumpFile_AgentInfo(DumpFile dumpFile)
        {
            base.dumpFile_AgentInfo(dumpFile);
            //---
            String line = String.Format("{0, -25} {1}", "Network-Information:", "");
            dumpFile.dumpMsg(line);
            if (onlineThread == null)
            {
                line = "無啟動斷線偵測";
                line = String.Format("  {0, -25} {1}", "OnlineThread:", line);
                dumpFile.dumpMsg(line);
            }
            else
            {
                line = String.Format("  {0, -25} {1}", "Check-Interval:", onlineThread.checkNetworkAliveDuration + " ms");
                dumpFile.dumpMsg(line);
                line = String.Format("  {0, -25} {1}", "Network-State:", onlineThread.getCheckNetworkStateString());
                dumpFile.dumpMsg(line);
                // Integer division by 60000 turns the duration into whole minutes, so 90000 prints
                // as 1.
                line = String.Format("  {0, -25} {1}", "Broken-Duration:", (sessionMgr.disconnectionDuration / 60000) + " 分");
                dumpFile.dumpMsg(line);
                // The broken, check and expire times are written only when the thread's state
                // equals 4.
                if (onlineThread.checkNetworkState == 4)
                {
                    // The thread's times are multiplied by 10000 to turn milliseconds into
                    // DateTime ticks, which are 100 ns units.
                    line = String.Format("  {0, -25} {1}", "Broken-Time:", new DateTime(onlineThread.currentTime * 10000).ToString());
                    dumpFile.dumpMsg(line);
                    line = String.Format("  {0, -25} {1}", "Check-Time:", new DateTime(onlineThread.nowTime * 10000).ToString());
                    dumpFile.dumpMsg(line);
                    line = String.Format("  {0, -25} {1}", "Expire-Time:", new DateTime(onlineThread.expireTime * 10000).ToString());
                    dumpFile.dumpMsg(line);
                    line = String.Format("  {0, -25} {1}", "Over-Time:", onlineThread.countTime + " ms");
                    dumpFile.dumpMsg(line);
                }
            }
            //---
            line = String.Format("{0, -25} {1}", "Policy-Check-Information:", "");
            dumpFile.dumpMsg(line);
            // These stamps are already in ticks, as checkIsAliveWithEvent stores DateTime.Ticks,
            // so they go to DateTime unscaled.
            long serverTS = uiSettingCtrl.Server_Sync_Time_Stamp;
            long uiTS = uiSettingCtrl.UI_Sync_Time_Stamp;
            long agentTS = uiSettingCtrl.Agent_Sync_Time_Stamp;
            line = String.Format("  {0, -25} {1}", "Server-TS:", new DateTime(serverTS));
            dumpFile.dumpMsg(line);
            line = String.Format("  {0, -25} {1}", "Agent-TS:", new DateTime(agentTS));
            dumpFile.dumpMsg(line);
            line = String.Format("  {0, -25} {1}", "UI-TS:", new DateTime(uiTS));
            dumpFile.dumpMsg(line);
            // With min 3, max 10, three checks done and a target of 7 this prints "MN[3,10],
            // CT[3/7]".
            line = String.Format("  {0, -25} {1}", "Check-Times:", "MN[" + policyCheckTimes_Min + "," + policyCheckTimes_Max + "], CT[" + checkTimes + "/" + policyCheckTimes + "]");
            dumpFile.dumpMsg(line);
        }

        /// <summary>
        /// Same report as dumpFile_AgentInfo, written to the debug console with a 20-character
        /// label column.
        /// </summary>
        public override void dump_AgentState()
        {
            base.dump_AgentState();
            //---
            String line = String.Format("{0, -20} {1}", "Network-Information:", "");
            DebugConsole.debug(DebugConsole.debugColor, line);
            if (onlineThread == null)
            {
                line = "無啟動斷線偵測";
                line = String.Format("  {0, -20} {1}", "OnlineThread:", line);
                DebugConsole.debug(DebugConsole.debugColor, line);
            }
            else
            {
                line = String.Format("  {0, -20} {1}", "Check-Interval:", onlineThread.checkNetworkAliveDuration + " ms");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("  {0, -20} {1}", "Network-State:", onlineThread.getCheckNetworkStateString());
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("  {0, -20} {1}", "Broken-Duration:", (sessionMgr.disconnectionDuration / 60000) + " 分");
                DebugConsole.debug(DebugConsole.debugColor, line);
                if (onlineThread.checkNetworkState == 4)
                {
                    line = String.Format("  {0, -20} {1}", "Broken-Time:", new DateTime(onlineThread.currentTime * 10000).ToString());
                    DebugConsole.debug(DebugConsole.debugColor, line);
                    line = String.Format("  {0, -20} {1}", "Check-Time:", new DateTime(onlineThread.nowTime * 10000).ToString());
                    DebugConsole.debug(DebugConsole.debugColor, line);
                    line = String.Format("  {0, -20} {1}", "Expire-Time:", new DateTime(onlineThread.expireTime * 10000).ToString());
                    DebugConsole.debug(DebugConsole.debugColor, line);
                    line = String.Format("  {0, -20} {1}", "Over-Time:", onlineThread.countTime + " ms");
                    DebugConsole.debug(DebugConsole.debugColor, line);
                }
            }
            //---
            line = String.Format("{0, -20} {1}", "Policy-Check-Information:", "");
            DebugConsole.debug(DebugConsole.debugColor, line);
            long serverTS = uiSettingCtrl.Server_Sync_Time_Stamp;
            long uiTS = uiSettingCtrl.UI_Sync_Time_Stamp;
            long agentTS = uiSettingCtrl.Agent_Sync_Time_Stamp;
            line = String.Format("  {0, -20} {1}", "Server-TS:", new DateTime(serverTS));
            DebugConsole.debug(DebugConsole.debugColor, line);
            line = String.Format("  {0, -20} {1}", "Agent-TS:", new DateTime(agentTS));
            DebugConsole.debug(DebugConsole.debugColor, line);
            line = String.Format("  {0, -20} {1}", "UI-TS:", new DateTime(uiTS));
            DebugConsole.debug(DebugConsole.debugColor, line);
            line = String.Format("  {0, -20} {1}", "Check-Times:", "MN[" + policyCheckTimes_Min + "," + policyCheckTimes_Max + "], CT[" + checkTimes + "/" + policyCheckTimes + "]");
            DebugConsole.debug(DebugConsole.debugColor, line);
        }

        /// <summary>
        /// Reloads session data and then the policies built from it, returning the first nonzero
        /// code, so the base step runs only when both reads succeed.
        /// </summary>
        public override int settingChangeAgent()
        {
            int ret = 0;
            UserSessionDataFile sessionDataFile = null;
            ret = sessionMgr.readSessionDataFromDLP(ref sessionDataFile);
            if (ret != 0)
            {
                return ret;
            }

            ret = policyMgr.readPolicyEntryFromDLP(sessionDataFile);
            if (ret != 0)
            {
                return ret;
            }

            ret = base.settingChangeAgent();
            if (ret != 0)
            {
                return ret;
            }

            // A failure to write the default license is logged and does not change the result.
            try
            {
                sessionMgr.writeSessionLicense_Default();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            // Restarts expiry tracking and resets the idle timer once the new settings are in
            // place.
            backgroundMgr.startExpireMgr();
            idleCheckCtrl.setIdleTimeReset();

            return 0;
        }

        /// <summary>
        /// Lets a subclass that overrides startAgent run only the base class version, skipping the
        /// online steps below.
        /// </summary>
        protected void base_startAgent()
        {
            base.startAgent();
        }

        public override void startAgent()
        {
            // Random.Next excludes its upper bound, so min 3 and max 10 give a first target from 3
            // to 9; equal bounds give that value, and min above max throws
            // ArgumentOutOfRangeException.
            policyCheckTimes_Min = ConfigListCtrl.getInstance().PolicyCheckMinTimes;
            policyCheckTimes_Max = ConfigListCtrl.getInstance().PolicyCheckMaxTimes;
            // Seeding from a new GUID's hash keeps agents started at the same moment from drawing
            // the same sequence.
            rnd = new Random(Guid.NewGuid().GetHashCode());
            policyCheckTimes = rnd.Next(policyCheckTimes_Min, policyCheckTimes_Max);

            UserSessionDataFile sessionDataFile = null;
            // Session data must be read first because the policy read takes it as input; either
            // failure logs and exits with its own code.
            if (sessionMgr.readSessionDataFromDLP(ref sessionDataFile) != 0)
            {
                Logger.getInstance().logMsg("[錯誤] [DSAgent] 接收 SessionData 失敗.");
                AgentMgr.Exit(1, -1014);
            }
            if (policyMgr.readPolicyEntryFromDLP(sessionDataFile) != 0)
            {
                Logger.getInstance().logMsg("[錯誤] [DSAgent] 接收 Policy 失敗.");
                AgentMgr.Exit(1, -1015);
            }

            // Log syncing and background managers are pointed at the server chosen by readArgs.
            logMgr.startSyncLogToServer(connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
            backgroundMgr.setBackgroundMgrEnv(connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
            try
            {
                sessionMgr.writeSessionLicense_Default();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            try
            {
                sessionMgr.writeSessionInfoToDSSetting(dsSettingCtrl);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            // The base start runs after session and policy data are loaded and before the
            // network-watch thread starts.
            base.startAgent();

            // The watch thread runs checkNetworkAlive, which drives the reconnect and
            // broken-connection methods in the OnlineThread region.
            onlineThread = new OnlineThread_AutoChangeToMaster(this);
            onlineThreadInstance = new Thread(new ThreadStart(onlineThread.checkNetworkAlive));
            onlineThreadInstance.Start();

            backgroundMgr.startExpireMgr();

            backgroundMgr.monitorPlf();
        }

        /// <summary>
        /// Lets a subclass that overrides stopAgent run only the base class version.
        /// </summary>
        protected void base_stopAgent()
        {
            base.stopAgent();
        }

        /// <summary>
        /// Stops the background managers, then the watch thread, then log syncing, and finally the
        /// base agent.
        /// </summary>
        public override void stopAgent()
        {
            backgroundMgr.stopOfflineLicenseMgr();
            backgroundMgr.stopExpireMgr();
            if (onlineThreadInstance != null)
            {
                // Join waits until the aborted thread has ended; the fields are then nulled so the
                // dump methods report detection as stopped and a later startAgent builds a fresh
                // thread.
                onlineThreadInstance.Abort();
                onlineThreadInstance.Join();
                onlineThread = null;
                onlineThreadInstance = null;
            }
            logMgr.stopSyncLogToServer();
            base.stopAgent();
        }

        /**
         * 取原則資料。
         */
        public override PolicyEntry getPolicyEntryByProcess(Process p)
        {
            // Mode -1 marks "no policy"; the caller gets an entry, never null.
            PolicyEntry returnpe = new PolicyEntry();
            returnpe.mode = -1;
            if (policyMgr.serverPolicy != null)
            {
                if ((policyMgr.serverPolicy.Policys != null) && (policyMgr.serverPolicy.Policys.Length != 0))
                {
                    // Looks up by process ID in the server policy set, used only when that set is
                    // non-empty.
                    ClientStub_CSharp.SecurityPolicy policy = policyMgr.getSecurityPolicyByParentProcess(p.Id);
                    if (policy != null)
                    {
                        returnpe.mode = getUIMode();
                        returnpe.policy = policy;
                    }
                }
            }

            // If no server policy matched and free-viewer policies are enabled, a free-viewer
            // policy is tried, given the whole Process rather than its ID.
            if ((returnpe.policy == null) && (ConfigListCtrl.getInstance().enableFreeViewerPolicy()))
            {
                ClientStub_CSharp.SecurityPolicy policy = policyMgr.getSecurityPolicyByFreeViewerByParentProcess(p);
                if (policy != null)
                {
                    returnpe.mode = getUIMode();
                    returnpe.policy = policy;
                }
            }
            return returnpe;
        }

        /// <summary>
        /// Unlike getPolicyEntryByProcess, returns null when nothing matches, so callers must check
        /// for null; a match is returned with mode 7.
        /// </summary>
        public override PolicyEntry getScreenWatermarkPolicyEntryByProcess(Process p)
        {
            PolicyEntry returnpe = new PolicyEntry();
            returnpe.mode = -1;
            if (policyMgr.swPolicy != null)
            {
                if ((policyMgr.swPolicy.Policys != null) && (policyMgr.swPolicy.Policys.Length != 0))
                {
                    ClientStub_CSharp.SecurityPolicy policy = policyMgr.getSecurityPolicyByScreenWatermarkByParentProcess(p.Id);
                    if (policy != null)
                    {
                        returnpe.mode = 7;
                        returnpe.policy = policy;
                        return returnpe;
                    }
                }
            }

            return null;
        }


        public override void logIo(int pid, String processName, int logType, String filename, String filename2, DateTime time)
        {
            logMgr.logIo(pid, processName, logType, filename, filename2, time);
        }

        public bool checkIsAlive()
        {
            return checkIsAlive(connectServerIP, connectServerPort);
        }

        public bool checkIsAliveWithEvent()
        {
            DSEvent[] dsevents = checkIsAliveWithEvent(connectServerIP, connectServerPort);
            if (dsevents == null)
            {
                return false;
            }
            fire_DSEvent(dsevents);
            fire_Policy_SettingChange();
            return true;
        }

        /// <summary>
        /// Any exception from the post, including connection failures, yields false; webPath is the
        /// current connection's path even when probing another address.
        /// </summary>
        public bool checkIsAlive(string ip, int port)
        {
            try
            {
                IsAliveAPI aliveAPI = new IsAliveAPI(ip, port, webPath);
                aliveAPI.doPost();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null on failure and an empty array when the server sends no events, so callers
        /// can tell a dead server from a quiet one.
        /// </summary>
        protected DSEvent[] checkIsAliveWithEvent(string ip, int port)
        {
            try
            {
                KeepAliveWithEvents2API aliveAPI = new KeepAliveWithEvents2API(ip, port, webPath, sessionMgr.getClientInfo(), sessionMgr.sessionId + "");
                aliveAPI.doPost();
                // The server stamp arrives in Java milliseconds, is converted to a DateTime, and
                // is stored as ticks for the comparison in fire_Policy_SettingChange.
                DateTime serverTS = GUtilCtrl.getInstance().convertJavaMiliSecondToDateTime(aliveAPI.syncSessionDataTimeStamp_JavaTime);
                AgentMgr.getInstance().uiSettingCtrl.Server_Sync_Time_Stamp = serverTS.Ticks;
                if (aliveAPI.dsEvents == null)
                {
                    return new DSEvent[] { };
                }
                return aliveAPI.dsEvents;
            }
            catch (Exception e)
            {
                // Failures are logged only when network debugging is set to 1.
                if (AgentDebugConfig.net_Debug == 1)
                {
                    Logger.getInstance().logException(e);
                }
            }
            return null;
        }

        /// <summary>
        /// Probes the configured servers in order and takes the first that answers; the first entry
        /// counts as master and any later one as slave.
        /// </summary>
        public bool tryConnectDS()
        {
            isSlaveServer = false;
            int serIdx = 0;
            // With servers A, B, C where A is down and B answers, serIdx is 1, so B becomes the
            // connection and isSlaveServer is true.
            foreach (ServerIP s in dsSettingCtrl.servers)
            {
                if (checkIsAlive(s.ip, s.port))
                {
                    connectServerIP = s.ip;
                    connectServerPort = s.port;
                    if (serIdx > 0)
                    {
                        isSlaveServer = true;
                    }
                    if (isSlaveServer)
                    {
                        // The master or slave event goes first, then the IP-change event, each
                        // carrying the new address and web paths.
                        eventCtrl.AgentMgr_Connect_To_Slave(this, connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
                    }
                    else
                    {
                        eventCtrl.AgentMgr_Connect_To_Master(this, connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
                    }
                    // 送線連線IP變更事件
                    eventCtrl.AgentMgr_ConnectIP_Change(this, connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);

                    return true;
                }
                serIdx++;
            }

            // When no server answers the address is unchanged, but isSlaveServer has already been
            // reset to false.
            return false;
        }

        public bool tryConnectMasterDS()
        {
            // Returns false without probing when the settings name no master.
            ServerIP master = dsSettingCtrl.getMasterDLPServer();
            if (master == null)
            {
                return false;
            }
            if (checkIsAlive(master.ip, master.port))
            {
                connectServerIP = master.ip;
                connectServerPort = master.port;
                isSlaveServer = false;
                eventCtrl.AgentMgr_Connect_To_Master(this, connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
                // 送線連線IP變更事件
                eventCtrl.AgentMgr_ConnectIP_Change(this, connectServerIP, connectServerPort, init_webRoot, init_webPath, init_webUpload);
                return true;
            }
            return false;
        }

        #region OnlineThread
        public virtual bool tryRegetSessionData()
        {
            return true;
        }

        public virtual void onlineThreadUpdateCountTime()
        {

        }

        /// <summary>
        /// Writes a license that stays valid for disconnectionDuration / 1000 after now, for
        /// example 1800000 giving now + 1800, then tells the UI process; a UI notification failure
        /// is only logged.
        /// </summary>
        public virtual void connectionBorken()
        {
            long now = getCurrentTime();
            long expireTime = now + sessionMgr.disconnectionDuration / 1000;
            sessionMgr.writeSessionLicense(now, expireTime);

            try
            {
                CysatoDSClient.getInstance(dsSettingCtrl.init_UIRemotePortStr).trigger_online_disconnect(sessionMgr.disconnectionDuration);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

        }

        /// <summary>
        /// Restores the default license and tells the UI process which server and role are now
        /// connected.
        /// </summary>
        public void reconnectionSuccess()
        {
            sessionMgr.writeSessionLicense_Default();

            try
            {
                CysatoDSClient.getInstance(dsSettingCtrl.init_UIRemotePortStr).trigger_online_reconnect_success(connectServerIP, connectServerPort, isSlaveServer);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            // Zeroing the agent stamp makes any positive server stamp newer, so the next
            // setting-change comparison will request a reload.
            uiSettingCtrl.Agent_Sync_Time_Stamp = 0;
        }

        /// <summary>
        /// Called once disconnection has outlasted the offline allowance; ends the process with
        /// code -1008.
        /// </summary>
        public void connectionBorkernTimeoutAction()
        {
            Logger.getInstance().logMsg("[OnlineAM]斷線超過離線可用時間，強制關閉 DSAgent 行程。");
            AgentMgr.Exit(0, -1008);
        }

        /// <summary>
        /// Copies each event's type and message into the UI-side event type and sends them in one
        /// call; an empty array sends nothing, and a null array throws inside the try and is
        /// reported on the console.
        /// </summary>
        public void fire_DSEvent(DSEvent[] events)
        {
            try
            {
                if (events.Length > 0)
                {
                    CysatoDSEvent[] wevents = new CysatoDSEvent[events.Length];
                    int idx = 0;
                    foreach (DSEvent e in events)
                    {
                        wevents[idx] = new CysatoDSEvent();
                        wevents[idx].Type = e.Type;
                        wevents[idx].Message = e.Message;
                        ++idx;
                    }

                    DebugConsole.debug("[OnlineAM] fire DSEvent to DSUI.");
                    CysatoDSClient.getInstance(dsSettingCtrl.init_UIRemotePortStr).trigger_online_fire_dsevent(wevents);
                }
            }
            catch (Exception e)
            {
                DebugConsole.debug(ConsoleColor.Red, "[錯誤] 無法通知 DSEvent 至 DSUI.");
                DebugConsole.writeException(e);
            }
        }

        /// <summary>
        /// Needs rnd, which is created in startAgent, so calling this before startAgent throws
        /// NullReferenceException.
        /// </summary>
        public void fire_Policy_SettingChange()
        {
            checkTimes++;
            // With a target of 5, the fifth call resets the count, draws a new target and compares
            // the stamps.
            if (checkTimes >= policyCheckTimes)
            {
                checkTimes = 0;
                policyCheckTimes = rnd.Next(policyCheckTimes_Min, policyCheckTimes_Max);
                long serverTS = uiSettingCtrl.Server_Sync_Time_Stamp;
                long uiTS = uiSettingCtrl.UI_Sync_Time_Stamp;
                long agentTS = uiSettingCtrl.Agent_Sync_Time_Stamp;
                // A reload is requested when the server stamp is newer than either the UI stamp or
                // the agent stamp; otherwise nothing is sent until the next target is reached.
                if (serverTS > uiTS || serverTS > agentTS)
                {
                    try
                    {
                        DebugConsole.debug("[OnlineAM] 要求 DSUI 執行 SettingChange.");
                        CysatoDSClient.getInstance(dsSettingCtrl.init_UIRemotePortStr).trigger_online_setting_change();
                    }
                    catch (Exception e)
                    {
                        DebugConsole.debug(ConsoleColor.Red, "[錯誤] 無法通知 DSEvent 至 SettingChange.");
                        DebugConsole.writeException(e);
                    }
                }
            }
        }
        #endregion
    }


}
