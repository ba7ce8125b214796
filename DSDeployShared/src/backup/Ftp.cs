using System;
using System.IO;
using System.Text;
using DSDeployShared.com.lanmeno.dsdeploy.backup.ftp;
using FluentFTP;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup
{
    /// <summary>
    /// The backup server's file operations for FtpFile and FtpFile2, each on a connection of its
    /// own.
    /// </summary>
    public class Ftp
    {
        private BackupFtpCtrl bfCtrl;

        public Ftp(BackupFtpCtrl ctrl)
        {
            bfCtrl = ctrl;
        }

        public string downloadString(string path)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                byte[] data;
                if (!client.Download(out data, path))
                {
                    throw new Exception("Can not download " + path);
                }
                return Encoding.UTF8.GetString(data);
            }
        }

        public void uploadString(string path, string str)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                client.Upload(Encoding.UTF8.GetBytes(str), path, FtpRemoteExists.Overwrite, true);
            }
        }

        /// <summary>
        /// The client file becomes the copy of version ver, stored as ver says.
        /// </summary>
        public void upload(FtpFile file, MetaVer ver)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                using (Stream output = file.factoryUploadFtpStream(client.OpenWrite(file.getContentFilePath(ver)), ver))
                using (FileStream input = new FileStream(file.clientFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    input.CopyTo(output);
                }
                client.GetReply();
            }
        }

        public void upload(string remotePath, string localPath)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, true);
            }
        }

        public void delete(string path)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                client.DeleteFile(path);
            }
        }

        public void rename(string path, string dest)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                client.Rename(path, dest);
            }
        }

        public long getFileSize(string path)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                long size = client.GetFileSize(path);
                if (size < 0)
                {
                    throw new FileNotFoundException("No such file on the backup server.", path);
                }
                return size;
            }
        }

        /// <summary>
        /// FTP keeps no creation time: the modify time of the server's copy.
        /// </summary>
        public DateTime getFileCreatedDateTime(string path)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                DateTime dt = client.GetModifiedTime(path);
                if (dt == DateTime.MinValue)
                {
                    throw new FileNotFoundException("No such file on the backup server.", path);
                }
                return dt;
            }
        }

        public void createDirectory(string path)
        {
            using (FtpClient client = bfCtrl.connectFtpClient())
            {
                client.CreateDirectory(path, true);
            }
        }
    }
}
