/*
 * Keeps versioned backups of one local file on an FTP server, under a folder derived from the
 * client path by the controller. That folder holds a JSON meta file listing the versions, plus one
 * content copy per version named file.N. Call loadMetaFile or uploadNewFile first, because backup
 * dereferences metaFile.currentVer. The backup method uploads a new version only when the local
 * write time moved by a second or more. The cleanBackup method then deletes versions older than
 * the controller's VersionSize window and rewrites the meta. The two stream factories wrap FTP
 * streams with optional Rijndael encryption (IV sent first) and a single-entry zip, and they
 * mirror each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp
{
    public class FtpFile
    {
        public const String MetaFolderName = ".metafolder";
        public const String MetaFileName = ".meta";
        public const String ContentFileName = "file";

        /// <summary>
        /// Local path of the file being backed up; the FTP paths below are all derived from it in
        /// the constructor.
        /// </summary>
        public String clientFilePath; // Eg. /home/user/sync/var/vhost/site.example/www/index_uat.php
        public String ClientDirPath
        {
            get
            {
                FileInfo fi = new FileInfo(this.clientFilePath);
                return fi.Directory.FullName;
            }
        }

        /// <summary>
        /// FTP folder standing for the client file; the meta file and every numbered content copy
        /// live inside it.
        /// </summary>
        public String ftpFullPath;  // Eg. /home/sys_user/data/home/user/sync/var/vhost/site.example/www/index_uat.php/
        public String MetaFilePath
        {
            get
            {
                return this.ftpFullPath + "/" + FtpFile.MetaFileName;
            }
        }

        /// <summary>
        /// Content copy of the current version. For example, if ftpFullPath is /r/x.php and the
        /// current version is 3, this gives /r/x.php/file.3.
        /// </summary>
        public String ContentFilePath {
            get {
                return this.ftpFullPath + "/" + FtpFile.ContentFileName + "." + this.metaFile.currentVer.ver;
            }
        }
        public String getContentFilePath(MetaVer ver)
        {
            return this.ftpFullPath + "/" + FtpFile.ContentFileName + "." + ver.ver;
        }

        public MetaFile metaFile;

        public BackupFtpCtrl bfCtrl;

        public FtpFile(BackupFtpCtrl ctrl, String clientFilePath)
        {
            this.bfCtrl = ctrl;
            this.clientFilePath = clientFilePath;
            this.ftpFullPath = bfCtrl.ToFtpPath(clientFilePath);
        }

        
        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////

        public void loadMetaFile()
        {
            // Never assigned in this method, so the finally block does nothing here.
            FileInfo localTmpFile = null;

            try
            {
                Ftp ftpCtrl = bfCtrl.createFtpInstance();
                String metaJsonStr = ftpCtrl.downloadString(this.MetaFilePath);

                // Any failure, such as a missing meta file or unparsable JSON, leaves metaFile
                // null. cleanBackup treats null as nothing to clean.
                this.metaFile = MetaFile.toMetaFile(metaJsonStr);
            }
            catch (Exception)
            {
                this.metaFile = null;
            }
            finally {
                if (localTmpFile != null)
                {
                    localTmpFile.Delete();
                }
            }
        }

        public void makeFilePath()
        {
            Ftp ftpCtrl = bfCtrl.createFtpInstance();
            // Creates the folder chain for ftpFullPath through the controller, so later uploads
            // into it have a target.
            bfCtrl.makeFullFtpPath(ftpCtrl, this.ftpFullPath);
        }

        public void uploadCurrentFile()
        {
            com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[Backup] (ver:" + metaFile.currentVer.ver + ") [" + this.clientFilePath + "]");

            Ftp ftpCtrl = this.bfCtrl.createFtpInstance();
            // The meta JSON is written only after this content upload returns, so a throwing
            // upload leaves the stored meta unchanged.
            ftpCtrl.upload(this, metaFile.currentVer);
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
            // Builds fresh meta from the local file; any meta already on the server is replaced by
            // the upload below.
            this.metaFile.initByFile(cf);

            uploadCurrentFile();
        } 

        /// <summary>
        /// Returns -1 when the local file is missing, 0 when nothing changed, and 1 after uploading
        /// a new version.
        /// </summary>
        public int backup()
        {
            
            FileInfo clientFile = new FileInfo(this.clientFilePath);
            if (!clientFile.Exists)
            {
                return -1;
            }

            // Duration makes the test symmetric, so the local file being older or newer counts the
            // same. For example, a gap of 0.4 s is treated as unchanged and returns 0, while a gap
            // of 1.2 s triggers a backup.
            TimeSpan ts = this.metaFile.currentVer.modifyTime - clientFile.LastWriteTime;
            if (ts.Duration().TotalMilliseconds < 1000) {
                // Doesn't need to do Backup if modified time hasn't got any change.
                return 0;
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

            // Versions below current minus VersionSize go. With current 10 and VersionSize 3 the
            // limit is 7, so versions 1 to 6 are removed and 7 to 10 kept. With current 3 the
            // limit is 0 and the method returns early.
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
                // The entry leaves the meta even if the FTP delete below fails; the failure is
                // only logged and the loop goes on.
                this.metaFile.versions.Remove(removeVer);
                try
                {
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[Clean] (ver:" + removeVer.ver + ") [" + this.clientFilePath + "]");
                    ftpCtrl.delete(this.getContentFilePath(removeVer));
                }
                catch (Exception ex)
                {
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("Error: Clean file failed. (" + this.getContentFilePath(removeVer) + ")");
                    com.lanmeno.dsdeploy.util.Logger.getInstance().logException(ex);
                }
            }

            // Meta is rewritten once, after all deletes, reflecting every removed version.
            ftpCtrl.uploadString(this.MetaFilePath, MetaFile.toJsonStr(this.metaFile));
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////
        
        #region 壓縮 加密 解密 解壓縮

        public System.IO.Stream factoryUploadFtpStream(System.IO.Stream ftpOutputStream, MetaVer ver) {
            // Layers stack outward: the crypto stream wraps the FTP stream, and the zip stream
            // wraps that. Written data is therefore compressed first and then encrypted. Closing
            // the returned outermost stream is what finishes the zip and the final cipher block.
            Stream outputStream = ftpOutputStream;

            if (ver.metaCrypto != null) {
                byte[] key = Convert.FromBase64String(ver.metaCrypto.keyStr);
                byte[] iv = new byte[ver.metaCrypto.ivSize];
                // The random IV goes to the raw FTP stream unencrypted, ahead of the ciphertext;
                // factoryDownloadFtpStream reads exactly ivSize bytes back from the start.
                new RNGCryptoServiceProvider().GetNonZeroBytes(iv);
                outputStream.Write(iv, 0, iv.Length);

                Rijndael rijndael = new RijndaelManaged();
                rijndael.KeySize = ver.metaCrypto.keySize;
                outputStream = new CryptoStream(outputStream, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            }

            if (ver.metaZip != null)
            {
                ZipOutputStream zipOutput = new ZipOutputStream(outputStream);
                zipOutput.SetLevel(ver.metaZip.level);
                if (ver.metaZip.password != null && ver.metaZip.password.Length > 0) {
                    zipOutput.Password = ver.metaZip.password;
                }
                // The single entry is always named file; the download side just opens the first
                // entry without checking its name.
                ZipEntry entry = new ZipEntry(Path.GetFileName(FtpFile.ContentFileName));
                zipOutput.PutNextEntry(entry);
                outputStream = zipOutput;
            }

            return outputStream;
        }

        public System.IO.Stream factoryDownloadFtpStream(System.IO.Stream ftpInputStream, MetaVer ver)
        {
            Stream inputStream = ftpInputStream;

            // Must mirror the upload layering: read the raw IV, then decrypt, then unzip.
            if (ver.metaCrypto != null)
            {
                byte[] key = Convert.FromBase64String(ver.metaCrypto.keyStr);
                byte[] iv = new byte[ver.metaCrypto.ivSize];
                if (inputStream.Read(iv, 0, iv.Length) != iv.Length)
                {
                    throw new ApplicationException("Failed to read IV from stream.");
                }

                Rijndael rijndael = new RijndaelManaged();
                rijndael.KeySize = ver.metaCrypto.keySize;
                inputStream = new CryptoStream(inputStream, rijndael.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            }

            if (ver.metaZip != null)
            {
                ZipInputStream zipInput = new ZipInputStream(inputStream);
                if (ver.metaZip.password != null && ver.metaZip.password.Length > 0)
                {
                    zipInput.Password = ver.metaZip.password;
                }
                // Positions the stream at the start of the first entry's data; any later entries
                // are not read.
                zipInput.GetNextEntry();
                inputStream = zipInput;
            }

            return inputStream;
        }

        #endregion

    }
}
