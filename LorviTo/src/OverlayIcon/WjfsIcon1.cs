/*
 * Supplies one Windows Explorer icon overlay, key.ico, and the COM registration that makes
 * Explorer load it. Explorer calls IsMemberOf for each item it draws and gets S_OK or S_FALSE.
 * Folders are turned down first. Files inside a vault are accepted at once. Other files are looked
 * up in WjfsIconCache, and only seven security types are accepted. GetOverlayInfo and GetPriority
 * tell Explorer which icon file to draw and the priority to give it. Register and Unregister add
 * and remove the registry key under ShellIconOverlayIdentifiers that points Explorer at this
 * class's CLSID.
 */
using System;
using System.Runtime.InteropServices;
using LorviTo;

namespace LorviTo.OverlayIcon
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("97189845-0001-0002-0001-886423509525")]
    [Serializable]
    public class WjfsIcon1 : IShellIconOverlayIdentifier
    {
        #region 常數
        /// <summary>
        /// These are the HRESULT values Explorer reads: 0 means the overlay applies or the call
        /// worked, 1 means it does not apply.
        /// </summary>
        const int S_OK = 0;
        const int S_FALSE = 1;
        const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;    // file is a directory
        #endregion

        /// <summary>
        /// Holds the start time of the cache lookup so the second trace line can report how long it
        /// took. It is reset only while tracing is on.
        /// </summary>
        DateTime mTimeStamp = DateTime.Now;
        #region IShellIconOverlayIdentifier 成員
        public int IsMemberOf(string path, uint attributes)
        {
            if (DSRuntime.TraceOverlayIcon)
            {
                DebugMgr.Trace("[{0:X8}]WjfsIcon1.IsMemberOf() {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, path);
            }

            #region 若是目錄, return 1
            // Folders are tested first, so they never reach the vault check or the cache lookup.
            if ((attributes & FILE_ATTRIBUTE_DIRECTORY) != 0)
            {
                return S_FALSE;
            }
            #endregion
            #region 若是虛擬金庫裡的檔案, return 0
            // Length > 3 keeps drive roots such as "C:\" (three characters) out of the vault
            // check. A vault file returns S_OK without using the cache.
            if (path.ToString().Length > 3 && FileOP.Vault.IsVaultPath(path))
            {
                return S_OK;
            }
            #endregion

            // The timer is restarted just before GetSecuType, so the "cost" in the trace below
            // measures only that lookup.
            if (DSRuntime.TraceOverlayIcon)
            {
                mTimeStamp = DateTime.Now;
            }
            IconType type = WjfsIconCache.GetSecuType(path);
            if (DSRuntime.TraceOverlayIcon)
            {
                DebugMgr.Trace("[{0:X8}]WjfsIcon1.IsMemberOf() {1}, cost={2} mini-seconds", System.Threading.Thread.CurrentThread.ManagedThreadId, path, (DateTime.Now - mTimeStamp).TotalMilliseconds);
            }
            // Only these seven types get key.ico. Every other type, including the FV types that
            // WjfsIcon2 handles, gets S_FALSE.
            switch (type)
            {
                case IconType.DS:
                case IconType.DS55R:
                case IconType.DS55W:
                case IconType.DMP:
                case IconType.MOSS:
                case IconType.ADP:
                case IconType.ADP_2:
                    return S_OK;
                default:
                    return S_FALSE;
            }
        }

        /// <summary>
        /// Setting flags to 1 tells Explorer that the buffer holds an icon file path, and iconIndex
        /// 0 picks the first icon in that file. SetIconFile is given the buffer and its size so it
        /// can write the path for key.ico.
        /// </summary>
        public int GetOverlayInfo(System.IntPtr iconFileBuffer, int iconFileBufferSize, out int iconIndex, out uint flags)
        {
            iconIndex = 0;
            flags = 1;    // ISIOI_ICONFILE

            try
            {
                LorviTo.IconAux.SetIconFile("key.ico", iconFileBuffer, iconFileBufferSize);
                return S_OK;
            }
            catch (System.Exception ex)
            {
                LorviTo.DebugMgr.Info(ex.Message + "\n" + ex.StackTrace);
                // A failure is logged, and the method returns 1, the same value as S_FALSE.
                return 1;
            }
        }

        public int GetPriority(out int priority)    // the lower the number, the higher its precedence
        {
            // The priority comes from a shared setting, so this class and WjfsIcon2 report the
            // same value.
            priority = DSRuntime.OverlayIconPriority;
            return S_OK;
        }
        #endregion

        #region 註冊與反註冊
        /// <summary>
        /// Regasm runs this during COM registration. Explorer orders its overlay subkeys by name
        /// and uses only the first few, so the final key name begins with two spaces to sort early.
        /// The three deletes first clear any key named with the "_", "00_" or " 00_" prefix and
        /// ignore errors when a key is absent.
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
                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\  00_" + t.Name);
                // The key's default value is the CLSID, in braces and upper case, for example
                // {97189845-0001-0002-0001-886423509525}. Writing under HKLM can fail, for
                // instance without admin rights; the error is logged and not thrown.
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

        /// <summary>
        /// Deletes only the two-space key that Register creates, then tells the shell that
        /// associations changed.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            System.Console.WriteLine("[移除]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);
            try
            {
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
