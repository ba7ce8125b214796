/*
 * Keeps the current list of Folder objects behind one lock and resolves a file path to the folder
 * that owns it. loadAvailableList reads AvailableList.ini and reuses Folder objects whose path is
 * already known. It then hands the list to updateFolderList, which sorts it, swaps it in, stops
 * the notifiers of folders no longer listed and starts the rest. The dump methods write the same
 * two tables, folder type and monitoring state, either to a DumpFile or to the debug console.
 */
using System;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.monitor.notifier;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.monitor.folder
{
    public class FolderContainer
    {
        /// <summary>
        /// Guards every read and swap of folderList. C# locks are reentrant, which lets
        /// updateFolderList call getFolderByPath while already holding this lock.
        /// </summary>
        object folderListLock = new Object();
        List<Folder> folderList;
        public FolderContainer()
        {
            folderList = new List<Folder>();
        }

        public void dumpFile(DumpFile dumpFile)
        {
            this.dumpFile_ClientMonitor_Folder(dumpFile);
            dumpFile.dumpMsg("");
            this.dumpFile_ClientMonitor_State(dumpFile);
        }

        public void dumpFile_ClientMonitor_Folder(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Client Monitor - Monitor Folder ===================================////");
            dumpFile.dumpMsg("////======================================================================////");
            String msg = String.Format("{0, -10} {1}", "型態", "工作路徑");
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -10} {1}", "==========", "=============================================");
            dumpFile.dumpMsg(msg);
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    // isNetwork stays false, printed as Local, until the folder's checkFolderInfo
                    // has run.
                    msg = String.Format("{0, -10} {1}", (folder.isNetwork ? "Network" : "Local"), folder.workingPath);
                    dumpFile.dumpMsg(msg);
                }
            }
        }

        public void dumpFile_ClientMonitor_State(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Client Monitor - Monitor Folder State =============================////");
            dumpFile.dumpMsg("////======================================================================////");
            String msg = String.Format("{0, -10} {1, -10} {2}", "Enable", "State", "工作路徑");
            dumpFile.dumpMsg(msg);
            msg = String.Format("{0, -10} {1, -10} {2}", "==========", "==========", "=============================================");
            dumpFile.dumpMsg(msg);
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    // A folder shows Monitor only while it has a notifier whose isNotify is true.
                    msg = String.Format("{0, -10} {1, -10} {2}", (folder.isEnable() ? "Enable" : "Disable"), ((folder.localNotifier != null && folder.localNotifier.isNotify) ? "Monitor" : "Ignore"), folder.workingPath);
                    dumpFile.dumpMsg(msg);
                }
            }
        }
        

        public void dumpFolder()
        {
            String msg = String.Format("{0, -10} {1}", "型態", "工作路徑");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -10} {1}", "==========", "=============================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    msg = String.Format("{0, -10} {1}", (folder.isNetwork ? "Network" : "Local"),folder.workingPath);
                    DebugConsole.debug(DebugConsole.debugColor, msg);
                }
            }
        }
        public void dumpFolder_State()
        {
            String msg = String.Format("{0, -10} {1, -10} {2}", "Enable", "State", "工作路徑");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = String.Format("{0, -10} {1, -10} {2}", "==========", "==========", "=============================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    msg = String.Format("{0, -10} {1, -10} {2}", (folder.isEnable() ? "Enable" : "Disable"), ((folder.localNotifier!=null && folder.localNotifier.isNotify) ? "Monitor" : "Ignore"), folder.workingPath);
                    DebugConsole.debug(DebugConsole.debugColor, msg);
                }
            }
        }
        public void closeContainer()
        {
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    // Stops every notifier but keeps the list, so a later updateFolderList that
                    // lists the same folders restarts them.
                    folder.stopMonitorFolder();
                }
            }
        }

        public Folder getFolderByPath(String path)
        {
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    // Uses an exact, case-sensitive comparison, unlike Folder's matching, so
                    // C:\Data and c:\data are separate entries here.
                    if (folder.workingPath == path)
                    {
                        return folder;
                    }
                }
                return null;
            }
        }
        public Folder getFolerByFilename(String filename)
        {
            lock (this.folderListLock)
            {
                foreach (Folder folder in folderList)
                {
                    // Returns the first match in list order. Because of the descending sort in
                    // updateFolderList, a nested folder is found before any folder containing it.
                    if (folder.isTargeFileByFilename(filename))
                    {
                        return folder;
                    }
                }
                return null;
            }
        }

        public void updateFolderList(List<Folder> newFolderList)
        {
            lock (this.folderListLock)
            {
                // Sorting in descending order puts C:\a\b before C:\a, because a string that is a
                // prefix of another compares lower.
                newFolderList.Sort((Folder folder1, Folder folder2) =>
                {
                    return folder2.workingPath.CompareTo(folder1.workingPath);
                });
                List<Folder> oldFolderList = folderList;
                // The new list is installed before the loop, so getFolderByPath below searches the
                // new list to tell which old folders were dropped.
                folderList = newFolderList;
                foreach (Folder oldFolder in oldFolderList)
                {
                    if (getFolderByPath(oldFolder.workingPath) == null)
                    {
                        // A Folder reused by loadAvailableList is the same object in both lists
                        // and keeps running; only folders whose path vanished are stopped.
                        oldFolder.stopMonitorFolder();
                    }
                }
                foreach (Folder newFolder in folderList)
                {
                    // startMonitorFolder skips disabled folders and folders that already have a
                    // notifier, so only new or stopped folders actually start.
                    newFolder.startMonitorFolder();
                }
            }
        }
        

        public void loadAvailableList()
        {
            AvailableListFile ali = new AvailableListFile();
            // On a read failure the current list is kept. A missing file instead yields an empty
            // list, which stops every folder.
            if (ali.readFromFile())
            {
                List<Folder> newFolderList = new List<Folder>();
                // A path listed twice is added twice, and both entries refer to the same
                // Folder.
                foreach (String pwd in ali.availableList)
                {
                    // Looks in the current list first and then among folders already built in this
                    // pass, so an existing Folder and its notifier carry over.
                    Folder f = getFolderByPath(pwd) ?? newFolderList.Find(x => x.workingPath == pwd);
                    if (f == null)
                    {
                        f = new Folder(pwd);
                    }
                    newFolderList.Add(f);
                }
                updateFolderList(newFolderList);
            }
            else
            {
                Logger.getInstance().logMsg("[FolderContainer] AvailableList.ini 讀取失敗, 無法更新 FolderList.");
            }
        }
    }
}
