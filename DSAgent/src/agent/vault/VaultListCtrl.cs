/*
 * Saves the vault list to a per-user ini file and decides whether a file path lies inside a vault.
 * Both jobs read the vault list held by the VaultMgr passed to the constructor. isVaulePath first
 * tests the lowercased path as given. For a mapped network drive it then asks Windows for the
 * drive's share name and tests again. The drive arrival and removal handlers only log.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using DSShared.com.lanmeno.dsclient.sharpCUtil;
using DSShared.com.lanmeno.dsclient.shell;
using DSAgent.com.lanmeno.dsclient.debug;

using DSAgent.com.lanmeno.dsclient.agent;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.util.task.controller;
using DSShared.com.lanmeno.dsclient.util;
using Microsoft.Win32;

using System.Threading;
using DSShared.com.lanmeno.dsclient.vault;
using DSShared.com.lanmeno.dsclient.device;



namespace DSAgent.com.lanmeno.dsclient.agent.vault
{
    public class VaultListCtrl
    {

        /// <summary>
        /// Shared with the owning VaultMgr; its vaultList is read fresh on every call, so list
        /// changes show up at once.
        /// </summary>
        private VaultMgr vaultMgr;



        public VaultListCtrl(VaultMgr vm)
        {
            this.vaultMgr = vm;
        }

        /// <summary>
        /// Takes a root such as "Z:" and returns a code that maps onto the DriveType values below.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern DriveType GetDriveType([MarshalAs(UnmanagedType.LPStr)] string lpRootPathName);

        public enum DriveType : uint
        {
            Unknown = 0,
            Error = 1,
            Removable = 2,
            Fixed = 3,
            Remote = 4,
            CDROM = 5,
            RAMDisk = 6
        }

        /// <summary>
        /// Returns 0 on success and fills remoteName with the share a local drive letter is mapped
        /// to; length is the buffer size.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Auto, SetLastError = true)]
#pragma warning disable CS3000 // Non CLS 相容方法的存取範圍不影響 CLS 相容性。
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);
#pragma warning restore CS3000 // Non CLS 相容方法的存取範圍不影響 CLS 相容性。

        public void writeAvailableVaultList()
        {
            String path = GUtilCtrl.getInstance().getUserSettingPath("AvailableVaultList.ini");

            FileStream fs = null;
            int retry = 0;// add @2018.07.27, 可能有多個程序寫檔, 避免同時寫檔。
            while (true)
            {
                try
                {
                    // FileMode.Create truncates the file, and FileShare.None makes a second writer
                    // fail here, so the exception is swallowed and retried.
                    fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                }
                catch (Exception)
                {
                }

                if (fs != null)
                    break;

                retry++;
                // The loop gives up when the 11th open fails, after about 10 one-second sleeps.
                if (retry > 10)
                    break;

                System.Threading.Thread.Sleep(1000); // 1 秒
            }

            // If every attempt failed, the old file is left as it was and nothing is reported.
            if (fs == null)
                return;


            StreamWriter swTemp = new StreamWriter(fs);

            try
            {
                foreach (Vault v in vaultMgr.vaultList)
                {
                    v.writeToIni(swTemp);
                }

            }
            finally
            {
                // The writer is closed first so its buffered ini text is flushed before the stream
                // closes.
                swTemp.Close();
                fs.Close();
            }
        }

        public bool isVaulePath(String path)
        {
            if (!AgentMgr.getInstance().uiMode.isSupportVault())
            {
                DebugConsole.debug("(IsVaultPath) not support vault. ({0})", path);
                return false;
            }

            // At least two characters are needed because the drive letter is taken from
            // Substring(0, 2) below.
            if (path == null || path.Length < 2)
            {
                DebugConsole.debug("(IsVaultPath) path < 2 ({0})", path);
                return false;
            }

            String lowPath = path.ToLower();



            foreach (Vault v in this.vaultMgr.vaultList)
            {
                if (lowPath.StartsWith(v.lowPath))
                {
                    DebugConsole.debug("(IsVaultPath) match vault ({0}) ({1})", path, v.path);
                    return true;
                }
            }

            // A UNC path has no drive letter to resolve, so a miss in the direct match is final.
            if (path.StartsWith(@"\\"))
            {
                DebugConsole.debug("(IsVaultPath) network path ({0})", path);
                return false; // UNC Path 不檢查。
            }


            // For example, "Z:\Docs\a.txt" gives the drive "Z:".
            String drive = path.Substring(0, 2);
            if (GetDriveType(drive) != DriveType.Remote)
            {
                DebugConsole.debug("(IsVaultPath) not network driver ({0}) ({1})", path, drive);
                return false;
            }

            StringBuilder share = new StringBuilder(1024);
            // The capacity in characters; WNetGetConnection may change it through ref.
            int size = 1024;

            if (WNetGetConnection(drive, share, ref size) == 0)
            {
                // This rebuilds the path on the share. For example, if Z: maps to "\\srv\share",
                // then "z:\docs\a.txt" becomes "\\srv\share\docs\a.txt" and is tested against each
                // vault.
                String lowShare = share.ToString().ToLower() + lowPath.Substring(2);

                foreach (Vault v in this.vaultMgr.vaultList)
                {
                    if (lowShare.StartsWith(v.lowPath))
                    {
                        DebugConsole.debug("(IsVaultPath) match by share-name ({0}) ({1}) ({2})", path, share.ToString(), v.path);
                        return true;
                    }
                }
            }


            DebugConsole.debug("(IsVaultPath) not match ({0})", path);
            return false;
        }

        



        /// <summary>
        /// Only logs the event, and adds the share name when the drive is a network drive.
        /// </summary>
        public void OnDriveArrived(object sender, DriveDetectorEventArgs e) {
            if (e.IsNet) {
                DebugConsole.debug(ConsoleColor.DarkMagenta,
                    "OnDriveArrived: {0}, IsNet: {1}, IsMedia: {2}, ShareName: {3}",
                    e.Drive,
                    e.IsNet,
                    e.IsMedia,
                    e.ShareName);
            } else {
                DebugConsole.debug(ConsoleColor.DarkMagenta,
                    "OnDriveArrived: {0}, IsNet: {1}, IsMedia: {2}",
                    e.Drive,
                    e.IsNet,
                    e.IsMedia);
            }
        }

        /// <summary>
        /// Only logs which drive was removed.
        /// </summary>
        public void OnDriveRemoved(object sender, DriveDetectorEventArgs e) {
            DebugConsole.debug(ConsoleColor.DarkMagenta, "OnDriveRemoved: {0}", e.Drive);
        }

    }
}
