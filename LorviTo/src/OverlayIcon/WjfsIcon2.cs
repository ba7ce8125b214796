/*
 * Supplies a second Explorer icon overlay, key2.ico, for files whose type from WjfsIconCache is
 * one of the three FV types. Its COM class is registered the same way as WjfsIcon1. Explorer calls
 * IsMemberOf for each item and draws the icon named by GetOverlayInfo where the answer is S_OK.
 * There is no vault check and no tracing, so every non-folder path goes straight to the cache
 * lookup.
 */
using System;
using System.Runtime.InteropServices;
using LorviTo;

namespace LorviTo.OverlayIcon
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("97189845-0001-0002-0002-886423509525")]
    [Serializable]
    public class WjfsIcon2 : IShellIconOverlayIdentifier
    {
        #region 常數
        const int S_OK = 0;
        const int S_FALSE = 1;
        /// <summary>
        /// Checked against the attribute bits Explorer passes, so folders are turned down before
        /// any lookup.
        /// </summary>
        const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;    // file is a directory
        #endregion

        #region IShellIconOverlayIdentifier 成員
        public int IsMemberOf(string path, uint attributes)
        {
            #region 若是目錄, return 1
            if ((attributes & FILE_ATTRIBUTE_DIRECTORY) != 0)
            {
                return S_FALSE;
            }
            #endregion

            // Unlike WjfsIcon1, this lookup has no length check and no vault check in front of it.
            IconType type = WjfsIconCache.GetSecuType(path);
            switch (type)
            {
                // Only FV, FV_ACL and FV_3 accept the overlay. The seven types that WjfsIcon1
                // claims fall through to S_FALSE here.
                case IconType.FV:
                case IconType.FV_ACL:
                case IconType.FV_3:
                    return S_OK;
                default:
                    return S_FALSE;
            }
        }

        public int GetOverlayInfo(System.IntPtr iconFileBuffer, int iconFileBufferSize, out int iconIndex, out uint flags)
        {
            iconIndex = 0;
            // Flag 1 means the buffer holds a file path, and iconIndex 0 is the first icon in
            // key2.ico.
            flags = 1;    // ISIOI_ICONFILE

            try
            {
                LorviTo.IconAux.SetIconFile("key2.ico", iconFileBuffer, iconFileBufferSize);
                return S_OK;
            }
            catch (System.Exception ex)
            {
                LorviTo.DebugMgr.Info(ex.Message + "\n" + ex.StackTrace);
                // Returns 1, the same value as S_FALSE, after logging the exception.
                return 1;
            }
        }

        public int GetPriority(out int priority)    // the lower the number, the higher its precedence
        {
            // This uses the same shared setting as WjfsIcon1, so both overlays compete at one
            // priority.
            priority = DSRuntime.OverlayIconPriority;
            return S_OK;
        }
        #endregion

        #region 註冊與反註冊
        /// <summary>
        /// The three deletes clear keys named with the "_", "00_" or " 00_" prefix plus the class
        /// name, and ignore any that are missing. The key is then recreated with two leading spaces
        /// so it sorts early among Explorer's overlay keys.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void Register(Type t)
        {
            System.Console.WriteLine("[安裝]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);
            try
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\_" + t.Name);
            }
            catch (System.Exception)
            {
            }
            try
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\00_" + t.Name);
            }
            catch (System.Exception)
            {
            }
            try
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\ 00_" + t.Name);
            }
            catch (System.Exception)
            {
            }
            Microsoft.Win32.RegistryKey key;
            try
            {
                // The default value becomes this class's CLSID in braces and upper case.
                // SHCNE_ASSOCCHANGED then makes the shell reload its icons.
                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\  00_" + t.Name);
                key.SetValue(string.Empty, t.GUID.ToString("B").ToUpper());
                key.Close();
                // 通告系統更新
                ShellInterop.SHChangeNotify(ShellConstants.SHCNE_ASSOCCHANGED, 0, System.IntPtr.Zero, System.IntPtr.Zero);
            }
            catch (System.Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            System.Console.WriteLine("[移除]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);
            try
            {
                // Removes the two-space key, then notifies the shell. An error is logged and not
                // thrown.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\  00_" + t.Name);
                // 通告系統更新
                ShellInterop.SHChangeNotify(ShellConstants.SHCNE_ASSOCCHANGED, 0, System.IntPtr.Zero, System.IntPtr.Zero);
            }
            catch (System.Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
        #endregion
    }
}
