using System.Collections.Generic;
using FluentFTP;

namespace DSBackupUtil.com.lanmeno.deploy.backup.form
{
    /// <summary>
    /// One entry of the backup server's tree: the root ("/") for null, else a listed file or
    /// folder. children stays null until the entry is expanded.
    /// </summary>
    public class FtpFileSystemInfo
    {
        public FtpListItem item;
        public List<FtpFileSystemInfo> children;

        public FtpFileSystemInfo(FtpListItem item)
        {
            this.item = item;
        }

        public string FullName
        {
            get { return item == null ? "/" : item.FullName; }
        }

        public string Name
        {
            get { return item == null ? "/" : item.Name; }
        }

        public bool IsDirectory
        {
            get { return item == null || item.Type == FtpFileSystemObjectType.Directory; }
        }
    }
}
