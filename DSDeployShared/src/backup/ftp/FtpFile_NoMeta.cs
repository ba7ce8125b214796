/*
 * Backs up one local file to a fixed FTP repository path and downloads it back. checkBackup skips
 * missing files, and skips plain-text files unless BackupPlainText is set. It then calls backup,
 * which uploads when the server has no copy or the local file is newer. Each upload rebuilds a
 * MetaFile from the local file, passes it to the base preparation step, sends the resulting
 * temporary file and deletes it afterwards. Results are returned as codes: 1 means uploaded, 0
 * means not needed, -1 means skipped or failed for good, and -2 means failed in a way that may be
 * retried.
 */
using System;
using System.IO;
using MINOZA;
using DSShared;
using DSDeployShared.com.lanmeno.dsdeploy.exception;
using FluentFTP;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp {

    public class FtpFile_NoMeta : FtpFile_Meta {

        public override String getActionName() => "NoMeta";

        public FtpFile_NoMeta(BackupFtpCtrl ctrl, String clientFilePath) : base(ctrl, clientFilePath) {
        }

        override protected void prepareUploadCurrentFile() {
            // The metadata comes from the local file's own information, not from a stored record;
            // the base overload then prepares the file found at UploadTmpPath.
            MetaFile mf = new MetaFile();
            mf.initByFile(new FileInfo(clientFilePath));
            prepareUploadCurrentFile(mf);
        }

        override public void uploadCurrentFile(FtpClient ftpClient, bool exist, bool existKnown) {
            this.prepareUploadCurrentFile();
            try {
                // The caller's knowledge of whether the remote file exists is passed through, with
                // overwrite enabled and no verification.
                ftpClient.UploadFile2(UploadTmpPath, ftpRepoPath, exist, existKnown, FtpRemoteExists.Overwrite, false, FtpVerify.None, null);
            } finally {
                // Running in finally removes the temporary file even when the upload throws.
                if (File.Exists(UploadTmpPath)) {
                    File.Delete(UploadTmpPath);
                }
            }
        }

        override public Int32 backup(FtpClient ftpClient) {
            FileInfo fi = new FileInfo(clientFilePath);
            if (!fi.Exists) {
                return -1;
            }

            if (!ftpClient.FileExists(ftpRepoPath)) {
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[Backup] [{0}] ({1}) BackupServer 尚無版本, 直接備一份上去.", this.getActionName(), clientFilePath);
                }
                // makeRepoPath is called only on the first upload; the later branch assumes the
                // path is already there.
                makeRepoPath(ftpClient);
                this.uploadCurrentFile(ftpClient, false, true);
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[Backup] [{0}] ({1}) 備份完成. ({2})", this.getActionName(), clientFilePath, ftpRepoPath);
                }
                return 1;
            }

            DateTime serverLastWriteTime = ftpClient.GetModifiedTime(ftpRepoPath);
            // The local file must be more than one second newer than the server copy. For example,
            // 1500 ms newer uploads, 800 ms does not, and an older local file gives a negative
            // difference and is skipped.
            if ((fi.LastWriteTimeUtc - serverLastWriteTime).TotalMilliseconds > 1000) {
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[Backup] [{0}] ({1}) 修改時間異動, 備一份上去. (Server: {2}, Client: {3})", this.getActionName(), clientFilePath, serverLastWriteTime.ToString(), fi.LastWriteTime.ToString());
                }
                this.uploadCurrentFile(ftpClient, true, true);
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[Backup] [{0}] ({1}) 備份完成. ({2})", this.getActionName(), clientFilePath, ftpRepoPath);
                }
                return 1;
            }

            // Unlike the other messages, this skip is logged even when Trace is off.
            BackupFtpCtrl.log("[skip] [{0}] ({1}) BackupServer 時間較新, 不用備份. (Server: {2}, Client: {3})", this.getActionName(), clientFilePath, serverLastWriteTime.ToString(), fi.LastWriteTime.ToString());
            return 0;
        }

        override public Int32 checkBackup(FtpClient ftpClient) {
            if (!File.Exists(clientFilePath)) {
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[skip] [{0}] ({1}) 檔案不存在, 不用備份.", this.getActionName(), clientFilePath);
                }
                return -1;
            }

            if (!this.bfCtrl.BackupPlainText && !FileFormat.IsSecuFileEx(this.clientFilePath)) {
                if (this.bfCtrl.Trace) {
                    BackupFtpCtrl.log("[skip] [{0}] ({1}) 明文檔案, 不用備份.", this.getActionName(), clientFilePath);
                }
                return -1;
            }

            try {
                return this.backup(ftpClient);
            } catch (DontRetryException dre) {
                BackupFtpCtrl.log("Error: check file backup error. (" + this.clientFilePath + ")");
                BackupFtpCtrl.logException(dre);
                return -1;
            } catch (Exception e) {
                BackupFtpCtrl.log("Error: check file backup error. (" + this.clientFilePath + ") (maybe retry)");
                BackupFtpCtrl.logException(e);
                return -2;
            }
        }

        override public void downloadCurrentFile(FtpClient ftpClient, String outputFilename) {
            MetaFile mf = new MetaFile();
            mf.initByFile(new FileInfo(clientFilePath));
            // The version to fetch is currentVer, taken from the local file's metadata, so the
            // local file must exist.
            this.downloadFile(ftpClient, this.ftpRepoPath, mf.currentVer, outputFilename);
        }

    }

}
