/*
 * Records file copies, deletes, renames and moves as pipe-separated audit lines, and asks the
 * policy broker whether bulk copy or delete may proceed. OnCopyFile, OnDeletePath and OnRenamePath
 * classify each operation, skip .lnk and .wnjbk paths, and hand off to Log or LogDir. Those build
 * a five-field line: process id, type code, source, destination and timestamp. Lines go to the
 * QueuedLogger singleton, whose thread appends queued lines to a file every five seconds, while
 * SystemLog lines are flushed at once. A move into the recycle bin is logged as a delete, and a
 * moved folder is walked entry by entry.
 */
using System;
using MINOZA;
using MINOZA.Core;
using LorviTo.Utils;
using System.Collections.Generic;
using LorviTo.Tools;
using LorviTo.OverlayIcon;
using LorviTo.ContextMenu;

namespace LorviTo.FileOP
{
    public class FileLog
    {
        /// <summary>
        /// Cached process handle whose Id is the first field of each log line; it is created lazily
        /// on first access, with no locking.
        /// </summary>
        private static System.Diagnostics.Process mCurrentProcess = null;
        private static System.Diagnostics.Process CurrentProcess
        {
            get
            {
                if (mCurrentProcess == null)
                {
                    mCurrentProcess = System.Diagnostics.Process.GetCurrentProcess();
                }
                return mCurrentProcess;
            }
        }

        /// <summary>
        /// Type codes for the second log field; LogDir adds 128 to them, and Log adds 0x100 when
        /// the target's payload type is negative.
        /// </summary>
        public const int LOG_TYPE_RENAME = 5;
        public const int LOG_TYPE_DELETE = 8;
        public const int LOG_TYPE_COPY = 9;

        /// <summary>
        /// Type codes for SystemLog lines that carry the broker's alert text from CanMassAction or
        /// DeleteDir.
        /// </summary>
        public const int ALERT_COPY = 0x00010001;
        public const int ALERT_DELETE = 0x00010002;

        private const string RECYCLE_BIN = "RecycleBin";
        /// <summary>
        /// Matched after the drive letter is dropped and the path is uppercased, e.g.
        /// "c:\$Recycle.Bin\x" becomes ":\$RECYCLE.BIN\X", which starts with the second prefix.
        /// </summary>
        static string[] RecyclePrefixs = new string[] { ":\\RECYCLER\\", ":\\$RECYCLE.BIN\\" };

        private class LogQueue
        {
            private List<string> mLogs = new List<string>();

            private System.Threading.Thread mThread;

            public void WriteLogRun()
            {

            }

            /// <summary>
            /// Appends the line to mLogs and starts a new thread on WriteLogRun when there is none
            /// yet or the last one has ended; any exception is sent to the debug log.
            /// </summary>
            public void Add(string log)
            {
                try
                {
                    mLogs.Add(log);
                    if (mThread == null || !(mThread.IsAlive))
                    {
                        mThread = new System.Threading.Thread(WriteLogRun);
                        mThread.Start();
                    }
                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }
            }
        }
        static string[] mOutOfPolicyArea = null;
        /// <summary>
        /// Read once from the explorer property "OutOfPolicyArea" and split on '|'. A missing
        /// property gives an empty array, so IsOutOfPolicyArea then returns false for every name.
        /// </summary>
        public static string[] OutOfPolicyArea
        {
            get
            {
                if (mOutOfPolicyArea == null)
                {
                    string str = DSRuntime.ReadExplorerProps("OutOfPolicyArea");
                    if (str == null)
                    {
                        mOutOfPolicyArea = new string[0];
                    }
                    else
                    {
                        mOutOfPolicyArea = str.Split('|');
                    }
                }
                return mOutOfPolicyArea;
            }
        }
        /// <summary>
        /// Case-sensitive prefix test against each area, e.g. area "D:\Temp" matches
        /// "D:\Temp\a.txt" and also "D:\TempOld\b.txt", but not "d:\temp\a.txt".
        /// </summary>
        public static bool IsOutOfPolicyArea(string filename)
        {
            foreach (string area in OutOfPolicyArea)
            {
                if (filename.StartsWith(area))
                {
                    return true;
                }
            }
            return false;
        }

        static string mPrivateKey = null;
        /// <summary>
        /// Fetched from the client stub server on first use and logged only as obtained or null;
        /// because the cache test is on null, a null result is fetched again on the next access.
        /// </summary>
        static string PrivateKey
        {
            get
            {
                if (mPrivateKey == null)
                {
                    mPrivateKey = ClientStub_CSharp.ClientStub.GetPrivateKey(DSRuntime.DSServerIP, DSRuntime.DSServerPort, DSRuntime.ClientStubServlet);
                    DebugMgr.Info("GetPrivateKey()=" + (mPrivateKey != null ? "<obtained>" : "null"));
                }
                return mPrivateKey;
            }
        }

        /// <summary>
        /// Returns false only when the broker refuses, after showing a message box; any alert text
        /// is logged through SystemLog before the decision is checked. Action 3 consults the delete
        /// quota only when dst is in the recycle bin, and every other case returns true with no
        /// broker call.
        /// </summary>
        public static bool CanMassAction(int action, string src, string dst)
        {
            string alert = null;
            if (action == 1)
            { // copy
                bool allow = D_InterfaceBroker.DS_CanMassCopyFiles(ref alert);
                if (alert != null)
                {
                    SystemLog(ALERT_COPY, alert);
                }

                if (!allow)
                {
                    DebugMgr.Warning("已達複製檔案上限。\n請稍後再試，或洽系統管理員。");
                    DSMessageBox.Show(ObleviaFileOperationProgressSinkLang.AlertMassCopyFiles,
                        DSRuntime.ProductName);
                    return false;
                }
            }
            else if (action == 2)
            { // delete
                bool allow = D_InterfaceBroker.DS_CanMassDeleteFiles(ref alert);
                if (alert != null)
                {
                    SystemLog(ALERT_DELETE, alert);
                }

                if (!allow)
                {
                    DebugMgr.Warning("已達刪除檔案上限。\n請稍後再試，或洽系統管理員。");
                    DSMessageBox.Show(ObleviaFileOperationProgressSinkLang.AlertMassDeleteFiles,
                        DSRuntime.ProductName);
                    return false;
                }
            }
            else if (action == 3 &&
                IsRecyclePrefix(dst))
            { // move to recycle bin
                bool allow = D_InterfaceBroker.DS_CanMassDeleteFiles(ref alert);
                if (alert != null)
                {
                    SystemLog(ALERT_DELETE, alert);
                }

                if (!allow)
                {
                    DebugMgr.Warning("已達刪除檔案上限。\n請稍後再試，或洽系統管理員。");
                    DSMessageBox.Show(ObleviaFileOperationProgressSinkLang.AlertMassDeleteFiles,
                        DSRuntime.ProductName);
                    return false;
                }
            }
            return true;
        }

        public static bool OnCopyFile(string src, string dst)
        {
            try
            {
                // Identical source and destination are treated as a no-op and not logged.
                if (src == dst)
                {
                    DebugMgr.Trace("[OnCopyFile]WinXP && src==dst");
                    return true;
                }
                DebugMgr.Info("[複製檔案]src={0}, dst={1}", src, dst);
                Log(LOG_TYPE_COPY, src, dst);

                if (!DSRuntime.IsFixedDisk(dst))
                {
                    DebugMgr.Trace("非本地磁碟機，沒有FileSystemWatcher協助，故需要從這裡觸發一下Refresh Icon.");
                    FileChangeListener.GetInstance().RefreshIconQueue(dst);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
            // Returns true on every path, including when logging throws.
            return true;
        }

        public static bool OnDeletePath(string src, bool is_dir)
        {
            try
            {
                // Shortcut files are neither logged nor checked. Directories go through LogDir,
                // which has no existence check; files go through Log, which skips targets that no
                // longer exist.
                if (System.IO.Path.GetExtension(src).ToLower() == ".lnk")
                {
                    return true;
                }
                if (is_dir)
                {
                    DebugMgr.Info("[刪除目錄]src={0}", src);
                    LogDir(LOG_TYPE_DELETE, src, null);
                }
                else
                {
                    DebugMgr.Info("[刪除檔案]src={0}", src);
                    Log(LOG_TYPE_DELETE, src, null);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
            return true;
        }

        private static bool IsRecyclePrefix(string path)
        {
            if (path == null)
            {
                return false;
            }
            // Substring(1) drops the drive letter so that any drive matches, and ToUpper makes the
            // test case-insensitive, e.g. "D:\Recycler\x" becomes ":\RECYCLER\X".
            string path2 = path.Substring(1).ToUpper();
            for (int i = 0; i < RecyclePrefixs.Length; i++)
            {
                if (path2.StartsWith(RecyclePrefixs[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A recycled path is reduced to RecycleBin\ plus its last segment, e.g.
        /// "C:\$Recycle.Bin\S-1\Dx.txt" becomes "RecycleBin\Dx.txt"; other paths and null pass
        /// through unchanged.
        /// </summary>
        public static string ToRecyclePath(string path)
        {
            if (path == null)
            {
                return null;
            }
            if (IsRecyclePrefix(path))
            { // 檔名可能中文亂碼。
                return string.Format("{0}\\{1}", RECYCLE_BIN, System.IO.Path.GetFileName(path));
            }
            return path;
        }

        /// <summary>
        /// Walks a folder that has already been moved into the recycle bin. dir is its current
        /// location and source_prefix its original path, so each child is logged under
        /// source_prefix\name. Subfolders are logged and recursed into before files.
        /// check_mass_result is shared by reference through the recursion: once the broker refuses,
        /// no further quota calls are made, but logging goes on.
        /// </summary>
        private static void DeleteDir(string source_prefix, string dir, ref bool check_mass_result)
        {
            if (dir.EndsWith("\\.wnjbk"))
            { // 跳過 .wnjbk，有時候刪除目錄時會連 .wnjbk 目錄一起被算進來
                return;
            }
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(dir);
            string json = null;

            System.IO.DirectoryInfo[] dirs = info.GetDirectories();
            foreach (System.IO.DirectoryInfo d in dirs)
            {
                if (check_mass_result)
                {
                    check_mass_result = D_InterfaceBroker.DS_CanMassDeleteFiles(ref json);
                    if (json != null)
                    {
                        SystemLog(ALERT_DELETE, json);
                    }
                }
                string src = source_prefix + "\\" + d.Name;
                DebugMgr.Info("[刪除目錄]src={0}", src);
                LogDir(LOG_TYPE_DELETE, src, null);
                DeleteDir(source_prefix + "\\" + d.Name, d.FullName, ref check_mass_result);
            }
            System.IO.FileInfo[] files = info.GetFiles();
            foreach (System.IO.FileInfo f in files)
            {
                if (check_mass_result)
                {
                    check_mass_result = D_InterfaceBroker.DS_CanMassDeleteFiles(ref json);
                    if (json != null)
                    {
                        SystemLog(ALERT_DELETE, json);
                    }
                }
                string src = source_prefix + "\\" + f.Name;
                DebugMgr.Info("[刪除檔案]src={0}", src);
                // Passes the recycled location as targetFile, so Log checks existence and payload
                // on the file where it now is, while the original path is what gets logged.
                Log(LOG_TYPE_DELETE, src, null, f.FullName);
            }
        }

        public static bool OnRenamePath(string src, string dst)
        {
            try
            {
                // Checked on dst because, after the rename, src no longer exists.
                bool is_dir = System.IO.Directory.Exists(dst);
                // A move into the recycle bin is logged as a delete of the original src: a folder
                // gets one entry for itself, and DeleteDir then adds one per descendant.
                if (IsRecyclePrefix(dst))
                {
                    if (is_dir)
                    {
                        DebugMgr.Info("[刪除目錄]src={0}", src);
                        LogDir(LOG_TYPE_DELETE, src, null);
                        // Starts true so that the first child triggers a quota check.
                        bool check_mass = true;
                        DeleteDir(src, dst, ref check_mass);
                    }
                    else
                    {
                        DebugMgr.Info("[刪除檔案]src={0}", src);
                        Log(LOG_TYPE_DELETE, src, null, dst);
                    }
                }
                else if (is_dir)
                {
                    DebugMgr.Info("[移動目錄]src={0}, dst={1}", src, dst);
                    LogDir(LOG_TYPE_RENAME, src, dst);
                }
                else
                {
                    DebugMgr.Info("[移動檔案]src={0}, dst={1}", src, dst);
                    Log(LOG_TYPE_RENAME, src, dst);

                    if (!DSRuntime.IsFixedDisk(dst))
                    {
                        DebugMgr.Trace("非本地磁碟機，沒有FileSystemWatcher協助，故需要從這裡觸發一下Refresh Icon.");
                        FileChangeListener.GetInstance().RefreshIconQueue(dst);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
            return true;
        }

        /// <summary>
        /// Writes a broker alert with the json in the source field and the literal "null" as
        /// destination. It is flushed to the file before the sync is triggered, so the sync can see
        /// the line.
        /// </summary>
        public static void SystemLog(int type, string json)
        {
            try
            {
                String[] fields = {
                     System.Convert.ToString(CurrentProcess.Id),
                     System.Convert.ToString(type),
                     json,
                     "null",
                     DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"),
                };


                string full_log = string.Join("|", fields);
                QueuedLogger.GetInstance().Log(full_log, true);
                LorviTo.ContextMenu.D_InterfaceBroker.DS_TriggerSyncLog();
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        /// <summary>
        /// For a delete (dst null) the source is checked; otherwise the destination is checked,
        /// since that is the path that exists after the operation.
        /// </summary>
        public static void Log(int type, string src, string dst)
        {
            Log(type, src, dst, dst != null ? dst : src);
        }

        /// <summary>
        /// targetFile is the path that exists now and is used for the existence and payload checks.
        /// </summary>
        private static void Log(int type, string src, string dst, string targetFile)
        {
            try
            {
                // Skips any path inside a .wnjbk folder.
                if (targetFile.Contains("\\.wnjbk\\"))
                {
                    DebugMgr.Trace("skip .wnjbk -- " + targetFile);
                    return;
                }
                if (!DSCoreAPI.FileExists(targetFile))
                {
                    DebugMgr.Trace("skip file not exist -- " + targetFile);
                    return;
                }
                // E.g. a delete (8) of a file whose payload type is -1 is logged as 0x108, which
                // is 264.
                if (DSCoreAPI.GetPayloadType(targetFile) < 0)
                {
                    type += 0x000100;
                }

                String[] fields = {
                     System.Convert.ToString(CurrentProcess.Id),
                     System.Convert.ToString(type), // log type:  5=rename, 8=delete, 9=copy
                     ToRecyclePath(src),
                     dst != null ? ToRecyclePath(dst) : "null",
                     DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"),
                };


                string full_log = string.Join("|", fields);

                // Not flushed here; the background thread writes it within about five seconds.
                QueuedLogger.GetInstance().Log(full_log, false);
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public static void LogDir(int type, string src, string dst)
        {
            try
            {
                // Tests only the ending, so "D:\x.wnjbk" is skipped but "D:\x.wnjbk\sub" is not.
                // Unlike Log, there is no existence check, so folders that are already gone are
                // still logged.
                if (src.EndsWith(".wnjbk"))
                { // 跳過 .wnjbk，有時候刪除目錄時會連 .wnjbk 目錄一起被算進來
                    DebugMgr.Trace("skip .wnjbk -- " + src);
                    return;
                }
                // E.g. a rename (5) becomes 133 and a delete (8) becomes 136.
                String[] fields = {
                     System.Convert.ToString(CurrentProcess.Id),
                     System.Convert.ToString(type + 128), // Directory: log type:  5=rename, 8=delete, 9=copy
                     ToRecyclePath(src),
                     dst != null ? ToRecyclePath(dst) : "null",
                     DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"),
                };
                string full_log = string.Join("|", fields);
                QueuedLogger.GetInstance().Log(full_log, false);
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
    }

    /// <summary>
    /// Process-wide singleton that buffers log lines and appends them to ds-explorer.tmp. Its
    /// constructor starts a thread that loops forever, flushing every five seconds. GetInstance
    /// takes no lock.
    /// </summary>
    class QueuedLogger
    {
        private System.Threading.Thread mThread;

        /// <summary>
        /// Fixed when the class loads, from USERPROFILE. If the .dsclient\log folder is missing,
        /// StreamWriter throws before anything is dequeued, so the lines stay queued.
        /// </summary>
        private static System.String mLogName = System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\.dsclient\\log\\ds-explorer.tmp";

        private System.Collections.Generic.Queue<string> mLogs;

        private static QueuedLogger mInstance = null;

        public static QueuedLogger GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new QueuedLogger();
            }
            return mInstance;
        }

        private QueuedLogger()
        {
            mLogs = new System.Collections.Generic.Queue<string>();

            mThread = new System.Threading.Thread(Run);
            mThread.Start();
        }

        /// <summary>
        /// Holding the lock for the whole write keeps Log from enqueuing mid-flush, and keeps the
        /// timer thread and an immediate flush from writing at the same time. The file is opened
        /// for appending.
        /// </summary>
        private void Flush()
        {
            lock (mLogs)
            {
                DebugMgr.Trace("Flush {0} logs ...", mLogs.Count);
                if (mLogs.Count == 0)
                {
                    return;
                }

                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(mLogName, true))
                {
                    while (mLogs.Count != 0)
                    {
                        string log = mLogs.Dequeue();
                        sw.WriteLine(log);
                    }
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Exceptions are caught per pass, so one failed write does not stop later flushes.
        /// </summary>
        private void Run()
        {
            while (true)
            {
                try
                {
                    System.Threading.Thread.Sleep(5000);
                    Flush();
                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }
            }
        }

        /// <summary>
        /// With immedicate true, the caller's thread does the flush synchronously, including the
        /// file write.
        /// </summary>
        public void Log(string log, Boolean immedicate)
        {
            lock (mLogs)
            {
                mLogs.Enqueue(log);
            }
            if (immedicate == true)
            {
                Flush();
            }
        }
    }
}
