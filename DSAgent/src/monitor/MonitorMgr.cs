/*
 * Gates the agent's file-change monitor on two flags and routes events from file watchers to
 * folder actions. isEnableMonitorMgr comes from config or from enableMonitorMgr/disableMonitorMgr.
 * UIMode_StartMonitorMgr comes from startMonitor/stopMonitor. The queue worker runs (isMonitor
 * true) only after both flags have been set true. Watchers pass events in through systemFilter and
 * fireFileChangeEvent. The EventQueueThread worker takes them out and calls handleFileChangeEvent,
 * which first waits on the CPU check and then hands each event to the doFolderAction of its
 * Folder. removeFileChangeEvent and updateFileChangeEvent drop or reschedule a queued event, and
 * the dump and set methods read and change the flags for console diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using DSAgent.com.lanmeno.dsclient.monitor.queue;
using DSAgent.com.lanmeno.dsclient.monitor.folder;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;

using DSAgent.com.lanmeno.dsclient.debug;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.threadpool;

using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.monitor
{
    /// <summary>
    /// 啟動 client monitor 
    /// 
    /// 檢查網路環境，將 無法連線到Remote Server 列入 available list。
    /// 當網路環境恢復時，會清除無法連線名單。
    /// 當 條件 UIMode_StartMonitorMgr = true and  isEnableMonitorMgr = true 時啟動 QueueMgr 及 EventNotifyCtrl。
    /// 當條件不符合時(UIMode_StartMonitorMgr = false or isEnableMonitorMgr = false)關閉 QueueMgr。
    /// </summary>
    public class MonitorMgr
    {
        /**
         * client monitor 啟用或關閉
         */
        public bool isEnableMonitorMgr = false;

        /// <summary>
        /// 啟動 client monitor 開關
        /// </summary>
        private bool UIMode_StartMonitorMgr = false;


        /**
         * client monitor 對應的 folder 目錄
         */
        private FolderContainer folderContainer = null;

        /// <summary>
        /// client monitor 對應的 event 處理 queue 管理
        /// </summary>
        private EventQueueCtrl eventQueueCtrl = null;

        /// <summary>
        /// client monitor 執行 fodler action 時的 thread 管理
        /// </summary>
        public ThreadPoolCtrl threadPool = null;
        /// <summary>
        /// client monitor 是否已啟動
        /// </summary>
        private bool isMonitor = false;

        /// <summary>
        /// Returns the instance held by AgentMgr rather than a static field; LocalNotifier and
        /// EventQueueThread also reach the manager through AgentMgr.getInstance().monitorMgr, so a
        /// MonitorMgr built elsewhere gets none of their calls.
        /// </summary>
        public static MonitorMgr getInstance()
        {
            return AgentMgr.getInstance().monitorMgr;
        }

        /// <summary>
        /// Reset when monitoring starts and Set as the last step of a stop. handleFileChangeEvent
        /// passes it to cpuThread.waitForCPULow as the cancel handle, and the isMonitor check that
        /// follows drops the event if a stop happened during that wait.
        /// </summary>
        private System.Threading.ManualResetEvent waitCpuCancelEvent = new ManualResetEvent(false);


        /// <summary>
        /// Only reads the config trigger and builds the pool, folder container and queue
        /// controller. Nothing starts here, because starting also needs startMonitor (or
        /// enableMonitorMgr after it).
        /// </summary>
        public MonitorMgr()
        {
            //檢查是否啟用 client monitor
            //當值為 true 時，啟用 ClientMonitor
            isEnableMonitorMgr = ConfigListCtrl.getInstance().isTriggerClientMonitor();

            //創建一個 thread 由 threadPool 去管理，創建和銷毀。
            threadPool = new ThreadPoolCtrl(MonitorConfig.FolderActionThreadPool);

            //建立 folder container
            folderContainer = new FolderContainer();
            //建立 event queue 管理
            eventQueueCtrl = new EventQueueCtrl();

        }


        /// <summary>
        /// 啟動 client monitor 
        /// </summary>
        public void enableMonitorMgr()
        {
            // The enable flag is set even when the UI switch is off, so a later startMonitor finds
            // it true and starts the monitor then.
            isEnableMonitorMgr = true;
            //只有 entablemonitormgr 和 startmonitormgr 所有條件都為 true，才啟用 client monitor.
            if (UIMode_StartMonitorMgr)
            {
                // Folder availability is reloaded before the queue starts, so the folder container
                // is refreshed before the new worker begins taking events.
                DebugConsole.debug(DebugConsole.debugColor, "[MonitorMgr] 啟用 Client-Monitor 中...");
                //檢查目錄的可用性， 讀取 available list
                self_loadAvailableList();
                //啟動 client monitor
                self_startMonitor();
                DebugConsole.debug(DebugConsole.debugColor, "[MonitorMgr] 啟用 Client-Monitor 完成.");
            }
        }

        /// <summary>
        /// 關閉 client monitor
        /// </summary>
        public void disableMonitorMgr()
        {
            // Stops regardless of UIMode_StartMonitorMgr and leaves that flag unchanged, so a
            // following enableMonitorMgr restarts the monitor if the UI had started it.
            isEnableMonitorMgr = false;
            DebugConsole.debug(DebugConsole.debugColor, "[MonitorMgr] 關閉 Client-Monitor 中...");
            self_stopMonitor();
            DebugConsole.debug(DebugConsole.debugColor, "[MonitorMgr] 關閉 Client-Monitor 完成.");
        }

        #region 檢查是否不收集 File Change Event. (1)

        /// <summary>
        /// Returns true for paths whose events must be ignored: null or empty names, anything under
        /// a .wnjbk directory, and the extensions listed below. Matching uses the lowercased full
        /// path. For example, C:\Data\Setup.DLL becomes c:\data\setup.dll, ends with .dll and is
        /// filtered, while C:\Data\report.docx passes and returns false.
        /// </summary>
        public bool systemFilter(String filename)
        {
            if (filename == null || filename.Length == 0)
            {
                return true;
            }
            // The directory test looks for a backslash followed by .wnjbk anywhere in the path, so
            // it also matches names that merely start that way, such as a .wnjbkx folder.
            String filename_lower = filename.ToLower();
            //不處理 wnjbk 目錄的 event
            if (filename_lower.IndexOf("\\.wnjbk") != -1)
            {
                return true;
            }

            //不處理 .wnjbak 檔案
            if (filename_lower.EndsWith(".wnjbak")
                || filename_lower.EndsWith(".src")
                || filename_lower.EndsWith(".tmp")
                || filename_lower.EndsWith(".wnjlock")
                || filename_lower.EndsWith(".wnjlck")
                || filename_lower.EndsWith(".wnjtmp")
                || filename_lower.EndsWith(".wnjtmp2")
                || filename_lower.EndsWith(".wnjattr")
                || filename_lower.EndsWith(".jlock")
                || filename_lower.EndsWith(".enc")
                || filename_lower.EndsWith(".dec")
                || filename_lower.EndsWith(".fv_decrypt_file")
                || filename_lower.EndsWith(".exe")
                || filename_lower.EndsWith(".com")
                || filename_lower.EndsWith(".dll")

                )
            {
                return true;
            }
            return false;
        }

        #endregion

        #region dump 設定參數值 (2)
        /// <summary>
        /// Writes the flag table and then, after a blank line, the folder container's own dump into
        /// the same DumpFile.
        /// </summary>
        public void dumpFile(DumpFile dumpFile)
        {
            dumpFile_ClientMonitor_Flag(dumpFile);
            dumpFile.dumpMsg("");
            folderContainer.dumpFile(dumpFile);
        }
        public void dumpFile_ClientMonitor_Flag(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Client Monitor - Flag =============================================////");
            dumpFile.dumpMsg("////======================================================================////");
            String msg = String.Format("{0, -20} {1}", "Flag", "Value");
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -20} {1}", "====================", "===================================");
            dumpFile.dumpMsg(msg);

            // State reports enabled only when both the enable flag and the running flag are true;
            // Enable alone can be true while the UI switch keeps the monitor stopped.
            if (isEnableMonitorMgr && isMonitor)
            {
                msg = String.Format("{0, -20} {1}", "State", "目前有啟用 Client-Monitor.");
                dumpFile.dumpMsg(msg);
            }
            else
            {
                msg = String.Format("{0, -20} {1}", "State", "目前為關閉 Client-Monitor.");
                dumpFile.dumpMsg(msg);
            }
            msg = String.Format("{0, -20} {1}", "Enable", isEnableMonitorMgr.ToString());
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -20} {1}", "    [true]", "啟用 Client Montior.");
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -20} {1}", "    [false]", "停用 Client Monitor.");
            dumpFile.dumpMsg(msg);

            // The trigger is re-read from ConfigListCtrl at dump time, so it shows the config
            // value and can differ from Enable after setMonitorFalg or enableMonitorMgr has
            // changed the flag.
            if (ConfigListCtrl.getInstance().isTriggerClientMonitor())
            {
                msg = String.Format("{0, -20} {1}", "TriggerClientMonitor", "1, ConfigList.ini 設定啟動 ClientMonigor.");
                dumpFile.dumpMsg(msg);
            }
            else
            {
                msg = String.Format("{0, -20} {1}", "TriggerClientMonitor", "0, ConfigList.ini 設定關閉 ClientMonigor.");
                dumpFile.dumpMsg(msg);
            }

            msg = String.Format("{0, -20} {1}", "Start-Monitor", isMonitor.ToString());
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -20} {1}", "LogLevel", AgentDebugConfig.monitor_FolderActionLogLevel);
            dumpFile.dumpMsg(msg);

        }


        /// <summary>
        /// 輸出參數值。
        ///    Flag       Value
        ///    ========== ==
        ///    目前啟用或關閉
        ///    ENABLE     (True) - 啟用 ClientMonitor.  (False) - 關閉 ClientMonitor.
        ///    LOG_LEVEL  全部-全部。 (1) Critical - 僅記錄最關鍵訊。 (2) High - 關鍵資訊。 (3) Normal - 一般訊息。 (4) ALL - 全部訊息, 最大量訊息。
        /// </summary>
        public void dumpMonitorFlag()
        {
            // Builds the same rows as dumpFile_ClientMonitor_Flag but writes them to the debug
            // console instead of a DumpFile.
            String msg = String.Format("{0, -20} {1}", "Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            if (isEnableMonitorMgr && isMonitor)
            {
                msg = String.Format("{0, -20} {1}", "State", "目前有啟用 Client-Monitor.");
                DebugConsole.debug(DebugConsole.debugColor, msg);
            }
            else
            {
                msg = String.Format("{0, -20} {1}", "State", "目前為關閉 Client-Monitor.");
                DebugConsole.debug(DebugConsole.debugColor, msg);
            }
            msg = String.Format("{0, -20} {1}", "Enable", isEnableMonitorMgr.ToString());
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -20} {1}", "    [true]", "啟用 Client Montior.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -20} {1}", "    [false]", "停用 Client Monitor.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            if (ConfigListCtrl.getInstance().isTriggerClientMonitor())
            {
                msg = String.Format("{0, -20} {1}", "TriggerClientMonitor", "1, ConfigList.ini 設定啟動 ClientMonigor.");
                DebugConsole.debug(DebugConsole.debugColor, msg);
            }
            else
            {
                msg = String.Format("{0, -20} {1}", "TriggerClientMonitor", "0, ConfigList.ini 設定關閉 ClientMonigor.");
                DebugConsole.debug(DebugConsole.debugColor, msg);
            }
            msg = String.Format("{0, -20} {1}", "Start-Monitor", isMonitor.ToString());
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -20} {1}", "LogLevel", AgentDebugConfig.monitor_FolderActionLogLevel);
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }
        /// <summary>
        /// 設定參數名稱和值
        /// </summary>
        /// <param name="name">參數名稱</param>
        /// <param name="value">參數值</param>
        public void setMonitorFalg(String name, String value)
        {
            // Names are matched exactly and case-sensitively, so only Enable and LogLevel are
            // recognised. Any other name is logged and ignored without the success message.
            if (name == null || name.Length == 0)
            {
                return;
            }
            if (name == "Enable")
            {
                // Convert.ToBoolean accepts True or False in any letter case; other text such as 1
                // or yes throws FormatException, which propagates to the caller. Enable true goes
                // through enableMonitorMgr, so monitoring starts only if the UI switch is on.
                if (Convert.ToBoolean(value))
                {
                    enableMonitorMgr();
                }
                else
                {
                    disableMonitorMgr();
                }

            }
            else if (name == "LogLevel")
            {
                // Convert.ToInt32 throws FormatException or OverflowException for non-numeric or
                // out-of-range text, and no range check is made on the level.
                AgentDebugConfig.monitor_FolderActionLogLevel = Convert.ToInt32(value);
            }
            else
            {
                DebugConsole.debug(DebugConsole.debugColor, "monitor Flag '"+name+"' not found, can not set to '"+value+"'.");
                return;
            }
            DebugConsole.debug(DebugConsole.debugColor, "set flag '"+name+"' to value '"+value+"'.");
        }

        #endregion

        #region dump 參數資訊. 包括 Folder (3-1)

        /// <summary>
        /// dump 現正監視的目錄資訊, 包括 0.名稱、 1.是否有實際目錄存在 2.屬於 network/local 3.若為網路目錄，主機名稱自已經連線沒?
        /// </summary>
        public void dumpFolder()
        {
            // These dumps check only the enable flag, so they still print folder and queue data
            // while the UI switch keeps the monitor stopped.
            if (!isEnableMonitorMgr)
            {
                DebugConsole.debug(DebugConsole.debugColor, "目前沒有啟用 ClientMonitor.");
                return;
            }
            folderContainer.dumpFolder();
        }
        /// <summary>
        /// dump 現正監視的目錄被異動時的執行狀態，包括 0.執行目錄範圍過大 1.發生 I/O 讀寫錯誤 2.執行複製檔案時 I/O 發生問題。
        /// 當 localCacheFile 及 compareCacheFile 目錄已正常運作時, 此項都會為 0.
        /// </summary>
        public void dumpFolder_State()
        {
            if (!isEnableMonitorMgr)
            {
                DebugConsole.debug(DebugConsole.debugColor, "目前沒有啟用 ClientMonitor.");
                return;
            }
            folderContainer.dumpFolder_State();
        }
        #endregion


        #region dump Event Queue (3-2)

        public void dumpQueue()
        {
            if (!isEnableMonitorMgr)
            {
                DebugConsole.debug(DebugConsole.debugColor, "目前沒有啟用 ClientMonitor.");
                return;
            }
            // Reads eventQueueCtrl.eventQueue at call time. startHandleQueue swaps in a new queue
            // on each start, so this shows the current run's queue.
            eventQueueCtrl.eventQueue.dumpQueue();
        }

        #endregion




        /// <summary>
        /// private function 檢查目錄可用性，並將可用的目錄列入 available list.
        /// </summary>
        public void loadAvailableList()
        {
            // Public entry guarded by the enable flag. self_loadAvailableList is the unguarded
            // form, used by enableMonitorMgr, which has just set that flag itself.
            if (!isEnableMonitorMgr)
            {
                DebugConsole.debug("[MonitorMgr] 未啟用 ClientMonitor, 不執行 load Available List.");
                return;
            }
            self_loadAvailableList();
        }
        protected void self_loadAvailableList()
        {
            folderContainer.loadAvailableList();
        }


        /// <summary>
        /// public function. 啟動 client monitor.
        /// </summary>
        public void startMonitor()
        {
            // The UI switch is recorded before the enable check, so a start requested while
            // disabled is remembered and carried out by a later enableMonitorMgr.
            UIMode_StartMonitorMgr = true;
            if(!isEnableMonitorMgr){
                return;
            }
            //先檢查可用的 folder 目錄，有沒有 network 不能連上的恢復過來，或 local 有異常恢復的 ..etc
            loadAvailableList();
            self_startMonitor();
        }
        /// <summary>
        /// private function. 啟動 client monitor
        /// </summary>
        protected void self_startMonitor()
        {
            // isMonitor makes a repeated start a no-op. On a real start the cancel event is reset
            // before the queue worker exists, so the Set from the previous stop does not cancel
            // the new worker's CPU waits.
            if (!isMonitor)
            {
                isMonitor = true;
                waitCpuCancelEvent.Reset();
                //啟動 event queue 及 thread
                eventQueueCtrl.startHandleQueue();
            }
        }

        /// <summary>
        /// public function. 關閉 client monitor
        /// </summary>
        public void stopMonitor()
        {
            // Clears the UI switch even when disabled, so a later enableMonitorMgr leaves the
            // monitor stopped until startMonitor is called again.
            UIMode_StartMonitorMgr = false;
            if(!isEnableMonitorMgr){
                return;
            }
            self_stopMonitor();
        }
        protected void self_stopMonitor()
        {
            // Teardown order: close the queue so its worker wakes with null and exits, close the
            // folder container, call threadPool.joinThread, clear the queue's data, and only then
            // Set the cancel event. Repeated stops are no-ops because isMonitor is already false.
            if (isMonitor)
            {
                isMonitor = false;
                //關閉 event queue 及 thread
                eventQueueCtrl.stopHandleQueue();
                folderContainer.closeContainer();
                threadPool.joinThread();
                eventQueueCtrl.releaseQueue();
                waitCpuCancelEvent.Set();
            }
        }


        #region event 動作 add remove update queue

        /// <summary>
        /// event notify. 加入 event 到 event queue
        /// </summary>
        /// <param name="fcEvent"></param>
        public void fireFileChangeEvent(FileChangeEvent fcEvent)
        {
            // Checks only the enable flag, not isMonitor. addEvent itself drops a second event for
            // a file name that is already queued.
            if (!isEnableMonitorMgr){
                return;
            }
            eventQueueCtrl.eventQueue.addEvent(fcEvent);
        }

        /// <summary>
        /// thread 從 event queue 取出 event 並 fire event
        /// </summary>
        /// <param name="fcEvent"></param>
        public void handleFileChangeEvent(FileChangeEvent fcEvent)
        {
            // Runs on the EventQueueThread worker. It first calls cpuThread.waitForCPULow with the
            // cancel event and the configured wait and interval, then re-checks isMonitor so that
            // an event taken just before a stop is not acted on.
            if (!isEnableMonitorMgr){
                return;
            }
            //等待 CPU time < CPU_Work_Work 才進行 folder action.
            AgentMgr.getInstance().cpuThread.waitForCPULow(
                waitCpuCancelEvent,
                MonitorConfig.EventQueueCtrl_WaitForLookupQueueWithCUPIdle,
                MonitorConfig.EventQueueCtrl_WaitForLookupQueueWithCUPIdle_Interval);

            //是否已結束 client monitor ?
            if (!isMonitor)
            {
                return;
            }

            //查詢對應的 folder 物件
            Folder folder = folderContainer.getFolerByFilename(fcEvent.fileName);
            // An event whose path maps to no Folder is logged and returned from; it is not removed
            // from the queue here.
            if (folder == null)
            {
                DebugConsole.debug("[MonitorMgr] can not find the folder to do this event.(" + fcEvent.fileName + ")");
                return;
            }

            // The folder action runs synchronously on the worker thread, so the next queued event
            // is not taken until it returns.
            folder.doFolderAction(fcEvent);
        }


        /// <summary>
        /// 將 event queue 初始化，移除 event
        /// </summary>
        /// <param name="fcEvent"></param>
        public void removeFileChangeEvent(FileChangeEvent fcEvent)
        {
            if (!isEnableMonitorMgr){
                return;
            }
            // Removing frees the file name in the queue's map, so the next change to that file can
            // be queued again.
            eventQueueCtrl.eventQueue.removeEvent(fcEvent);
        }


        /// <summary>
        /// 修改 event 的 lastmodifydate 以便能再重為動作
        /// </summary>
        /// <param name="fcEvent"></param>
        public void updateFileChangeEvent(FileChangeEvent fcEvent)
        {
            if (!isEnableMonitorMgr){
                return;
            }
            // Reschedules the event by its checkTime and resets it to Init; if the event object is
            // no longer queued, it is added as a new event.
            eventQueueCtrl.eventQueue.updateEvent(fcEvent);
        }

        #endregion


    }

}
