using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DSDeployShared.com.lanmeno.dsdeploy.backup.ftp;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using FluentFTP;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup
{
    /// <summary>
    /// The FTP backup server of BackupServer.ini: its connection, where a client file's copies go
    /// (the current copy under "repo", the record and older copies under "meta"), how a version is
    /// stored, and the backup trace.
    /// </summary>
    public class BackupFtpCtrl
    {
        /// <summary>Where the trace also goes (DSBackupUtil's output pane); null for the log only.</summary>
        public static IDebug TraceDebug = null;

        public BackupServerCtrl bsIni;

        public string ftpHost = "127.0.0.1";
        public int ftpPort = 21;
        public string ftpUser = "";
        public string ftpPassword = "";
        public string ftpRoot = "";

        public int VersionSize = 2;
        public bool Trace = false;
        public bool BackupPlainText = false;
        public bool EnableMetaZip = false;
        public bool EnableMetaCrypto = false;

        public void loadFromBackupServerIni(BackupServerCtrl ini)
        {
            bsIni = ini;
            ftpHost = ini.FtpHost;
            ftpPort = ini.FtpPort;
            ftpUser = ini.FtpUser;
            ftpPassword = ini.FtpPassword;
            ftpRoot = ini.FtpRoot == null ? "" : ini.FtpRoot.TrimEnd('/');
            VersionSize = ini.VersionSize;
            Trace = ini.Trace;
            BackupPlainText = ini.BackupPlainText;
            EnableMetaZip = ini.EnableMetaZip;
            EnableMetaCrypto = ini.EnableMetaCrypto;
        }

        public FtpClient connectFtpClient()
        {
            FtpClient client = new FtpClient(ftpHost, ftpPort, ftpUser, ftpPassword);
            if (bsIni != null)
            {
                client.ConnectTimeout = bsIni.ConnectTimeout;
                client.ReadTimeout = bsIni.ReadTimeout;
                client.DataConnectionConnectTimeout = bsIni.DataConnectionConnectTimeout;
                client.DataConnectionReadTimeout = bsIni.DataConnectionReadTimeout;
                client.SocketPollInterval = bsIni.SocketPollInterval;
                client.SocketKeepAlive = bsIni.SocketKeepAlive;
                client.TransferChunkSize = bsIni.TransferChunkSize;
                client.UploadRateLimit = bsIni.UploadRateLimit;
                client.DownloadRateLimit = bsIni.DownloadRateLimit;
                client.DataConnectionType = (FtpDataConnectionType)bsIni.DataConnectionType;
                client.SslProtocols = (System.Security.Authentication.SslProtocols)bsIni.SslProtocols;
            }
            if (Trace)
            {
                log("[FTP] connect {0}@{1}:{2} ...", ftpUser, ftpHost, ftpPort);
            }
            client.Connect();
            return client;
        }

        public Ftp createFtpInstance()
        {
            return new Ftp(this);
        }

        public void makeFullFtpPath(Ftp ftp, string path)
        {
            ftp.createDirectory(path);
        }

        #region paths
        /// <summary>
        /// "C:\Data\A.txt" gives "/c/data/a.txt", appended to the server root.
        /// </summary>
        public string ToFtpPath(string fullPath)
        {
            return ftpRoot + ("/" + fullPath.Replace(":", String.Empty).Replace("\\", "/")).ToLower().Replace("//", "/");
        }

        public string ToFtpRepoPath(string fullPath)
        {
            return ftpRoot + "/repo" + ToFtpPath(fullPath).Substring(ftpRoot.Length);
        }

        /// <summary>
        /// The folder that holds the file's record ("meta") and its older copies ("file.N").
        /// </summary>
        public string ToFtpMetaPath(string fullPath)
        {
            return ftpRoot + "/meta" + ToFtpPath(fullPath).Substring(ftpRoot.Length);
        }
        #endregion

        /// <summary>
        /// How a new version is stored, as BackupServer.ini sets it: zipped, and AES-encrypted with
        /// a key of its own kept in the record.
        /// </summary>
        public void initMetaVer(MetaVer ver)
        {
            if (EnableMetaZip)
            {
                ver.metaZip = new MetaVer.MetaZip();
                ver.metaZip.level = 6;
            }
            if (EnableMetaCrypto)
            {
                byte[] key = new byte[32];
                new RNGCryptoServiceProvider().GetBytes(key);
                ver.metaCrypto = new MetaVer.MetaCrypto();
                ver.metaCrypto.keyStr = Convert.ToBase64String(key);
                ver.metaCrypto.keySize = 256;
                ver.metaCrypto.ivSize = 16;
            }
        }

        #region download
        public MetaFile downloadMetaFile(FtpClient client, string metaPath)
        {
            byte[] data;
            if (!client.Download(out data, metaPath))
            {
                throw new Exception("Can not download the meta file. (" + metaPath + ")");
            }
            return MetaFile.toMetaFile(Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// Saves the stored copy at ftpPath into dir under its own name, unzipped and decrypted as
        /// ver says.
        /// </summary>
        public void downloadFile(FtpClient client, string ftpPath, MetaVer ver, string name, string dir)
        {
            string outputFilename = Path.Combine(dir, ftpPath.GetFtpFileName());
            if (Trace)
            {
                log("[Download] ({0}) (ver: {1}) {2} -> {3}", name, ver.ver, ftpPath, outputFilename);
            }
            downloadFile(client, ftpPath, ver, outputFilename);
        }

        public void downloadFile(FtpClient client, string ftpPath, MetaVer ver, string outputFilename)
        {
            string tmpFile = outputFilename + ".download";
            try
            {
                if (client.DownloadFile(tmpFile, ftpPath, FtpLocalExists.Overwrite) != FtpStatus.Success)
                {
                    throw new Exception("Can not download the file. (" + ftpPath + ")");
                }
                using (Stream input = new FtpFile(this, ftpPath).factoryDownloadFtpStream(File.OpenRead(tmpFile), ver))
                using (FileStream output = File.Create(outputFilename))
                {
                    input.CopyTo(output);
                }
            }
            finally
            {
                if (File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
            }
        }
        #endregion

        #region log
        public static void log(string format, params object[] args)
        {
            Logger.getInstance().log(format, args);
            if (TraceDebug != null)
            {
                TraceDebug.debug(args == null || args.Length == 0 ? format : String.Format(format, args));
            }
        }

        public static void logException(Exception ex)
        {
            Logger.getInstance().logException(ex);
            if (TraceDebug != null)
            {
                TraceDebug.writeException(ex);
            }
        }
        #endregion
    }
}
