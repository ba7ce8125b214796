using System.Windows.Forms;
using Microsoft.Win32;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.util
{
    /// <summary>
    /// The icon Explorer shows for a vault drive letter
    /// (HKLM\...\Explorer\DriveIcons\&lt;letter&gt;\DefaultIcon): this program's own.
    /// </summary>
    public class RegCtrl
    {
        const string DRIVE_ICONS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\DriveIcons\";

        public static void RegDirveDefaultIcon(string letter)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DRIVE_ICONS + letter + @"\DefaultIcon"))
            {
                key.SetValue("", Application.ExecutablePath + ",0");
            }
        }

        public static void UnregDriveDefaultIcon(string letter)
        {
            Registry.LocalMachine.DeleteSubKeyTree(DRIVE_ICONS + letter, false);
        }
    }
}
