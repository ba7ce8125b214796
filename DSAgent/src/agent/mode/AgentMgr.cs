using System;
using System.Diagnostics;
using DSAgent.com.lanmeno.dsclient.agent.background;
using DSAgent.com.lanmeno.dsclient.agent.broker;
using DSAgent.com.lanmeno.dsclient.agent.deploy;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.agent.hook;
using DSAgent.com.lanmeno.dsclient.agent.log;
using DSAgent.com.lanmeno.dsclient.agent.mode.ceo;
using DSAgent.com.lanmeno.dsclient.agent.mode.current;
using DSAgent.com.lanmeno.dsclient.agent.mode.idle;
using DSAgent.com.lanmeno.dsclient.agent.mode.offline;
using DSAgent.com.lanmeno.dsclient.agent.mode.online;
using DSAgent.com.lanmeno.dsclient.agent.mode.uimode;
using DSAgent.com.lanmeno.dsclient.agent.patcher;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.process;
using DSAgent.com.lanmeno.dsclient.agent.rdp;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.sharepoint;
using DSAgent.com.lanmeno.dsclient.agent.troubleshooting;
using DSAgent.com.lanmeno.dsclient.agent.vault;
using DSAgent.com.lanmeno.dsclient.agent.watermark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2;
using DSAgent.com.lanmeno.dsclient.agent.wjip;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.filemapping;
using DSAgent.com.lanmeno.dsclient.monitor;
using DSAgent.com.lanmeno.dsclient.remote;
using DSAgent.com.lanmeno.dsclient.sharedmemory;
using DSAgent.com.lanmeno.dsclient.socket;
using DSShared.com.lanmeno.dsclient.broker;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode
{
    /// <summary>
    /// The agent's hub: one instance per process, made by factoryAgentMgr from the client mode
    /// DSUI passes. It holds every manager and starts them once the mode has its session.
    /// </summary>
    public abstract class AgentMgr
    {
        public static AgentMgr thisInstance = null;

        public static AgentMgr getInstance()
        {
            return thisInstance;
        }

        /// <summary>
        /// Builds the agent of the client mode (0 online, 1 exchange, 2 offline, 3 CEO, 5 online with licence)
        /// and hands it the rest of the start arguments.
        /// </summary>
        public static void factoryAgentMgr(int clientMode, int uiMode, string[] args)
        {
            switch (clientMode)
            {
                case 0:
                    new OnlineAM(uiMode);
                    break;
                case 1:
                    new CurrentAM(uiMode);
                    break;
                case 2:
                    new OfflineAM(uiMode);
                    break;
                case 3:
                    new CeoAM(uiMode);
                    break;
                case 5:
                    new OnlineAM_License(uiMode);
                    break;
                default:
                    throw new ArgumentException("unsupported client mode (" + clientMode + ")");
            }
            thisInstance.readArgs(args);
        }

        /// <summary>
        /// Ends the agent with the exit code DSUI reads (Global.DSAgent_Exit_Code_*). Type 1 stops
        /// the agent's managers first, for an agent that had started them.
        /// </summary>
        public static void Exit(int type, int exitCode)
        {
            Logger.getInstance().logMsg("[DSAgent] 結束 DSAgent. (type:" + type + ")(exit code:" + exitCode + ")");
            if (type == 1 && thisInstance != null)
            {
                try
                {
                    thisInstance.stopAgent();
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
            Environment.Exit(exitCode);
        }

        public GUICtrl guiCtrl;
        public DSSettingCtrl dsSettingCtrl;
        public UISettingCtrl uiSettingCtrl;
        public SessionMgr sessionMgr;
        public PolicyMgr policyMgr;
        public MonitorMgr monitorMgr;
        public VaultMgr vaultMgr;
        public SessionCtrl sessionCtrl;
        public UIMode uiMode;
        public BackGroundMgr backgroundMgr;
        public LogMgr logMgr;
        public LogEventMgr logEventMgr;
        public EventCtrl eventCtrl;
        public IdleCheckCtrl idleCheckCtrl;
        public DeployCtrl deployCtrl;
        public RegCtrl regCtrl;
        public TroubleShootingCtrl tsCtrl;
        public SocketServerMgr socketServerMgr;
        public SharedMemMgr sharedMemMgr;
        public FileMappingServerMgr fileMappingServerMgr;
        public WatermarkCtrl watermarkCtrl;
        public SWatermarkCtrl swatermarkCtrl;
        public RdpCtrl rdpCtrl;
        public ProcessMonitor2 processMonitor2;
        public LoaderMonitor loaderMonitor;
        public KBHandleThread kbHandleThread;
        public MouseHandleThread mouseHandleThread;
        public CPUUsageThread cpuThread;
        public TriggerServer backupServer;
        public TriggerServer encServer;
        public WJIPMgr wjipMgr;
        public RemoteServer remoteServer;
        public PatcherCtrl patcherCtrl;
        public WinMsgHandleThread winMsgHandleThread;

        public bool enableMsgNotify = true;
        public bool enableTriggerEnc = true;
        public bool enableTriggerBackup = true;

        protected MINOZAInterface minozaInterface;
        protected DSCoreBroker dsCoreBroker;
        protected DateTime startTime = DateTime.Now;

        protected AgentMgr(int uiModeType)
        {
            // The managers below reach the agent through getInstance() while they are built.
            thisInstance = this;

            dsSettingCtrl = new DSSettingCtrl();
            uiSettingCtrl = new UISettingCtrl(dsSettingCtrl);
            uiMode = UIMode.factoryUIMode(uiModeType);
            regCtrl = new RegCtrl();
            tsCtrl = new TroubleShootingCtrl(dsSettingCtrl);
            sessionCtrl = SessionCtrl.createSessionCtrlByDSSetting(dsSettingCtrl);
            sessionMgr = new SessionMgr();
            policyMgr = new PolicyMgr();
            eventCtrl = new EventCtrl();
            guiCtrl = new GUICtrl();
            backgroundMgr = new BackGroundMgr();
            logMgr = new LogMgr();
            logEventMgr = new LogEventMgr();
            idleCheckCtrl = new IdleCheckCtrl();
            deployCtrl = new DeployCtrl();
            monitorMgr = new MonitorMgr();
            vaultMgr = new VaultMgr();
            socketServerMgr = new SocketServerMgr();
            sharedMemMgr = new SharedMemMgr();
            fileMappingServerMgr = new FileMappingServerMgr();
            watermarkCtrl = new WatermarkCtrl();
            swatermarkCtrl = new SWatermarkCtrl();
            rdpCtrl = new RdpCtrl();
            processMonitor2 = new ProcessMonitor2();
            loaderMonitor = new LoaderMonitor();
            kbHandleThread = new KBHandleThread();
            mouseHandleThread = new MouseHandleThread();
            cpuThread = new CPUUsageThread();
            encServer = new TriggerServer(TriggerServer.Type_Encrypt);
            backupServer = new TriggerServer(TriggerServer.Type_Backup);
            remoteServer = new RemoteServer();
            patcherCtrl = new PatcherCtrl();
            winMsgHandleThread = new WinMsgHandleThread();
        }

        public abstract int getClientMode();

        public abstract void readArgs(string[] args);

        public virtual int getUIMode()
        {
            return uiMode.getUIMode();
        }

        public virtual string getDLP_IP()
        {
            return null;
        }

        public virtual int getDLP_Port()
        {
            return 0;
        }

        public virtual string getDLP_WebPath()
        {
            return dsSettingCtrl.getWebPath();
        }

        public virtual string getDLP_UploadPath()
        {
            return dsSettingCtrl.getUploadWebPath();
        }

        public virtual bool getDLP_IsSlave()
        {
            return false;
        }

        /// <summary>
        /// Starts what every mode shares, once the mode has read its session and policies.
        /// </summary>
        public virtual void startAgent()
        {
            DateTime now = DateTime.Now;
            uiSettingCtrl.UI_Sync_Time_Stamp = now.Ticks;
            uiSettingCtrl.Agent_Sync_Time_Stamp = now.Ticks;

            checkConfigFile();

            DSKernelBroker.agent_InitAgent(dsSettingCtrl, sessionMgr.privateKey);

            remoteServer.start(dsSettingCtrl.init_RemotePortStr);

            socketServerMgr.setPort(dsSettingCtrl.init_AgentPort);
            socketServerMgr.stratServer();
            fileMappingServerMgr.initFileMappingServerMgr();
            sharedMemMgr.startServer();

            winMsgHandleThread.startHandle();
            cpuThread.startThread();
            processMonitor2.startMonitor();
            encServer.startServer();
            backupServer.startServer();

            if (AgentDebugConfig.flag_EnableGlobalHook == 1)
            {
                loaderMonitor.startMonitor();
            }
            if (AgentDebugConfig.hook_DisableGlobalKBHook == 0)
            {
                startKBHook();
            }
            if (AgentDebugConfig.hook_DisableGlobalMouseHook == 0)
            {
                startMouseHook();
            }

            SharePointCtrl.getInstance();

            uiMode.startAgent();

            // ConfigList ScreenWatermarkMode 1 draws with the first engine (watermark), else the
            // second (watermark2).
            if (AgentDebugConfig.watermark_AgentEnableSW == 1)
            {
                if (ConfigListCtrl.getInstance().ScreenWatermarkMode == 1)
                    watermarkCtrl.startCtrl();
                else
                    swatermarkCtrl.startCtrl();
            }

            idleCheckCtrl.startIdleCheck();

            patcherCtrl.autoPatch();

            Logger.getInstance().logMsg("[DSAgent] DSAgent 啟動完成. (ClientMode:" + getClientMode() + ")(UIMode:" + uiMode.getUIMode() + ")");
        }

        public virtual void stopAgent()
        {
            idleCheckCtrl.stopIdleCheck();
            watermarkCtrl.stopCtrl();
            swatermarkCtrl.stopCtrl();
            uiMode.stopAgent();
            stopMouseHook();
            stopKBHook();
            loaderMonitor.stopMonitor();
            backupServer.stopServer();
            encServer.stopServer();
            processMonitor2.stopMonitor();
            cpuThread.stopThread();
            winMsgHandleThread.stopHandle();
            sharedMemMgr.stopServer();
            fileMappingServerMgr.stopFileMappingServerMgr();
            socketServerMgr.stopServer();
            DSKernelBroker.agent_StopAgent(dsSettingCtrl);
        }

        /// <summary>
        /// The UI's setting change: a new UI mode is started in place of the old one, then the mode
        /// rereads its session and policies.
        /// </summary>
        public virtual void settingChange(int uiModeType)
        {
            if (uiModeType != uiMode.getUIMode())
            {
                uiMode.stopAgent();
                uiMode = UIMode.factoryUIMode(uiModeType);
                uiMode.startAgent();
            }

            int ret = settingChangeAgent();
            if (ret != 0)
            {
                Logger.getInstance().logMsg("[DSAgent] SettingChange 失敗. (ret:" + ret + ")");
                return;
            }
            DateTime now = DateTime.Now;
            uiSettingCtrl.UI_Sync_Time_Stamp = now.Ticks;
            uiSettingCtrl.Agent_Sync_Time_Stamp = now.Ticks;
        }

        public virtual int settingChangeAgent()
        {
            checkConfigFile();
            uiMode.settingChangeAgent();
            return 0;
        }

        /// <summary>
        /// Brings the .config files and the policy applications' robot configs up to the server's
        /// copies (skipped when the mode knows no server).
        /// </summary>
        protected void checkConfigFile()
        {
            if (getDLP_IP() == null)
            {
                return;
            }
            ConfigCtrl configCtrl = new ConfigCtrl(dsSettingCtrl, getDLP_IP(), getDLP_Port(), getDLP_WebPath());
            int ret = configCtrl.checkMustExistConfigFile();
            Logger.getInstance().logMsg("[DSAgent] 檢查設定檔. (ret:" + ret + ")");
            if (policyMgr.serverPolicy != null && policyMgr.serverPolicy.Policys != null)
            {
                foreach (ClientStub_CSharp.SecurityPolicy sp in policyMgr.serverPolicy.Policys)
                {
                    if (sp.ApplicationName != null && sp.ApplicationName.StartsWith("*\\"))
                    {
                        configCtrl.checkAppRobotConfig(sp.ApplicationName.Substring(2));
                    }
                }
            }
        }

        public virtual PolicyEntry getPolicyEntryByProcess(Process p)
        {
            PolicyEntry pe = new PolicyEntry();
            pe.mode = -1;
            return pe;
        }

        public virtual PolicyEntry getScreenWatermarkPolicyEntryByProcess(Process p)
        {
            return null;
        }

        public virtual void logIo(int pid, String processName, int logType, String filename, String filename2, DateTime time)
        {
        }

        /// <summary>
        /// The agent's time in C seconds (GUtilCtrl.convertToCLongTime).
        /// </summary>
        public virtual long getCurrentTime()
        {
            return GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
        }

        /// <summary>
        /// The idle time-out in milliseconds, -1 for none.
        /// </summary>
        public virtual long getAgentTimeOut()
        {
            return sessionMgr.idleTimeOut;
        }

        public int getProcessParentPID_Cache(int pid)
        {
            return processMonitor2.cacheTable.getParentPID(pid);
        }

        public string getProcessName_Cache(int pid)
        {
            return processMonitor2.cacheTable.getProcessName(pid);
        }

        public string getProcessName_Must(int pid)
        {
            try
            {
                Process proc = Process.GetProcessById(pid);
                return GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public MINOZAInterface getMINOZAInterface()
        {
            if (minozaInterface == null)
            {
                minozaInterface = new Wjfs_MINOZAInterface();
            }
            return minozaInterface;
        }

        public DSCoreBroker getDSCoreBroker()
        {
            if (dsCoreBroker == null)
            {
                dsCoreBroker = new DSCoreBroker();
            }
            return dsCoreBroker;
        }

        public void startKBHook()
        {
            kbHandleThread.startHook();
        }

        public void stopKBHook()
        {
            kbHandleThread.stopHook();
        }

        public void startMouseHook()
        {
            mouseHandleThread.startHook();
        }

        public void stopMouseHook()
        {
            mouseHandleThread.stopHook();
        }

        public virtual void dumpFile_AgentInfo(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== DSAgent ===========================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            foreach (String line in agentInfoLines("{0, -25} {1}"))
            {
                dumpFile.dumpMsg(line);
            }
        }

        public virtual void dump_AgentState()
        {
            foreach (String line in agentInfoLines("{0, -20} {1}"))
            {
                DebugConsole.debug(DebugConsole.debugColor, line);
            }
        }

        protected String[] agentInfoLines(String format)
        {
            return new String[] {
                String.Format(format, "Agent-Version:", dsSettingCtrl.getAgentVersion()),
                String.Format(format, "Client-Mode:", getClientMode()),
                String.Format(format, "UI-Mode:", uiMode.getUIMode() + " (" + uiMode.getUIModeName() + ")"),
                String.Format(format, "Session:", sessionCtrl.getSessionName() + " (sid:" + DSShared.com.lanmeno.dsclient.sessionfile.SessionMutexUtil.sid + ")"),
                String.Format(format, "Login-Name:", sessionMgr.winLoginName),
                String.Format(format, "Server:", getDLP_IP() + ":" + getDLP_Port() + getDLP_WebPath() + (getDLP_IsSlave() ? " (slave)" : "")),
                String.Format(format, "Start-Time:", startTime.ToString()),
                String.Format(format, "Current-Time:", GUtilCtrl.getInstance().convertCToDateTime(getCurrentTime()).ToString()),
                String.Format(format, "Idle-TimeOut:", getAgentTimeOut() + " ms"),
                String.Format(format, "Policy-Process:", policyMgr.policyProcessList.Count),
            };
        }
    }
}
