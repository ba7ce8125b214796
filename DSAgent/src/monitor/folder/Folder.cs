/*
 * Represents one monitored directory. It decides case-insensitively whether a file path lies
 * inside its working path. Each change event it receives becomes an encrypt action on the agent's
 * thread pool. It also owns the LocalNotifier that watches the directory. checkFolderInfo
 * classifies the folder as network or local once and caches the result. A disabled folder matches
 * no file and ignores actions, start and stop.
 */
using System;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;
using DSAgent.com.lanmeno.dsclient.monitor.notifier;
using DSAgent.com.lanmeno.dsclient.monitor.folder.action;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using System.IO;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.monitor.folder
{
    public class Folder
    {
        public String filer = "";
        public String workingPath;
        /// <summary>
        /// Lower-cased once here, so each match compares two ToLower results.
        /// </summary>
        public String low_workingPath;
        public Boolean enable = true;

        public Boolean hasCheckFolderInfo = false;
        public Boolean isNetwork = false;

        public LocalNotifier localNotifier = null;

        public Folder(String path)
        {
            workingPath = path;
            low_workingPath = workingPath.ToLower();
        }

        public bool isEnable()
        {
            return enable;
        }

        /// <summary>
        /// The prefix must end at a path separator, so C:\data does not match C:\database\x.
        /// </summary>
        public bool isTargeFileByFilename(String filename)
        {
            if (!isEnable())
            {
                return false;
            }
            String low_filename = filename.ToLower();
            // A working path ending in a separator, such as D:\Share\, accepts any longer name
            // with that prefix. A name equal to the working path also counts as inside it.
            if (low_filename.StartsWith(low_workingPath)
                && (low_filename.Length == low_workingPath.Length
                    || low_workingPath.EndsWith("\\") || low_workingPath.EndsWith("/")
                    || low_filename[low_workingPath.Length] == '\\' || low_filename[low_workingPath.Length] == '/'))
            {
                return true;
            }
            return false;
        }

        protected FolderAction factoryFAByMode(FileChangeEvent fcRecord)
        {
            // Every event becomes a FolderAction_Encrypt, whatever its eventType.
            return new FolderAction_Encrypt(AgentMgr.getInstance().monitorMgr.threadPool, this, fcRecord);
        }
        public void doFolderAction(FileChangeEvent fcRecord)
        {
            if (!isEnable())
            {
                return;
            }
            this.factoryFAByMode(fcRecord).start();
        }
        public void checkFolderInfo()
        {
            if (this.hasCheckFolderInfo)
            {
                return;
            }
            // A path starting with two backslashes is a UNC share and counts as network without
            // querying any drive.
            if (this.workingPath.StartsWith("\\\\"))
            {
                this.isNetwork = true;
            }
            else
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(this.workingPath);
                    DriveInfo diri = new DriveInfo(di.Root.ToString());
                    // DriveType is compared by its enum name; Network is the DriveType member for
                    // network drives.
                    if (diri.DriveType.ToString() == "Network")
                    {
                        this.isNetwork = true;
                    }
                }
                catch (Exception ex)
                {
                    DebugConsole.writeException(ex);
                    Logger.getInstance().logException(ex);
                    // When the drive cannot be inspected, the folder is treated as network.
                    this.isNetwork = true;
                }
            }
            // Set after either branch, including the exception path, so the check runs once per
            // Folder object.
            this.hasCheckFolderInfo = true;
        }
        public virtual void startMonitorFolder()
        {
            if (!this.isEnable())
            {
                return;
            }
            // Only one notifier exists per folder, so calling start again while one exists does
            // nothing.
            if (this.localNotifier == null)
            {
                this.localNotifier = new LocalNotifier(this);
                this.localNotifier.startMonitor();
            }
        }
        public virtual void stopMonitorFolder()
        {
            // A folder disabled after starting keeps its notifier, because stop returns early
            // while enable is false.
            if (!this.isEnable())
            {
                return;
            }
            if (this.localNotifier != null)
            {                
                this.localNotifier.stopMonitor();
                this.localNotifier = null;
            }
        }
    }
}
