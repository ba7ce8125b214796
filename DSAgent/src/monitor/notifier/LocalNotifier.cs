/*
 * Watches one local folder tree with a FileSystemWatcher and turns create, change and rename
 * notifications into FileChangeEvents for the MonitorMgr held by AgentMgr. startMonitor builds the
 * watcher once and skips network folders, and stopMonitor disposes it so a later start builds a
 * fresh one. The handlers run on the watcher's threads and drop paths that are not existing files
 * or that systemFilter rejects; deletes are ignored.
 */
using System;
using System.Threading;
using System.Collections;
using System.IO;

using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.monitor;
using DSAgent.com.lanmeno.dsclient.monitor.folder;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;

using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.monitor.notifier
{
    /// <summary>
    /// Monitor Local Folder 異動監控
    /// </summary>
    public class LocalNotifier
    {
        /// <summary>
        /// 相同檔名異動者,不送出事件。只去掉相同檔名
        /// </summary>
        public Hashtable table = new Hashtable();
        //所屬的 folder
        private Folder folder;
        //監控檔案系統實作元件
        private FileSystemWatcher watcher;

        //通知訊息的數量
        public Int32 notifyCount = 0;
        //是否有在監控檔案變動狀態
        public Boolean isNotify = false;


        public LocalNotifier(Folder f)
        {
            folder = f;
        }

        /// <summary>
        /// 啟動監聽作業
        /// </summary>
        public void startMonitor()
        {
            // checkFolderInfo runs before the isNetwork test. For a network folder no watcher is
            // made and isNotify stays false.
            folder.checkFolderInfo();
            if (this.folder.isNetwork)
            {
                return;
            }
            try
            {
                // The null test makes a repeated start a no-op while a watcher exists.
                if (watcher == null)
                {
                    watcher = new FileSystemWatcher();
                    watcher.Path = this.folder.workingPath;
                    // A 64 KB internal buffer, larger than the default, so bursts of changes
                    // across subdirectories are less likely to overflow it.
                    watcher.InternalBufferSize = 65536;
                    // Only last-write and file-name changes are reported. Created and Changed both
                    // go to OnChanged and yield a Modify event.
                    watcher.NotifyFilter = (NotifyFilters.LastWrite | NotifyFilters.FileName);

                    //都會照著filter的定義抓檔名做事件
                    watcher.Filter = folder.filer;
                    watcher.IncludeSubdirectories = true;


                    watcher.Changed += new FileSystemEventHandler(OnChanged);
                    watcher.Created += new FileSystemEventHandler(OnChanged);
                    watcher.Deleted += new FileSystemEventHandler(OnDeleted);
                    watcher.Renamed += new RenamedEventHandler(OnRenamed);


                    // Events start flowing only here, after all handlers are attached.
                    watcher.EnableRaisingEvents = true;

                    isNotify = true;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so startMonitor gives its caller no sign that
                // watching did not begin; isNotify is then left false.
                DebugConsole.writeException(e);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
        }
        /// <summary>
        /// 結束監聽作業
        /// </summary>
        public void stopMonitor()
        {
            if (watcher != null)
            {
                // Raising is switched off before Dispose, and the field is nulled so the next
                // startMonitor creates a new watcher.
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
                isNotify = false;
            }
        }

        #region Event Handle
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                FileInfo file = new FileInfo(e.FullPath);
                // FileInfo.Exists is false for directories and for files already gone, so those
                // notifications are dropped. LastAccessTime and Length are read from the file when
                // the handler runs, not taken from the notification.
                if (file.Exists)
                {
                    if (AgentMgr.getInstance().monitorMgr.systemFilter(e.FullPath)) //檢查是否為系統檔案
                    {
                        return;
                    }
                    FileChangeEvent event1 = FileChangeEvent.Make_FileChangeEvent(this.folder.workingPath,
                        e.FullPath, file.LastAccessTime, file.Length,
                        FileChangeEvent.FileChangeEventType_Modify, "", DateTime.Now);
                    AgentMgr.getInstance().monitorMgr.fireFileChangeEvent(event1);
                }
            }
            catch (Exception ee)
            {
                DebugConsole.writeException(ee);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ee);
            }

        }
        private void OnDeleted(object source, FileSystemEventArgs e)
        {
            //不處理 deleted event
            // windoes 會有 changed event 和 rename event, 不用理會 delete event.
        }
        private void OnRenamed(object source, RenamedEventArgs e)
        {
            try
            {
                FileInfo file = new FileInfo(e.FullPath);
                if (file.Exists)
                {
                    if (AgentMgr.getInstance().monitorMgr.systemFilter(e.FullPath))
                    {
                        return;
                    }
                    // Only the new path is filtered. For example, a rename of report.tmp to
                    // report.docx is queued with the old path kept, while a rename to a .tmp name
                    // is dropped.
                    FileChangeEvent event1 = FileChangeEvent.Make_FileChangeEvent(this.folder.workingPath,
                        e.FullPath, file.LastAccessTime, file.Length,
                        FileChangeEvent.FileChangeEventType_Rename, e.OldFullPath, DateTime.Now);
                    AgentMgr.getInstance().monitorMgr.fireFileChangeEvent(event1);
                }
            }
            catch (Exception ee)
            {
                DebugConsole.writeException(ee);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ee);
            }
        }
        #endregion

    }

}
