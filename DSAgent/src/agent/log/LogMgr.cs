using System;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp.com.lanmeno.clientstub.log;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.agent.log.log;
using DSAgent.com.lanmeno.dsclient.agent.log.ctrl;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// Owns one queue controller per log kind and runs the background thread that uploads them to
    /// the server.
    /// </summary>
    public class LogMgr
    {
        public bool logDebug;
        public string serverIP;
        public int serverPort;

        /***********************************************************************
         * LOG CTRL
         ***********************************************************************/
        private IO_LogCtrl io_logCtrl;
        private ExplorerIO_LogCtrl exploer_logCtrl;
        private AD_Print_LogCtrl adp_logCtrl;
        private AD_PrintScreen_LogCtrl adps_logCtrl;
        private AD_AltPrintScreen_LogCtrl adaps_logCtrl;
        private AD_CaptureSoftware_LogCtrl adcs_logCtrl;
        private AD_CopyPaste_LogCtrl adcp_logCtrl;

        /*********************************************
         *  Current Log Setting
         *********************************************/
        public ClientEvtLogSetting logSetting;
        public GetClientEvtLogFilterAPI logFilterAPI;


        /// <summary>
        /// Not a standalone singleton; it returns the instance held by AgentMgr, so it must not be
        /// called before AgentMgr has created its logMgr.
        /// </summary>
        public static LogMgr getInstance()
        {
            return AgentMgr.getInstance().logMgr;
        }

        /**********************************************
         *  Default value
         **********************************************/
        public String init_webRoot = "DLP";
        public String init_webPath = "/servlet/SecurityFSSafeServlet";
        public String init_webUpload = "/servlet/UploadFileServlet";
        /// <summary>
        /// Default for "/" + init_webRoot + init_webPath; setLogMgrEnv rebuilds it the same way.
        /// </summary>
        public String webPath = "/DLP/servlet/SecurityFSSafeServlet";
        /// <summary>
        /// Five minutes between sync rounds unless triggerSyncLogToServer wakes the thread early.
        /// </summary>
        public long syncLogInterval = 300000; //ms


        /// <summary>
        /// Manual reset event: once set, it stays set until the worker resets it, so several
        /// triggers inside one wait collapse into a single early sync.
        /// </summary>
        private ManualResetEvent syncEvent = new ManualResetEvent(false);
        public ManualResetEvent waitCpuCancelEvent = new ManualResetEvent(false);

        public bool enableLogMgr = true;

        public string io_LogInfo = "尚未同步過";
        public DateTime io_LogInfo_SendTime = DateTime.Now;

        public string explorer_LogInfo = "尚未同步過";
        public DateTime explorer_LogInfo_SendTime = DateTime.Now;

        public LogMgr()
        {
            io_logCtrl = new IO_LogCtrl();
            exploer_logCtrl = new ExplorerIO_LogCtrl();
            adp_logCtrl = new AD_Print_LogCtrl();
            adps_logCtrl = new AD_PrintScreen_LogCtrl();
            adaps_logCtrl = new AD_AltPrintScreen_LogCtrl();
            adcs_logCtrl = new AD_CaptureSoftware_LogCtrl();
            adcp_logCtrl = new AD_CopyPaste_LogCtrl();
        }

        public void dumpLogInfo()
        {
            string txt = string.Format("{0, -20} {1}", "Log", "Info");
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, txt);

            txt = string.Format("{0, -20} {1}", "Enable", enableLogMgr);
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [true]", "啟用 Log Mgr, 會定時同步回 D-Security Server.");
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [false]", "關閉 Log Mgr.");
            DebugConsole.debug(DebugConsole.debugColor, txt);

            txt = string.Format("{0, -20} {1}", "Debug", logDebug);
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [true]", "啟用 Log Debug 模式.");
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [false]", "關閉 Log Debug 模式.");
            DebugConsole.debug(DebugConsole.debugColor, txt);

            txt = string.Format("{0, -20} {1}", "IO Log Queue", io_logCtrl.logQueue.logQueue.Count);
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "IO Log", io_LogInfo);
            DebugConsole.debug(DebugConsole.debugColor, txt);

            txt = string.Format("{0, -20} {1}", "Explorer Log Queue", exploer_logCtrl.logQueue.logQueue.Count);
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "Explorer Log", explorer_LogInfo);
            DebugConsole.debug(DebugConsole.debugColor, txt);
        }

        public void dumpLogSetting()
        {
            string txt = string.Format("{0, -20} {1}", "Log", "Setting");
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, txt);

            if (logFilterAPI == null)
            {
                txt = string.Format("{0, -20} {1}", "Log Filter", "無法由 D-Security 取得 Log Filter 相關設定.");
                DebugConsole.debug(DebugConsole.debugColor, txt);

            }
            else
            {
                if (logFilterAPI.isLogFilter)
                {
                    txt = string.Format("{0, -20} {1}", "Log Filter", "啟用 log filter 設定.");
                    DebugConsole.debug(DebugConsole.debugColor, txt);
                }
                else
                {
                    txt = string.Format("{0, -20} {1}", "Log Filter", "關閉 log filter 設定.");
                    DebugConsole.debug(DebugConsole.debugColor, txt);
                }
                txt = string.Format("{0, -20} {1}", "  [Pattern]", logFilterAPI.logFilterStr);
                DebugConsole.debug(DebugConsole.debugColor, txt);
            }

            if (logSetting == null)
            {
                txt = string.Format("{0, -20} {1}", "Log Setting", "無法由 D-Security 取得 Log Setting 相關設定.");
                DebugConsole.debug(DebugConsole.debugColor, txt);
                return;
            }

            txt = string.Format("{0, -20} {1}", "Log Setting", "列出過濾那些 IO 事件");
            DebugConsole.debug(DebugConsole.debugColor, txt);

            // Reads through getInstance() and not this.logSetting; the two are the same object
            // only when this instance is the one AgentMgr holds.
            txt = string.Format("{0, -20} {1}", "  [Create]", getInstance().logSetting.logCreateFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Close]", getInstance().logSetting.logCloseFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Write]", getInstance().logSetting.logEditFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Rename]", getInstance().logSetting.logRenameFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Open]", getInstance().logSetting.logOpenFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Print]", getInstance().logSetting.logPrintFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Delete]", getInstance().logSetting.logDeleteFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Copy]", getInstance().logSetting.logCopyFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
            txt = string.Format("{0, -20} {1}", "  [Encrypt]", getInstance().logSetting.logEncryptFile.ToString());
            DebugConsole.debug(DebugConsole.debugColor, txt);
        }

        /// <summary>
        /// Only "Enable" and "Debug" are known. Convert.ToBoolean throws FormatException for text
        /// other than true or false, and a null value gives false.
        /// </summary>
        public void setLogFlag(string name, String value)
        {
            if (name == null || name.Length == 0)
            {
                return;
            }

            if (name == "Enable")
            {
                enableLogMgr = Convert.ToBoolean(value);
                return;
            }
            if (name == "Debug")
            {
                logDebug = Convert.ToBoolean(value);
                return;
            }
            DebugConsole.debug(DebugConsole.debugColor, "log flag '" + name + "' not found, can not set to '" + value + "'.");
        }

        /// <summary>
        /// Exceptions are logged and swallowed. On failure logSetting can stay null, and the worker
        /// loop then calls this again on every round.
        /// </summary>
        public void loadClientEvtSetting()
        {
            try
            {
                GetClientEvtLogSettingAPI api = new GetClientEvtLogSettingAPI
                    (serverIP, serverPort, webPath);
                api.doPost();
                logSetting = api.logSetting;

                // The filter is fetched only once; a failed post still leaves the object assigned,
                // so it is not fetched again.
                if (logFilterAPI == null)
                {
                    logFilterAPI = new GetClientEvtLogFilterAPI(serverIP, serverPort, webPath);
                    try
                    {
                        logFilterAPI.doPost();
                    }
                    catch (Exception e2)
                    {
                        Logger.getInstance().logException(e2);
                        DebugConsole.writeException(e2);
                    }
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                Logger.getInstance().logException(e);
            }
        }


        public void setLogMgrEnv(string ip, int port, string webRoot, string webPath, string webUpload)
        {
            this.serverIP = ip;
            this.serverPort = port;

            this.init_webRoot = webRoot;
            this.init_webPath = webPath;
            this.init_webUpload = webUpload;
            // Example: webRoot "DLP" with webPath "/servlet/SecurityFSSafeServlet" gives
            // "/DLP/servlet/SecurityFSSafeServlet".
            this.webPath = "/" + this.init_webRoot + this.init_webPath;
        }

        public void startSyncLogToServer(string ip, int port, string webRoot, string webPath, string webUpload)
        {
            setLogMgrEnv(ip, port, webRoot, webPath, webUpload);

            // Both events are reset before the thread starts, so a stop from an earlier run does
            // not end the new wait at once.
            isWorker = true;
            syncEvent.Reset();
            waitCpuCancelEvent.Reset();

            // Each call starts a new thread. Calling this again without stopping first leaves two
            // workers syncing the same queues.
            System.Threading.Thread th = new System.Threading.Thread(new ThreadStart(syncLogToServer_run));
            th.Start();
        }

        /// <summary>
        /// Clears the flag and wakes both waits, so the worker leaves after its current round and
        /// does not sleep out the full interval.
        /// </summary>
        public void stopSyncLogToServer()
        {
            isWorker = false;
            syncEvent.Set();
            waitCpuCancelEvent.Set();
        }

        public void triggerSyncLogToServer()
        {
            syncEvent.Set();
        }

        private bool isWorker;

        public void syncLogToServer_run()
        {
            if (logSetting == null)
            {
                loadClientEvtSetting();
            }

            // 設計預設該久次才第一次送
            syncEvent.WaitOne(60 * 1000);

            while (isWorker)
            {
                if (logSetting == null)
                {
                    //由DS讀取log設定
                    loadClientEvtSetting();
                }

                // Nothing is sent until a server setting has loaded; entries stay queued until
                // then.
                if (logSetting != null && enableLogMgr)
                {
                    io_LogInfo_SendTime = DateTime.Now;
                    io_LogInfo = "正在同步 IO Log, 同步時間:" + io_LogInfo_SendTime.ToString();
                    io_logCtrl.syncIOLog();
                    io_LogInfo_SendTime = DateTime.Now;
                    io_LogInfo = "同步 IO Log 完成, 完成時間:" + io_LogInfo_SendTime.ToString();

                    explorer_LogInfo_SendTime = DateTime.Now;
                    explorer_LogInfo = "正在同步 Explorer Log, 同步時間:" + explorer_LogInfo_SendTime.ToString();
                    exploer_logCtrl.syncIOLog();
                    explorer_LogInfo_SendTime = DateTime.Now;
                    explorer_LogInfo = "同步 Explorer Log 完成, 完成時間:" + explorer_LogInfo_SendTime.ToString();

                    // The access-deny controllers are synced in fixed order after IO and Explorer,
                    // with no status text kept for them.
                    adp_logCtrl.syncIOLog();
                    adps_logCtrl.syncIOLog();
                    adaps_logCtrl.syncIOLog();
                    adcs_logCtrl.syncIOLog();
                    adcp_logCtrl.syncIOLog();
                }

                syncEvent.WaitOne((int)syncLogInterval);

                // The event is reset only while running, so after a stop it stays set and later
                // waits do not block.
                if (isWorker)
                {
                    syncEvent.Reset();
                }
            }
        }

        /// <summary>
        /// Queues the entry for the next sync round and also raises it at once to listeners on
        /// logEventMgr. Explorer and access-deny entries are only queued.
        /// </summary>
        public void logIo(int pid, string processName, int logType, string filename, string filename2, DateTime time)
        {
            Log_IO log = new Log_IO();
            log.pid = pid;
            log.processName = processName;
            log.logType = logType;
            log.filename = filename;
            log.filename2 = filename2;
            // Times are stored as the long returned by convertToCLongTime, the form that
            // buildLogStr writes and parseLogStr reads back.
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(time);

            io_logCtrl.log(log);
            AgentMgr.getInstance().logEventMgr.fireLogEvent(log);
        }

        public void logExploerLog(int pid, int logType, string filename, string filename2, DateTime time)
        {
            Log_ExplorerIO elog = new Log_ExplorerIO();
            elog.pid = pid;
            elog.processName = "explorer.exe";
            elog.logType = logType;
            elog.filename = filename;
            elog.filename2 = filename2;
            elog.currentTime = GUtilCtrl.getInstance().convertToCLongTime(time);

            exploer_logCtrl.log(elog);
        }

        public void log_AccessDeny_Print(int logType, LogProcessInfo info, String printer)
        {
            Log_AD_Print log = new Log_AD_Print();
            log.logType = logType;
            log.pInfo = info;
            log.printer = printer;
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);

            adp_logCtrl.log(log);
        }

        public void log_AccessDeny_PrintScreen(int logType, List<LogProcessInfo> infos)
        {
            Log_AD_PrintScreen log = new Log_AD_PrintScreen();
            log.logType = logType;
            log.pInfos = infos;
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);

            adps_logCtrl.log(log);
        }

        public void log_AccessDeny_AltPrintScreen(int logType, LogProcessInfo info)
        {
            Log_AD_AltPrintScreen log = new Log_AD_AltPrintScreen();
            log.logType = logType;
            log.pInfo = info;
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);

            adaps_logCtrl.log(log);
        }

        public void log_AccessDeny_CaptureSoftware(int logType, List<LogProcessInfo> infos, int capturePID, String captureProcessName)
        {
            Log_AD_CaptureSoftware log = new Log_AD_CaptureSoftware();
            log.logType = logType;
            log.pInfos = infos;
            log.capturePID = capturePID;
            log.captureProcessName = captureProcessName;
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);

            adcs_logCtrl.log(log);
        }

        public void log_AccessDeny_CopyPaste(int logType, LogProcessInfo srcInfo, int srcWriteToken, LogProcessInfo targetInfo, int targetWriteToken)
        {
            Log_AD_CopyPaste log = new Log_AD_CopyPaste();
            log.logType = logType;
            log.srcInfo = srcInfo;
            log.srcWriteToken = srcWriteToken;
            log.targetInfo = targetInfo;
            log.targetWriteToken = targetWriteToken;
            log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);

            adcp_logCtrl.log(log);
        }
    }
}
