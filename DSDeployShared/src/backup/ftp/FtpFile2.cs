/*
 * Backs up one local file on FTP using two locations. The newest copy sits at a repo path that
 * mirrors the client path, while a separate meta folder holds the .meta JSON and the older copies
 * named file.N. On backup, the current repo file is renamed into the meta folder under its version
 * number, and the local file is then uploaded to the repo path. When no meta exists, loadMetaFile
 * builds one from the repo file's size and date; if that also fails, metaFile stays null, meaning
 * a new file. The file and folder name constants are taken from FtpFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp
{
    public class FtpFile2
    {
        public const String MetaFolderName = ".metafolder";
        public const String MetaFileName = ".meta";
        public const String ContentFileName = "file";

        public String clientFilePath; // Eg. /home/user/sync/var/vhost/site.example/www/index_uat.php

        /// <summary>
        /// Where the newest content copy is stored.
        /// </summary>
        public String ftpRepoPath;  // Eg. /home/sys_user/.metafolder/home/user/sync/var/vhost/site.example/www/index_uat.php
        /// <summary>
        /// Folder holding .meta and the older numbered copies.
        /// </summary>
        public String ftpMetaPath;  // Eg. /home/sys_user/home/user/sync/var/vhost/site.example/www
        public String MetaFilePath {
            get {
                return this.ftpMetaPath + "/" + FtpFile.MetaFileName;
            }
        }

        /// <summary>
        /// For example, with ftpMetaPath /m/www and version 2 this gives /m/www/file.2.
        /// </summary>
        public String getContentVerPath(MetaVer ver) {
            return this.ftpMetaPath + "/" + FtpFile.ContentFileName + "." + ver.ver;
        }

        public MetaFile metaFile;

        public BackupFtpCtrl bfCtrl;

        public FtpFile2(BackupFtpCtrl ctrl, String clientFilePath)
        {
            this.bfCtrl = ctrl;
            this.clientFilePath = clientFilePath;
            this.ftpRepoPath = bfCtrl.ToFtpRepoPath(clientFilePath);
            this.ftpMetaPath = bfCtrl.ToFtpMetaPath(clientFilePath);
        }

        /// <summary>
        /// Used when .meta is missing but the repo already holds the file. It creates the meta
        /// folder so that later meta uploads have a target. Any failure, including a missing repo
        /// file, leaves metaFile null.
        /// </summary>
        protected void buildExistRepoMetaFile() {
            try
            {
                Ftp ftpCtrl = bfCtrl.createFtpInstance();
                long fileSize = ftpCtrl.getFileSize(this.ftpRepoPath);
                DateTime dt = ftpCtrl.getFileCreatedDateTime(this.ftpRepoPath);

                this.metaFile = new MetaFile();
                this.metaFile.initByRepo(fileSize, dt);
                this.makeMetaPath();
            }
            catch (Exception) {
                this.metaFile = null; // The file not found in repo. It is a new file.
            }
        }

        public void loadMetaFile()
        {   
            try
            {
                Ftp ftpCtrl = bfCtrl.createFtpInstance();
                String metaJsonStr = ftpCtrl.downloadString(this.MetaFilePath);

                this.metaFile = MetaFile.toMetaFile(metaJsonStr);

            }
            catch (Exception)
            {
                this.buildExistRepoMetaFile();
            }
        }

        public void makeRepoPath()
        {
            // Drops the last path segment to get the parent folder. For /a/b/c.php the parts are
            // "", a, b and c.php; the empty first part adds nothing and suppresses the separator,
            // so the loop yields a/b.
            String[] tarrays = this.ftpRepoPath.Split("/".ToCharArray());
            String pathRepoFile = "";
            for (int i = 0; i < tarrays.Length - 1; i ++) {
                if (pathRepoFile.Length > 0)
                {
                    pathRepoFile += "/";
                }
                pathRepoFile += tarrays[i];
            }

            Ftp ftpCtrl = bfCtrl.createFtpInstance();
            bfCtrl.makeFullFtpPath(ftpCtrl, pathRepoFile);
        }

        public void makeMetaPath()
        {
            Ftp ftpCtrl = bfCtrl.createFtpInstance();
            bfCtrl.makeFullFtpPath(ftpCtrl, this.ftpMetaPath);
        }


        public void uploadCurrentFile()
        {
            com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[Backup] (ver:" + metaFile.currentVer.ver + ") [" + this.clientFilePath + "]");

            Ftp ftpCtrl = this.bfCtrl.createFtpInstance();
            ftpCtrl.upload(this.ftpRepoPath, this.clientFilePath);
            ftpCtrl.uploadString(this.MetaFilePath, MetaFile.toJsonStr(metaFile));
        }

        public void uploadNewFile()
        {
            FileInfo cf = new FileInfo(this.clientFilePath);
            if (!cf.Exists)
            {
                throw new Exception("Can not find the client file to upload. (" + clientFilePath + ")");
            }
            
            Ftp ftpCtrl = bfCtrl.createFtpInstance();

            // A new file.

            this.metaFile = new MetaFile();
            this.metaFile.initByFile(cf);
            // Both folder chains are created before uploading, since the content goes to the repo
            // path and the JSON to the meta folder.
            this.makeRepoPath();
            this.makeMetaPath();

            uploadCurrentFile();
        } 

        public int backup()
        {
            
            FileInfo clientFile = new FileInfo(this.clientFilePath);
            if (!clientFile.Exists)
            {
                return -1;
            }

            TimeSpan ts = this.metaFile.currentVer.modifyTime - clientFile.LastWriteTime;
            if (ts.Duration().TotalMilliseconds < 1000) {
                // Doesn't need to do Backup if modified time hasn't got any change.
                return 0;
            }

            try
            {
                Ftp ftpCtrl = bfCtrl.createFtpInstance();
                // Moves the previous content under the version number it had before backupFile
                // runs below; that ordering is what ties file.N to the right meta entry.
                ftpCtrl.rename(this.ftpRepoPath, ("/" + this.getContentVerPath(this.metaFile.currentVer)));
            }
            catch (Exception ex) {
                com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("Warning: 要備份至 meta 時, 已經找不到 repo 下的檔案了. (" + ftpRepoPath + ")");
                com.lanmeno.dsdeploy.util.Logger.getInstance().logException(ex);
                // If the repo file is gone, the rename fails, so the repo folder is recreated and
                // the backup continues with the new upload.
                this.makeRepoPath();
            }

            metaFile.backupFile(clientFile);

            uploadCurrentFile();
            return 1;
        }

        public void cleanBackup()
        {
            if (this.metaFile == null || this.metaFile.versions == null || this.metaFile.versions.Count == 0)
            {
                return;
            }

            int backVerLimit = this.metaFile.currentVer.ver - this.bfCtrl.VersionSize;
            if (backVerLimit < 1)
            {
                return;
            }

            // Find out the removable items.
            List<MetaVer> removeJobs = new List<MetaVer>();

            foreach (MetaVer mv in this.metaFile.versions)
            {
                if (mv.ver < backVerLimit) {
                    removeJobs.Add(mv);
                }
            }

            Ftp ftpCtrl = bfCtrl.createFtpInstance();

            foreach (MetaVer removeVer in removeJobs)
            {
                // The version leaves the meta even when its file cannot be deleted; the error is
                // logged and the loop moves on.
                this.metaFile.versions.Remove(removeVer);
                try
                {
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[Clean] (ver:" + removeVer.ver + ") [" + this.clientFilePath + "]");
                    ftpCtrl.delete(this.getContentVerPath(removeVer));
                }
                catch (Exception ex)
                {
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("Warning: 要清除時, 已經找不到該版本檔案了. (" + this.getContentVerPath(removeVer) + ")");
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logException(ex);
                }
            }

            // Meta JSON is rewritten once after all deletes, with the removed versions gone.
            ftpCtrl.uploadString(this.MetaFilePath, MetaFile.toJsonStr(this.metaFile));
        }

    }
}
