/*
 * Downloads a selected FTP node to a local directory, choosing between a plain transfer and a
 * version-aware one driven by a meta file. Paths that contain "/meta/" go to the meta handler.
 * Other paths are treated as repository files, and their meta file is looked for at the same path
 * with "/repo/" swapped for "/meta/" plus a trailing "/meta". All transfers use DataModel's shared
 * FtpClient and BackupFtpCtrl, so a connection must already exist.
 */
using DSBackupUtil.com.lanmeno.deploy.backup.form;
using DSDeployShared.com.lanmeno.dsdeploy.backup;
using DSDeployShared.com.lanmeno.dsdeploy.backup.ftp;
using FluentFTP;
using System;
using System.IO;

namespace DSBackupUtil.com.lanmeno.deploy.backup
{
    public class DownloadCtrl
    {
        public void downloadFtpFile(FtpFileSystemInfo item, String outputDir)
        {
            String ftpPath = item.FullName;
            if (ftpPath.IndexOf("/meta/") != -1)
            {
                this.downloadMetaFtpFile(item, outputDir);
            }
            else
            {
                this.downloadRepoFtpFile(item, outputDir);
            }
        }

        public void downloadRepoFtpFile(FtpFileSystemInfo item, String outputDir)
        {
            String ftpPath = item.FullName;
            // Example: "/x/repo/doc.txt" maps to "/x/meta/doc.txt/meta". A path without "/repo/"
            // is unchanged, and the meta lookup is skipped.
            String metaPath = ftpPath.Replace("/repo/", "/meta/");
            MetaFile meta = null;
            if (metaPath != ftpPath)
            {
                metaPath = metaPath + "/meta";
                if (DataModel.getInstance().ftpClient.FileExists(metaPath))
                {
                    meta = DataModel.getInstance().backupFtpCtrl.downloadMetaFile(DataModel.getInstance().ftpClient, metaPath);
                }
            }
            
            // Without a meta file the remote file is copied as it is, overwriting any local file
            // of the same name; with one, the controller downloads the meta's current version.
            if (meta == null)
            {
                String outfile = Path.Combine(outputDir, item.Name);
                DataModel.getInstance().ftpClient.DownloadFile(outfile, ftpPath, overwrite: true);
            }
            else
            {
                DataModel.getInstance().backupFtpCtrl.downloadFile(DataModel.getInstance().ftpClient, ftpPath, meta.currentVer, item.Name, outputDir);
            }
        }

        public void downloadMetaFtpFile(FtpFileSystemInfo item, String outputDir)
        {
            String metaFtpPath = item.FullName;
            // metaParent is the name of the item's parent directory, e.g. "doc.txt" for
            // "/x/meta/doc.txt/meta".
            String metaParent = metaFtpPath.GetFtpDirectoryName().GetFtpFileName();

            // The meta file itself is saved locally as "<parent>.meta", e.g. "doc.txt.meta".
            if (metaFtpPath.EndsWith("meta"))
            {
                DataModel.getInstance().ftpClient.DownloadFile(Path.Combine(outputDir, metaParent+".meta"), metaFtpPath, overwrite: true);
            }
            else
            {
                String ftpName = metaFtpPath.GetFtpFileName();

                // Names starting with "file" carry a version as extension, e.g. "file.3" gives
                // metaVer 3. A non-numeric extension makes Convert throw, and a name without an
                // extension makes Substring throw. Version 0 or lower downloads nothing.
                if (ftpName.StartsWith("file"))
                {
                    String metaFtpDir = metaFtpPath.GetFtpDirectoryName() + "/meta";
                    MetaFile meta = DataModel.getInstance().backupFtpCtrl.downloadMetaFile(DataModel.getInstance().ftpClient, metaFtpDir);
                    int metaVer = Convert.ToInt32(Path.GetExtension(ftpName).Substring(1));
                    if (metaVer > 0)
                    {
                        MetaVer currMetaVer = meta.getVersion(metaVer);
                        DataModel.getInstance().backupFtpCtrl.downloadFile(DataModel.getInstance().ftpClient, metaFtpPath, currMetaVer, metaParent, outputDir);
                        // The file the controller wrote under its FTP name is renamed to
                        // "<parent>.<version>". Any older file with that name is deleted first,
                        // because File.Move does not overwrite.
                        File.Delete(Path.Combine(outputDir, metaParent + "." + metaVer));
                        File.Move(Path.Combine(outputDir, ftpName), Path.Combine(outputDir, metaParent + "." + metaVer));
                    }
                }
                else
                {
                    DataModel.getInstance().ftpClient.DownloadFile(Path.Combine(outputDir, ftpName), metaFtpPath, overwrite: true);
                }
            }
        }
    }
}
