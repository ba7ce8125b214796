/*
 * Keeps a single listener that watches whole drives and refreshes overlay icons for changed files
 * once they go quiet. Its constructor starts a FileSystemWatcher on the root of each fixed drive,
 * and of other drives when DSRuntime.NetworkIconChangeNotify is set, then launches a refresh
 * thread. Filtered watcher events and outside callers add paths to a shared list through
 * RefreshIconQueue. Once a second, the thread passes each path that has not been hit for at least
 * two seconds to WjfsIconCache.ReloadSecuType and IconUpdater.ShellNotify.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using MINOZA;
using LorviTo.ContextMenu;
using LorviTo.FileOP;
namespace LorviTo.OverlayIcon
{
    class FileChangeListener
    {
        private static FileChangeListener mInstance;
        private static readonly object mInstanceLock = new object();

        bool mRefreshThreadFinish = false;

        /// <summary>
        /// Keeps a reference to every drive watcher created in the constructor.
        /// </summary>
        List<FileChangeNotify> mNotifies = new List<FileChangeNotify>();
        private FileChangeListener()
        {
            DriveInfo[] Drv = DriveInfo.GetDrives();

            foreach (DriveInfo drive in Drv)
            {

                // Each drive is tried separately, so a drive that cannot be queried or watched is
                // logged and the rest are still set up.
                try
                {
                    DebugMgr.Error(drive.Name);
                    if (drive.DriveType == DriveType.Fixed)
                    {
                        DebugMgr.Error(@"fixed " + drive.Name);
                        mNotifies.Add(new FileChangeNotify(drive));
                    }
                    else if (DSRuntime.NetworkIconChangeNotify)
                    {
                        DebugMgr.Error(@"icon change " + drive.Name);
                        mNotifies.Add(new FileChangeNotify(drive));
                    }
                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }

            }
            // Starts the refresh loop, which stops only when mRefreshThreadFinish becomes true.
            new Thread(RefreshRun).Start();
        }

        /// <summary>
        /// Creates the instance under the same lock as GetInstance, so calling this again has no
        /// further effect.
        /// </summary>
        public static void StartListening()
        {
            lock (mInstanceLock)
            {
                if (mInstance == null)
                {
                    mInstance = new FileChangeListener();
                }
            }
        }

        /// <summary>
        /// Creation is done under a lock, so only one instance and one refresh thread are started.
        /// </summary>
        public static FileChangeListener GetInstance()
        {
            lock (mInstanceLock)
            {
                if (mInstance == null)
                {
                    mInstance = new FileChangeListener();
                }
                return mInstance;
            }
        }
        class FileChangeNotify
        {
            ~FileChangeNotify()
            {
                DebugMgr.Error(@"release FileChangeNotify {0}", this.mWatchRoot);
            }
            private FileSystemWatcher mWatcher;
            private string mWatchRoot;
            public FileChangeNotify(DriveInfo drive)
            {
                string dirname = drive.RootDirectory.FullName;
                mWatchRoot = dirname;
                mWatcher = new FileSystemWatcher(dirname);
                DebugMgr.Error(@"add file system watcher. {0}", dirname);
                mWatcher.Created += mWatcher_Created;
                mWatcher.Changed += mWatcher_Changed;
                mWatcher.Renamed += mWatcher_Renamed;
                // Only name, size, last-write and creation-time changes raise events, and
                // IncludeSubdirectories extends watching to the whole drive.
                mWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size |
                    NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                mWatcher.IncludeSubdirectories = true;
                mWatcher.EnableRaisingEvents = true;
            }

            void mWatcher_Deleted(object sender, FileSystemEventArgs e)
            {
                if (!IconAux.ShouldCheckOverlayIcon(e.FullPath.ToLower()))
                {
                    return;
                }
                FileChangeListener.GetInstance().RefreshIconQueue(e.FullPath);
            }

            /// <summary>
            /// Each handler drops paths that IconAux.ShouldCheckOverlayIcon rejects in lower case,
            /// then queues the path as reported.
            /// </summary>
            void mWatcher_Changed(object sender, FileSystemEventArgs e)
            {
                if (!IconAux.ShouldCheckOverlayIcon(e.FullPath.ToLower()))
                {
                    return;
                }
                FileChangeListener.GetInstance().RefreshIconQueue(e.FullPath);
            }

            void mWatcher_Renamed(object sender, RenamedEventArgs e)
            {                
                if (!IconAux.ShouldCheckOverlayIcon(e.FullPath.ToLower()))
                {
                    return;
                }
                FileChangeListener.GetInstance().RefreshIconQueue(e.FullPath);
            }

            void mWatcher_Created(object sender, FileSystemEventArgs e)
            {      
                if (!IconAux.ShouldCheckOverlayIcon(e.FullPath.ToLower()))
                {
                    return;
                }
                FileChangeListener.GetInstance().RefreshIconQueue(e.FullPath);
            }

        }


        class RefreshListItem
        {
            public string Filename;
            public DateTime HitTime;
            public RefreshListItem(string filename)
            {
                Filename = filename;
                HitTime = DateTime.Now;
            }
        }

        List<RefreshListItem> mRefreshList = new List<RefreshListItem>();

        /// <summary>
        /// Adds the path, or resets its HitTime to now if it is already queued, so a file that
        /// keeps changing is refreshed only after it has been quiet for two seconds. Paths rejected
        /// by PathInfo.IsSkipPath are ignored.
        /// </summary>
        public void RefreshIconQueue(string fullname)
        {
            try
            {
                if (PathInfo.IsSkipPath(fullname.ToLower())) return;
                lock (mRefreshList)
                {
                    bool foundit = false;
                    for (int i = 0; i < mRefreshList.Count; i++)
                    {
                        if (mRefreshList[i].Filename == fullname)
                        {
                            foundit = true;
                            mRefreshList[i].HitTime = DateTime.Now;
                        }
                    }
                    if (!foundit)
                    {
                        mRefreshList.Add(new RefreshListItem(fullname));
                    }
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(String.Format("RefreshIcon for {0} and catch exception:\n{1}", fullname, ex));
            }
        }



        /// <summary>
        /// Each second, moves entries whose last hit is at least 2000 ms old out of the list under
        /// the lock, then refreshes them outside it, so RefreshIconQueue is not held up by the
        /// refresh work. For example, a path hit at 0 s and again at 1.5 s is refreshed at the
        /// first tick at or after 3.5 s.
        /// </summary>
        void RefreshRun()
        {
            int counter = 0;
            int refresh_counter = 0;
            while (!mRefreshThreadFinish)
            {
                Thread.Sleep(1000);
                if (mRefreshList.Count != 0)
                {
                    List<string> Finish = new List<string>();
                    List<RefreshListItem> NonFinish = new List<RefreshListItem>();
                    lock (mRefreshList)
                    {
                        for (int i = 0; i < mRefreshList.Count; i++)
                        {
                            if ((DateTime.Now - mRefreshList[i].HitTime).TotalMilliseconds >= 2000)
                            {
                                Finish.Add(mRefreshList[i].Filename);
                            }
                            else
                            {
                                NonFinish.Add(mRefreshList[i]);
                            }
                        }
                        // The list is rebuilt from the entries still waiting, in their original
                        // order.
                        mRefreshList.Clear();
                        foreach (RefreshListItem item in NonFinish)
                        {
                            mRefreshList.Add(item);
                        }
                    }
                    for (int i = 0; i < Finish.Count; i++)
                    {
                        WjfsIconCache.ReloadSecuType(Finish[i]);
                        IconUpdater.ShellNotify(Finish[i]);
                        refresh_counter++;
                    }
                }
                // Every 60 passes, about a minute, a heartbeat with the number of refreshes since
                // the last one is logged and both counters reset.
                counter++;
                if (counter == 60)
                {
                    DebugMgr.Info("[RefreshRun] Icon Refresh Thread still alive. refresh-count={0}",
                        refresh_counter);
                    counter = 0;
                    refresh_counter = 0;
                }
            }
        }


    }
}
