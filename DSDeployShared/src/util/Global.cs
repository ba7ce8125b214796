using System;
using System.IO;

namespace DSDeployShared.com.lanmeno.dsdeploy.util
{
    /// <summary>
    /// The deploy parts' Global is DSShared's (folders, file names, checkAndMakeDefaultDirectory),
    /// with the local backup-record folder that the FTP backup keeps beside a client file.
    /// </summary>
    public class Global : DSShared.com.lanmeno.dsclient.util.Global
    {
        public static string ObtarioDirName = ".obtario";

        /// <summary>
        /// The ".obtario" folder inside dir, created when missing.
        /// </summary>
        public static DirectoryInfo getObtarioDir(DirectoryInfo dir)
        {
            DirectoryInfo obtarioDir = new DirectoryInfo(Path.Combine(dir.FullName, ObtarioDirName));
            if (!obtarioDir.Exists)
            {
                obtarioDir.Create();
            }
            return obtarioDir;
        }
    }
}
