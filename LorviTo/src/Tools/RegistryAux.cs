using System;
using Microsoft.Win32;

namespace LorviTo.Tools
{
    /// <summary>
    /// Registry lookups of the extension.
    /// </summary>
    public class RegistryAux
    {
        const string OVERLAY_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\  00_";

        public static bool IsKeyExist(RegistryKey root, string subkey)
        {
            using (RegistryKey key = root.OpenSubKey(subkey, false))
            {
                return key != null;
            }
        }

        public static object GetValue(RegistryKey root, string subkey, string name)
        {
            using (RegistryKey key = root.OpenSubKey(subkey, false))
            {
                return (key == null) ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// Checks that the keys the extension was registered with (its overlay icons, its menu
        /// handler) are still there and logs the ones that are gone.
        /// </summary>
        public static void CheckDSNeedRegistryKey()
        {
            RegistryKey[] roots = { Registry.LocalMachine, Registry.LocalMachine, Registry.ClassesRoot };
            string[] keys = {
                OVERLAY_KEY + "WjfsIcon1",
                OVERLAY_KEY + "WjfsIcon2",
                @"*\shellex\ContextMenuHandlers\BelroVio"
            };
            for (int i = 0; i < keys.Length; i++)
            {
                try
                {
                    if (!IsKeyExist(roots[i], keys[i]))
                        DebugMgr.Warning("[CheckDSNeedRegistryKey] missing {0}\\{1}", roots[i].Name, keys[i]);
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);
                }
            }
        }
    }
}
