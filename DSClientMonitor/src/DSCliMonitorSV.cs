/*
 * Runs as a Windows service that finds files in configured folders and passes them to an external
 * tool for encryption. Two worker threads start idle. Custom command 150 loads the license policy
 * and the folder list, attaches a FileSystemWatcher to each existing folder, scans each folder
 * tree once, and then clears the pause flag. Watcher events and a rescan about every three seconds
 * both add paths to mEncryptQueue, which is locked on every access. The encrypt thread drains that
 * queue, skips files already in the default secured format, and puts failures back in the queue
 * through mEncryptBadQueue after a one-second pause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ServiceProcess;
using DSShared.com.lanmeno.dsclient.policy;
using NLog;

namespace DSClientMonitor {
    /// <summary>
    /// Single ServiceBase instance, created by Program.Main when the program runs with no
    /// arguments.
    /// </summary>
    class DSCliMonitorSV : ServiceBase {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Custom command codes sent through Program: 150 reloads settings and resumes, 151 pauses,
        /// and 152 pauses, ends both workers and exits the process.
        /// </summary>
        private const int DSRestart = 150;
        private const int DSStop = 151;
        private const int DSShutdown = 152;
        /// <summary>
        /// Paths waiting for encryption. The watcher callbacks, the rescan thread and the encrypt
        /// thread all share it, so each use locks on this queue.
        /// </summary>
        private Queue<string> mEncryptQueue = new Queue<string>();
        /// <summary>
        /// Paths whose format check or encryption threw. Apart from the clear in StartEncService,
        /// only DoEncrypt touches it, and it moves these paths back to mEncryptQueue after each
        /// drained pass.
        /// </summary>
        private Queue<string> mEncryptBadQueue = new Queue<string>();

        /// <summary>
        /// One slot per folder setting; a slot stays null when its folder did not exist when the
        /// watchers were built.
        /// </summary>
        private FileSystemWatcher[] mWatcher;

        private Thread mEncryptThread;
        private Thread mWatchThread;

        /// <summary>
        /// Starts true, so both workers sleep in 300 ms steps until StartEncService succeeds;
        /// OnStop sets it back to true.
        /// </summary>
        bool mEncryptPaused = true;
        

        /// <summary>
        /// Filled by WatchFolder.LoadWatchFolders. GetWatchFolderSetting also uses it to map a path
        /// to its watch folder.
        /// </summary>
        List<WatchFolder> mFolderSettings;

        PolicyLicenseFile licFile;


        /// <summary>
        /// Passed to EncHelper.EncryptFile. Keeps its previous value when the license read does not
        /// return 0.
        /// </summary>
        string privateKey = "";
        int writeTokenId;
        /// <summary>
        /// Pipe-joined extension patterns from the license policies. While it is empty,
        /// WatchFolder.IsMatchRule rejects every file, so nothing is queued.
        /// </summary>
        string encFilter = "";

        private System.ComponentModel.IContainer components = null;

        public DSCliMonitorSV() {
            InitializeComponent();
        }

        /// <summary>
        /// The message is empty; the owner and path travel only in the FileOwner and File event
        /// properties.
        /// </summary>
        private void LogEncDebug(string fileOwner, string filePath) {
            LogEventInfo theEvent = new LogEventInfo(LogLevel.Info, "", "");
            theEvent.LoggerName = logger.Name;
            theEvent.Properties.Add("FileOwner", fileOwner);
            theEvent.Properties.Add("File", filePath);
            logger.Log(theEvent);
        }
        /// <summary>
        /// Uses the same property scheme as LogEncDebug, plus a chosen level, a message and an
        /// exception.
        /// </summary>
        private void LogMessageWithException(LogLevel logLevel, string fileOwner, string filePath, string message, Exception ex) {
            LogEventInfo theEvent = new LogEventInfo(logLevel, "", message);
            theEvent.LoggerName = logger.Name;
            theEvent.Exception = ex;
            theEvent.Properties.Add("FileOwner", fileOwner);
            theEvent.Properties.Add("File", filePath);
            logger.Log(theEvent);
        }
	
        /// <summary>
        /// Reads the license file relative to the working directory that OnStart sets. A return
        /// value of 0 means success. Any other value is logged and leaves the key, token and filter
        /// as they were. An exception is logged as fatal and not rethrown, so StartEncService
        /// carries on.
        /// </summary>
        private void loadGlobalSettings() {
            try {
                licFile = new DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile(".\\.config\\SessionLicenseFile.plf");
                int retVal = licFile.readFromFile();
                if (retVal == 0) {
                    privateKey = licFile.privateKey;
                    writeTokenId = licFile.userTokens.WriteToken;

                    // 加解密的檔案類型
                    if (licFile.policys != null && licFile.policys.Count > 0) {
                        // Patterns are lowercased and deduplicated across all policies. For
                        // example, policies with "*.DOC,*.pdf" and "*.doc" give the filter
                        // "*.doc|*.pdf".
                        List<string> extList = new List<string>();
                        for (int i = 0; i < licFile.policys.Count; i++) {
                            string extNameStr = licFile.policys[i].ExtensionName;
                            // Empty pieces from doubled or trailing commas are dropped; spaces
                            // around a piece are kept.
                            string[] extNames = extNameStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            if (extNames != null && extNames.Length > 0) {
                                for (int j = 0; j < extNames.Length; j++) {
                                    if (!extList.Contains(extNames[j].ToLower())) {
                                        extList.Add(extNames[j].ToLower());
                                    }
                                }
                            }
                        }
                        encFilter = string.Join("|", extList.ToArray());
                    }
                } else {
                    // license file error
                    LogMessageWithException(LogLevel.Error, "", "", "[嚴重錯誤] 沒有License或License格式錯誤！", new Exception("Read license file fail!"));
                    return;
                }
            } catch (Exception ex) {
                LogMessageWithException(LogLevel.Fatal, "", "", "讀取dsclimonitor.ini錯誤!", ex);
            }
        }

        

        #region private method

        /// <summary>
        /// Walks up from dir and returns the first setting whose Path equals the directory's full
        /// path, ignoring case. For example, C:\Data\a\b matches a setting C:\Data after two steps
        /// up. At a directory with no parent, the walk stops and returns null before comparing that
        /// directory.
        /// </summary>
        private WatchFolder GetWatchFolderSetting(DirectoryInfo dir) {
            if (dir.Parent == null) {
                return null;
            }
            for (int i = 0; i < mFolderSettings.Count; i++) {
                if (dir.FullName.ToLower() == mFolderSettings[i].Path.ToLower()) {
                    return mFolderSettings[i];
                }
            }
            return this.GetWatchFolderSetting(dir.Parent);
        }
        /// <summary>
        /// Starts the upward walk from the file's own directory.
        /// </summary>
        private WatchFolder GetWatchFolderSetting(string filename) {
            FileInfo file = new FileInfo(filename);
            DirectoryInfo dir = file.Directory;
            return this.GetWatchFolderSetting(dir);
        }

        /// <summary>
        /// A file counts when it has the Hidden attribute or when its lowercased name contains
        /// .wnjlck after the first character.
        /// </summary>
        private bool IsFileHiddenLike(FileInfo file) {
            if ((file.Attributes & FileAttributes.Hidden) > 0) {
                return true;
            }
            if (file.Name.ToLower().IndexOf(".wnjlck") > 0) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tests only this directory, not its parents. A match also stops CheckEncryption from
        /// descending into the directory.
        /// </summary>
        private bool IsDirectoryHiddenLike(DirectoryInfo dir) {
            if ((dir.Attributes & FileAttributes.Hidden) > 0) {
                return true;
            }
            if (dir.Name.ToLower().Equals(".wnjbk")) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Prefix match, ignoring case, against the windir, ProgramFiles and ProgramFiles(x86)
        /// environment variables; a variable that is not set is skipped.
        /// </summary>
        private bool IsDirectorySystemLike(DirectoryInfo dir) {
            string windir = Environment.GetEnvironmentVariable("windir");
            if (windir != null && dir.FullName.ToLower().IndexOf(windir.ToLower()) == 0) {
                return true;
            }
            string programfiles = Environment.GetEnvironmentVariable("ProgramFiles");
            if (programfiles != null && dir.FullName.ToLower().IndexOf(programfiles.ToLower()) == 0) {
                return true;
            }
            string programfilesx86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            if (programfilesx86 != null && dir.FullName.ToLower().IndexOf(programfilesx86.ToLower()) == 0) {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Both Created and Changed events arrive here. e.Name is the path relative to the watched
        /// folder, and it becomes the name matched against the rules.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e) {
            EncEventHandler(e.ChangeType, e.FullPath, e.Name);
        }
        /// <summary>
        /// For a rename, FullPath and Name give the new name, so the file is checked under its new
        /// name.
        /// </summary>
        private void OnRenamed(object source, RenamedEventArgs e) {
            EncEventHandler(e.ChangeType, e.FullPath, e.Name);            
        }
        /// <summary>
        /// Watcher errors, such as an overflow of the 8 KB buffer, are only logged. Files whose
        /// events were lost are found by the next rescan in ThreadMonitor.
        /// </summary>
        private void OnError(object source, ErrorEventArgs e) {
            LogMessageWithException(LogLevel.Error, "", "", e.ToString(), e.GetException());
        }

        /// <summary>
        /// Handles command 150. OnCustomCommand pauses the workers first, so both stay idle while
        /// settings change. This method clears pending paths, reloads the license and the folder
        /// list, builds watchers with their initial scans, and only then clears the pause flag. An
        /// exception, such as a missing CliMonitorList.ini, is logged and leaves the service
        /// paused.
        /// </summary>
        private void StartEncService() {
            try {
                lock (mEncryptQueue) {
                    mEncryptQueue.Clear();
                }
                mEncryptBadQueue.Clear();
                loadGlobalSettings();
                LogEncDebug("enc filter", encFilter);
                // Must run after loadGlobalSettings, because the initial scan in EventMonitor
                // matches files against encFilter.
                mFolderSettings = WatchFolder.LoadWatchFolders();
                EventMonitor();
            } catch (Exception ex) {
                LogMessageWithException(LogLevel.Fatal, "", "", "讀取設定檔發生錯誤，請檢查CliMonitorList.ini是否有誤", ex);
                return;
            }
            mEncryptPaused = false;
        }

        /// <summary>
        /// Recursively walks dir, skipping hidden-like and system-like directories and hidden-like
        /// files. It queues each matching file that IsSecuFile does not report as SECUFILE_DEFAULT.
        /// Unlike EncEventHandler, it does not check the queue for duplicates; DoEncrypt checks the
        /// format again for each path it takes from the queue.
        /// </summary>
        private void CheckEncryption(WatchFolder wf, DirectoryInfo dir) {
            if (this.IsDirectoryHiddenLike(dir)) return;
            if (this.IsDirectorySystemLike(dir)) return;
            foreach (FileInfo file in dir.GetFiles()) {
                if (this.IsFileHiddenLike(file)) continue;
                if (wf.IsMatchRule(file.Name, encFilter)) {
                    try {
                        // IsSecuFile throws for a missing or locked file. Such a file is skipped
                        // in this pass and seen again on the next rescan.
                        if (EncHelper.IsSecuFile(file.FullName) != EncHelper.SECUFILE_DEFAULT) {
                            lock (mEncryptQueue) {
                                mEncryptQueue.Enqueue(file.FullName);
                            }
                        }
                    } catch (Exception) {
                    }
                }
            }
            // Subdirectories are visited after the files. An exception from GetFiles or
            // GetDirectories is not caught here and passes to the caller.
            foreach (DirectoryInfo d in dir.GetDirectories()) {
                CheckEncryption(wf, d);
            }
        }

        /// <summary>
        /// Builds one watcher per existing folder and then scans that folder's tree.
        /// EnableRaisingEvents is set before the scan, so files written during the scan are also
        /// reported.
        /// </summary>
        private void EventMonitor() {
            this.mWatcher = new FileSystemWatcher[mFolderSettings.Count];
            for (int i = 0; i < mFolderSettings.Count; i++) {
                if (Directory.Exists(mFolderSettings[i].Path)) {
                    this.mWatcher[i] = new FileSystemWatcher();
                    this.mWatcher[i].InternalBufferSize = 1024 * 8;
                    // LastAccess is included, so merely reading a file can raise Changed and queue
                    // it; DoEncrypt skips the file if it is already in the default format.
                    this.mWatcher[i].NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess);
                    this.mWatcher[i].Changed += new FileSystemEventHandler(OnChanged);
                    this.mWatcher[i].Created += new FileSystemEventHandler(OnChanged);
                    this.mWatcher[i].Renamed += new RenamedEventHandler(OnRenamed);
                    this.mWatcher[i].Error += new ErrorEventHandler(this.OnError);
                    this.mWatcher[i].Path = mFolderSettings[i].Path;
                    this.mWatcher[i].EnableRaisingEvents = true;
                    this.mWatcher[i].IncludeSubdirectories = true;

                    this.CheckEncryption(mFolderSettings[i], new DirectoryInfo(mFolderSettings[i].Path));             
                }
            }
        }

        /// <summary>
        /// Narrows a watcher event down to a file that should be encrypted. File.Exists is false
        /// for deleted paths and for directories, so directory events stop here. Only the immediate
        /// parent directory is tested for hidden-like, and .wnjtmp and .wnjtmp2 files are ignored
        /// by an exact, case-sensitive extension comparison.
        /// </summary>
        private void EncEventHandler(WatcherChangeTypes changeType, string fullPath, string fileName) {
            if (!File.Exists(fullPath)) {
                return;
            }
            FileInfo srcFileInfo = new FileInfo(fullPath);
            DirectoryInfo dir = srcFileInfo.Directory;
            if (this.IsDirectoryHiddenLike(dir)) {
                return;
            }
            if (this.IsFileHiddenLike(srcFileInfo)) {
                return;
            }
            FileInfo file = new FileInfo(fullPath);
            if (file.Extension == ".wnjtmp" || file.Extension == ".wnjtmp2") {
                return;
            }
            // A null setting here is logged as an error and the file is dropped.
            WatchFolder wf = GetWatchFolderSetting(fullPath);
            if (wf == null) {
                LogMessageWithException(LogLevel.Error, "", fullPath, "File has no watch folder setting!", new Exception("NULL"));
                return;
            }
            if (!wf.IsMatchRule(fileName, encFilter)) {
                return;
            }
            // Unlike the scan path, this checks the queue first, so a burst of Changed events for
            // one waiting file queues it once.
            lock (mEncryptQueue) {
                if (!mEncryptQueue.Contains(fullPath)) {
                    mEncryptQueue.Enqueue(fullPath);
                }
            }
        }

        /// <summary>
        /// Runs on its own thread. While not paused, it scans every existing watch folder again
        /// with CheckEncryption and then sleeps three seconds, which catches files the watchers
        /// missed. An exception that escapes a scan, such as access denied on a subdirectory, is
        /// logged as fatal and ends this loop for good.
        /// </summary>
        private void ThreadMonitor() {
            try {
                while (true) {
                    if (mEncryptPaused) {
                        Thread.Sleep(300);
                        continue;
                    }
                    if (mFolderSettings != null && mFolderSettings.Count > 0) {
                        for (int i = 0; i < mFolderSettings.Count; i++) {
                            if (Directory.Exists(mFolderSettings[i].Path)) {
                                this.CheckEncryption(mFolderSettings[i], new DirectoryInfo(mFolderSettings[i].Path));
                            }
                        }                        
                    }
                    Thread.Sleep(3000);
                }
            } catch (Exception ex) {
                LogMessageWithException(LogLevel.Fatal, "", "", "", ex);
            }
        }

        /// <summary>
        /// The install folder (Global.CurrentDirectory, as every other part) becomes the working
        /// directory. The relative .config paths depend on it.
        /// </summary>
        protected override void OnStart(string[] args) {
            DSShared.com.lanmeno.dsclient.util.Global.checkAndMakeDefaultDirectory(false);
            Directory.SetCurrentDirectory(DSShared.com.lanmeno.dsclient.util.Global.CurrentDirectory);

            // Only the workers start here. Processing begins when command 150 calls
            // StartEncService.
            mEncryptThread = new Thread(new ThreadStart(DoEncrypt));
            mEncryptThread.Start();
            mWatchThread = new Thread(new ThreadStart(ThreadMonitor));
            mWatchThread.Start();
        }

        /// <summary>
        /// Only pauses the workers. The watchers stay attached and keep queueing paths, which
        /// DoEncrypt handles once work resumes.
        /// </summary>
        protected override void OnStop() {
            mEncryptPaused = true;
        }

        protected override void OnCustomCommand(int command) {
            // Pause, then reload everything through StartEncService, which clears the pause only
            // on success.
            if (command == DSRestart) {
                OnStop();
                StartEncService();
            } else if (command == DSStop) {
                OnStop();
            } else if (command == DSShutdown) {
                // Pause, abort and join both worker threads, then end the process with exit code
                // 0.
                OnStop();
                if (mEncryptThread != null) {
                    mEncryptThread.Abort();
                    mEncryptThread.Join();
                }
                if (mWatchThread != null) {
                    mWatchThread.Abort();
                    mWatchThread.Join();
                }
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        private void DoEncrypt() {
            // Each pass drains mEncryptQueue and holds the lock only for each dequeue, so watcher
            // callbacks are not blocked while the external tool runs. It then sleeps one second
            // and moves failed paths back into the queue, so a locked file is retried about once a
            // second until it succeeds.
            try {
                while (true) {
                    if (mEncryptPaused) {
                        Thread.Sleep(300);
                        continue;
                    }
                    while (true) {
                        string filename;
                        lock (mEncryptQueue) {
                            if (mEncryptQueue.Count == 0) break;
                            filename = mEncryptQueue.Dequeue();
                        }
                        // A file deleted while it was queued is dropped without logging.
                        if (!File.Exists(filename)) {
                            continue;
                        }
                        string owner = "";
                        try {
                            // The owner is read first, so a later failure in this try is logged
                            // with it. Any exception, including a locked or vanished file in
                            // IsSecuFile, sends the path to the bad queue.
                            owner = File.GetAccessControl(filename).GetOwner(typeof(System.Security.Principal.NTAccount)).ToString();
                            // Only files already in the default format are skipped; SECUFILE_NONE
                            // and SECUFILE_OLDFMT results both go on to encryption.
                            if (EncHelper.IsSecuFile(filename) == EncHelper.SECUFILE_DEFAULT) {
                                continue;
                            }
                            EncHelper.EncryptFile(filename, privateKey, writeTokenId);
                            LogEncDebug(owner, filename);
                        } catch (Exception ex) {
                            LogMessageWithException(LogLevel.Error, owner, filename, "", ex);
                            // Deduplicated, so a path that was queued twice and fails both times
                            // is kept once.
                            if (!mEncryptBadQueue.Contains(filename)) {
                                mEncryptBadQueue.Enqueue(filename);
                            }
                        }                        
                    }
                    Thread.Sleep(1000);
                    while (mEncryptBadQueue.Count > 0) {
                        string filename = mEncryptBadQueue.Dequeue();
                        lock (mEncryptQueue) {
                            if (!mEncryptQueue.Contains(filename)) {
                                mEncryptQueue.Enqueue(filename);
                            }
                        }
                    }

                }
            } catch (Exception ex) {
                LogMessageWithException(LogLevel.Fatal, "", "", "", ex);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName must match the name Program passes to ServiceController. CanStop false means
        /// Windows does not send stop requests, so pausing and shutdown go through OnCustomCommand.
        /// </summary>
        private void InitializeComponent() {
            this.CanStop = false;
            this.ServiceName = "DSCliMonitorSV";
        }
    }
}
