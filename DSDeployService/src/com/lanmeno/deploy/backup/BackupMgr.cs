using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using DSDeployShared.com.lanmeno.dsdeploy.backup;
using DSDeployShared.com.lanmeno.dsdeploy.backup.ftp;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using DSShared.com.lanmeno.dsclient.property.config;
using FluentFTP;

namespace DSDeployService.com.lanmeno.deploy.backup
{
    /// <summary>
    /// The FTP backup of the files the agent and the UI hand in (triggerBackupFile): they queue
    /// here and a thread backs them up every BackupThreadCheckInterval, or at once on doBackupNow,
    /// to the server of .config\BackupServer.ini. The record kept on the server follows the ini:
    /// none (EnableMetaFile off), on the server (EnableMetaFile), or also beside the client file
    /// (EnableLocalMetaFile). A failure that may pass is retried BackupFailRetryCount times,
    /// BackupFailRetryInterval minutes apart.
    /// </summary>
    public class BackupMgr
    {
        public class BackupFile
        {
            public string filename;
            public DateTime eventTime = DateTime.Now;
            public int failCount = 0;
        }

        public BackupServerCtrl bsIni;
        public BackupFtpCtrl bfCtrl = new BackupFtpCtrl();

        private Dictionary<string, BackupFile> queue = new Dictionary<string, BackupFile>(StringComparer.OrdinalIgnoreCase);
        private AutoResetEvent wakeEvent = new AutoResetEvent(false);
        private Thread threadInstance;
        private bool isWork = false;

        public void startMgr()
        {
            Logger.getInstance().log("[BackupMgr] Starting ...");
            loadBackupServerIni();
            isWork = true;
            threadInstance = new Thread(new ThreadStart(run));
            threadInstance.IsBackground = true;
            threadInstance.Start();
            Logger.getInstance().log("[BackupMgr] Started. (EnableBackupServer: {0})", bsIni.EnableBackupServer);
        }

        public void stopMgr()
        {
            Logger.getInstance().log("[BackupMgr] Stoping ...");
            isWork = false;
            wakeEvent.Set();
            if (threadInstance != null && !threadInstance.Join(5000))
            {
                threadInstance.Abort();
            }
        }

        /// <summary>
        /// Rereads .config\BackupServer.ini (after the UI has downloaded a new one).
        /// </summary>
        public void loadBackupServerIni()
        {
            lock (queue)
            {
                bsIni = BackupServerCtrl.reloadInstance(Global.getWorkingConfigDirFile(Global.BackupServer_Name));
                bfCtrl.loadFromBackupServerIni(bsIni);
            }
        }

        public void triggerBackupFile(string filename)
        {
            if (!bsIni.EnableBackupServer || !matchPattern(filename))
            {
                if (bsIni.Trace)
                {
                    Logger.getInstance().log("[BackupMgr] ({0}) not backed up.", filename);
                }
                return;
            }
            lock (queue)
            {
                if (!queue.ContainsKey(filename))
                {
                    BackupFile bf = new BackupFile();
                    bf.filename = filename;
                    queue[filename] = bf;
                }
            }
        }

        public void doBackupNow()
        {
            wakeEvent.Set();
        }

        /// <summary>
        /// An empty include list takes every file; excludes win over includes.
        /// </summary>
        public bool matchPattern(string filename)
        {
            bool ret = bsIni.IncludePatterns.Count == 0;
            foreach (string ptn in bsIni.IncludePatterns)
            {
                if (GUtilCtrl.getInstance().regxCmp(ptn, filename, RegexOptions.IgnoreCase))
                {
                    ret = true;
                    break;
                }
            }
            if (ret)
            {
                foreach (string ptn in bsIni.ExcludePatterns)
                {
                    if (GUtilCtrl.getInstance().regxCmp(ptn, filename, RegexOptions.IgnoreCase))
                    {
                        return false;
                    }
                }
            }
            return ret;
        }

        public FtpFile_Meta createFtpFile(string filename)
        {
            if (!bsIni.EnableMetaFile)
            {
                return new FtpFile_NoMeta(bfCtrl, filename);
            }
            if (bsIni.EnableLocalMetaFile)
            {
                return new FtpFile_LocalMeta(bfCtrl, filename);
            }
            return new FtpFile_Meta(bfCtrl, filename);
        }

        protected void run()
        {
            while (isWork)
            {
                wakeEvent.WaitOne((int)Math.Min(int.MaxValue, bsIni.BackupThreadCheckInterval));
                if (!isWork)
                {
                    break;
                }
                try
                {
                    doBackup();
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }
            }
        }

        /// <summary>
        /// Backs up the due files of the queue on one connection. They leave the queue while they
        /// are backed up, so a file triggered again meanwhile is queued anew and backed up again.
        /// </summary>
        protected void doBackup()
        {
            List<BackupFile> due = new List<BackupFile>();
            lock (queue)
            {
                if (!bsIni.EnableBackupServer)
                {
                    return;
                }
                foreach (BackupFile bf in queue.Values)
                {
                    if (bf.eventTime <= DateTime.Now)
                    {
                        due.Add(bf);
                    }
                }
                foreach (BackupFile bf in due)
                {
                    queue.Remove(bf.filename);
                }
            }
            if (due.Count == 0)
            {
                return;
            }

            try
            {
                using (FtpClient client = bfCtrl.connectFtpClient())
                {
                    while (due.Count > 0)
                    {
                        BackupFile bf = due[0];
                        int ret = createFtpFile(bf.filename).checkBackup(client);
                        due.RemoveAt(0);
                        lock (queue)
                        {
                            if (ret == -2 && bf.failCount + 1 < bsIni.BackupFailRetryCount && !queue.ContainsKey(bf.filename))
                            {
                                bf.failCount++;
                                bf.eventTime = DateTime.Now.AddMinutes(bsIni.BackupFailRetryInterval);
                                queue[bf.filename] = bf;
                                Logger.getInstance().log("[BackupMgr] ({0}) backup failed, retry at {1}. (FailCount: {2})", bf.filename, bf.eventTime, bf.failCount);
                            }
                        }
                    }
                }
            }
            finally
            {
                // What an error left undone stays queued.
                lock (queue)
                {
                    foreach (BackupFile bf in due)
                    {
                        if (!queue.ContainsKey(bf.filename))
                        {
                            queue[bf.filename] = bf;
                        }
                    }
                }
            }
        }
    }
}
