using System;
using System.IO;
using System.Text;
using DSDeployShared.com.lanmeno.dsdeploy.exception;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using FluentFTP;
using MINOZA;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp
{
    /// <summary>
    /// One client file under version history on the backup server: the current copy at
    /// ftpRepoPath ("&lt;root&gt;/repo/&lt;path&gt;"), the JSON record at MetaFilePath and the older copies
    /// "file.&lt;ver&gt;" beside it ("&lt;root&gt;/meta/&lt;path&gt;/"). LocalMeta also keeps the record beside
    /// the client file; NoMeta keeps none and compares modify times with the server's copy.
    /// </summary>
    public class FtpFile_Meta
    {
        public const string MetaFileName = "meta";
        public const string ContentFileName = "file";

        public BackupFtpCtrl bfCtrl;
        public string clientFilePath;
        public string clientFileDir;
        public MetaFile metaFile;
        public bool metaFileExist = false;
        public string ftpRepoPath;
        public string ftpMetaPath;
        public string UploadTmpPath;

        public string MetaFilePath
        {
            get { return ftpMetaPath + "/" + MetaFileName; }
        }

        public FtpFile_Meta(BackupFtpCtrl ctrl, string clientFilePath)
        {
            this.bfCtrl = ctrl;
            this.clientFilePath = clientFilePath;
            this.clientFileDir = Path.GetDirectoryName(clientFilePath);
            this.ftpRepoPath = ctrl.ToFtpRepoPath(clientFilePath);
            this.ftpMetaPath = ctrl.ToFtpMetaPath(clientFilePath);
            this.UploadTmpPath = GUtilCtrl.getInstance().getUserTmpPath(Path.GetFileName(clientFilePath) + "." + Guid.NewGuid().ToString("N") + ".upload");
        }

        public virtual string getActionName()
        {
            return "Meta";
        }

        public string getContentVerPath(MetaVer ver)
        {
            return ftpMetaPath + "/" + ContentFileName + "." + ver.ver;
        }

        /// <summary>
        /// The server's record, or null (metaFileExist false) when it has none.
        /// </summary>
        public virtual void loadMetaFile(FtpClient ftpClient)
        {
            metaFileExist = ftpClient.FileExists(MetaFilePath);
            metaFile = metaFileExist ? bfCtrl.downloadMetaFile(ftpClient, MetaFilePath) : null;
            if (bfCtrl.Trace)
            {
                BackupFtpCtrl.log("[Meta] [{0}] ({1}) MetaFile: {2}", getActionName(), clientFilePath, metaFileExist ? "ver " + metaFile.currentVer.ver : "none");
            }
        }

        public virtual void uploadMetaFile(FtpClient ftpClient)
        {
            MemoryStream msMeta = new MemoryStream(Encoding.UTF8.GetBytes(MetaFile.toJsonStr(metaFile)));
            ftpClient.Upload2(msMeta, MetaFilePath, metaFileExist, true, FtpRemoteExists.Overwrite, true, null);
            metaFileExist = true;
        }

        public virtual void makeRepoPath(FtpClient ftpClient)
        {
            ftpClient.CreateDirectory(ftpRepoPath.GetFtpDirectoryName(), true);
        }

        /// <summary>
        /// Backs the file up when needed: -1 skipped (missing, plain text) or failed for good, -2
        /// failed and may be retried, 0 the server's copy is current, 1 uploaded.
        /// </summary>
        public virtual int checkBackup(FtpClient ftpClient)
        {
            if (!File.Exists(clientFilePath))
            {
                if (bfCtrl.Trace)
                {
                    BackupFtpCtrl.log("[skip] [{0}] ({1}) file not found.", getActionName(), clientFilePath);
                }
                return -1;
            }
            if (!bfCtrl.BackupPlainText && !FileFormat.IsSecuFileEx(clientFilePath))
            {
                if (bfCtrl.Trace)
                {
                    BackupFtpCtrl.log("[skip] [{0}] ({1}) plain file, not backed up.", getActionName(), clientFilePath);
                }
                return -1;
            }
            try
            {
                loadMetaFile(ftpClient);
                if (metaFile == null)
                {
                    uploadNewFile(ftpClient);
                    return 1;
                }
                return backup(ftpClient);
            }
            catch (DontRetryException dre)
            {
                BackupFtpCtrl.log("Error: check file backup error. (" + clientFilePath + ")");
                BackupFtpCtrl.logException(dre);
                return -1;
            }
            catch (Exception e)
            {
                BackupFtpCtrl.log("Error: check file backup error. (" + clientFilePath + ") (maybe retry)");
                BackupFtpCtrl.logException(e);
                return -2;
            }
        }

        /// <summary>
        /// 0 when the file's modify time is within a second of the current version's, else 1 after
        /// storing it as a new version. Needs metaFile.
        /// </summary>
        public virtual int backup(FtpClient ftpClient)
        {
            FileInfo clientFile = new FileInfo(clientFilePath);
            if (!clientFile.Exists)
            {
                throw new DontRetryException("Can not find the client file to upload. (" + clientFilePath + ")");
            }
            if ((metaFile.currentVer.modifyTime - clientFile.LastWriteTime).Duration().TotalMilliseconds < 1000)
            {
                if (bfCtrl.Trace)
                {
                    BackupFtpCtrl.log("[Backup] [{0}] ({1}) (Ver: {2}) unchanged.", getActionName(), clientFilePath, metaFile.currentVer.ver);
                }
                return 0;
            }
            return backup_Ver(ftpClient, clientFile);
        }

        /// <summary>
        /// The current copy moves to "file.&lt;ver&gt;", the client file becomes the next version, and
        /// versions below current − VersionSize are removed.
        /// </summary>
        public virtual int backup_Ver(FtpClient ftpClient, FileInfo clientFile)
        {
            try
            {
                ftpClient.Rename(ftpRepoPath, getContentVerPath(metaFile.currentVer));
            }
            catch (Exception ex)
            {
                BackupFtpCtrl.log("Warning: the current copy is gone from the repo. (" + ftpRepoPath + ")");
                BackupFtpCtrl.logException(ex);
                makeRepoPath(ftpClient);
            }

            metaFile.backupFile(clientFile);
            bfCtrl.initMetaVer(metaFile.currentVer);
            uploadCurrentFile(ftpClient, false, true);
            cleanBackup(ftpClient);
            uploadMetaFile(ftpClient);
            if (bfCtrl.Trace)
            {
                BackupFtpCtrl.log("[Backup] [{0}] ({1}) (Ver: {2}) done. ({3})", getActionName(), clientFilePath, metaFile.currentVer.ver, ftpRepoPath);
            }
            return 1;
        }

        public virtual void uploadNewFile(FtpClient ftpClient)
        {
            FileInfo clientFile = new FileInfo(clientFilePath);
            if (!clientFile.Exists)
            {
                throw new DontRetryException("Can not find the client file to upload. (" + clientFilePath + ")");
            }
            metaFile = new MetaFile();
            metaFile.initByFile(clientFile);
            bfCtrl.initMetaVer(metaFile.currentVer);
            makeRepoPath(ftpClient);
            ftpClient.CreateDirectory(ftpMetaPath, true);
            uploadCurrentFile(ftpClient, ftpClient.FileExists(ftpRepoPath), true);
            uploadMetaFile(ftpClient);
            if (bfCtrl.Trace)
            {
                BackupFtpCtrl.log("[Backup] [{0}] ({1}) (Ver: 1) new file. ({2})", getActionName(), clientFilePath, ftpRepoPath);
            }
        }

        protected void cleanBackup(FtpClient ftpClient)
        {
            int backVerLimit = metaFile.currentVer.ver - bfCtrl.VersionSize;
            foreach (MetaVer mv in metaFile.versions.ToArray())
            {
                if (mv.ver >= backVerLimit)
                {
                    continue;
                }
                metaFile.versions.Remove(mv);
                try
                {
                    if (bfCtrl.Trace)
                    {
                        BackupFtpCtrl.log("[Clean] [{0}] ({1}) (ver: {2})", getActionName(), clientFilePath, mv.ver);
                    }
                    ftpClient.DeleteFile(getContentVerPath(mv));
                }
                catch (Exception ex)
                {
                    BackupFtpCtrl.log("Warning: clean file failed. (" + getContentVerPath(mv) + ")");
                    BackupFtpCtrl.logException(ex);
                }
            }
        }

        protected virtual void prepareUploadCurrentFile()
        {
            prepareUploadCurrentFile(metaFile);
        }

        /// <summary>
        /// Writes the client file to UploadTmpPath, stored as the current version of mf says.
        /// </summary>
        protected virtual void prepareUploadCurrentFile(MetaFile mf)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UploadTmpPath));
            using (Stream output = new FtpFile(bfCtrl, clientFilePath).factoryUploadFtpStream(File.Create(UploadTmpPath), mf.currentVer))
            using (FileStream input = new FileStream(clientFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                input.CopyTo(output);
            }
        }

        public virtual void uploadCurrentFile(FtpClient ftpClient, bool exist, bool existKnown)
        {
            prepareUploadCurrentFile();
            try
            {
                ftpClient.UploadFile2(UploadTmpPath, ftpRepoPath, exist, existKnown, FtpRemoteExists.Overwrite, false, FtpVerify.None, null);
            }
            finally
            {
                if (File.Exists(UploadTmpPath))
                {
                    File.Delete(UploadTmpPath);
                }
            }
        }

        /// <summary>
        /// Restores the current version into outputFilename.
        /// </summary>
        public virtual void downloadCurrentFile(FtpClient ftpClient, string outputFilename)
        {
            loadMetaFile(ftpClient);
            downloadFile(ftpClient, ftpRepoPath, metaFile.currentVer, outputFilename);
        }

        public virtual void downloadFile(FtpClient ftpClient, string path, MetaVer ver, string outputFilename)
        {
            bfCtrl.downloadFile(ftpClient, path, ver, outputFilename);
        }
    }
}
