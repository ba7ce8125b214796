/*
 * Decides whether a path lies inside one of the agent's vaults. When there is no modeCtrl or the
 * UI mode does not support vaults, the list is empty and every check answers false. A path is
 * lowercased and matched by prefix against each vault's lowPath. A path on a mapped network drive
 * is also resolved to its remote name with WNetGetConnection and matched again, so the same vault
 * is found through either form of the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSLib.com.lanmeno.dslib.form.vault.outofvault;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSShared.com.lanmeno.dsclient.vault;

namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class VaultHelper {

        /// <summary>
        /// Win32 drive type lookup; the DriveType enum below mirrors its return values.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern DriveType GetDriveType([MarshalAs(UnmanagedType.LPStr)]string lpRootPathName);

        /// <summary>
        /// Returns 0 on success and writes the remote name of a mapped local drive into remoteName.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)]
                                         string localName,
                                         [MarshalAs(UnmanagedType.LPTStr)]
                                         StringBuilder remoteName, ref int length);

        public enum DriveType : uint {
            Unknown = 0,
            Error = 1,
            Removable = 2,
            Fixed = 3,
            Remote = 4,
            CDROM = 5,
            RAMDisk = 6
        }
        
        public static List<Vault> queryVaultList() {
            if (GUICtrl.getInstance().modeCtrl == null || !GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault()) {
                return new List<Vault>();
            }

            // A null reply from the agent becomes an empty list so callers can always iterate it.
            List<Vault> vaultList = GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().queryVaultList();
            if (vaultList == null) {
                vaultList = new List<Vault>();
            }

            return vaultList;
        }

        public static bool isInVault(List<Vault> vaultList ,String path) {
            if (GUICtrl.getInstance().modeCtrl == null || !GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault()) {
                return false;
            }

            return isVaulePath(vaultList, path);
        }

        public static bool isVaulePath(List<Vault> vaultList, String path) {
            if (GUICtrl.getInstance().modeCtrl == null || !GUICtrl.getInstance().modeCtrl.uiMode.isSupportVault()) {
                return false;
            }

            // At least two characters are needed for the drive prefix taken below.
            if (path == null || path.Length < 2) {
                return false;
            }
            path = path.ToLower();
            foreach (Vault vault in vaultList) {
                if (path.StartsWith(vault.lowPath)) {
                    return true;
                }
            }

            // A UNC path that matched no vault directly is not resolved any further.
            if (path.StartsWith(@"\\")) {
                return false;
            }

            // The first two characters form the drive root, such as "z:".
            string root = path.Substring(0, 2);
            if (GetDriveType(root) != DriveType.Remote) {
                return false;
            } else {
                // The buffer holds 1024 characters; a longer remote name makes the call return
                // non-zero, and the path then counts as outside every vault.
                var remoteName = new StringBuilder(1024);
                var length = 1024;

                if (WNetGetConnection(root, remoteName, ref length) == 0) {
                    // For example, "z:\docs\a.txt" on a drive mapped to "\\srv\share" becomes
                    // "\\srv\share\docs\a.txt", which is then matched against each vault prefix.
                    String realDriver = remoteName.ToString().ToLower() + path.Substring(2);

                    foreach (Vault vault in vaultList) {
                        if ( realDriver.StartsWith(vault.lowPath)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
