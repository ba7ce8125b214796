using System;
using System.IO;
using FluentFTP;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup.ftp
{
    /// <summary>
    /// The FtpClient calls that the backup code makes in the form of an older FluentFTP, on the
    /// FluentFTP 33 API. fileExists/fileExistsKnown: when the target is known to be absent, no
    /// existence check is made. Progress reports are not given.
    /// </summary>
    public static class FtpClientCompat
    {
        public static FtpStatus Upload2(this FtpClient client, Stream stream, string remotePath, bool fileExists, bool fileExistsKnown,
            FtpRemoteExists existsMode, bool createRemoteDir, IProgress<double> progress)
        {
            return client.Upload(stream, remotePath, checkMode(fileExists, fileExistsKnown, existsMode), createRemoteDir);
        }

        public static FtpStatus UploadFile2(this FtpClient client, string localPath, string remotePath, bool fileExists, bool fileExistsKnown,
            FtpRemoteExists existsMode, bool createRemoteDir, FtpVerify verifyOptions, IProgress<double> progress)
        {
            return client.UploadFile(localPath, remotePath, checkMode(fileExists, fileExistsKnown, existsMode), createRemoteDir, verifyOptions);
        }

        public static bool Download(this FtpClient client, Stream outStream, string remotePath, IProgress<double> progress)
        {
            return client.Download(outStream, remotePath);
        }

        public static FtpStatus DownloadFile(this FtpClient client, string localPath, string remotePath, bool overwrite)
        {
            return client.DownloadFile(localPath, remotePath, overwrite ? FtpLocalExists.Overwrite : FtpLocalExists.Skip);
        }

        private static FtpRemoteExists checkMode(bool fileExists, bool fileExistsKnown, FtpRemoteExists mode)
        {
            if (fileExistsKnown && !fileExists && mode == FtpRemoteExists.Overwrite)
            {
                return FtpRemoteExists.NoCheck;
            }
            return mode;
        }
    }
}
