using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;

using Wjfs.Shared;

namespace LorviTo.OverlayIcon
{
    /// <summary>
    /// 路徑資訊相關方法
    /// </summary>
    internal class PathInfo
    {
        #region WIN32 API defs.
        private enum DriveType : uint
        {
            Unknown = 0,
            Error = 1,
            Removable = 2,
            Fixed = 3,
            Remote = 4,
            CDROM = 5,
            RAMDisk = 6
        }
        #endregion

        #region Fields 私有成員
        /// <summary>
        /// Disk 資訊
        /// </summary>
        private static Hashtable mDiskInfo = new Hashtable();
        /// <summary>
        /// System 路徑清單
        /// </summary>
        private static List<string> mSystemDirs = new List<string>();
        private static String[] mIgnoreExts = {
                                                 ".exe", ".dll", ".ocx", ".com", ".sys", ".drv", ".ime", ".otf", ".fon",
                                                 ".ttc", ".ttf", ".bin", ".tsp", ".lnk", ".bat",
                                                 ".wnjrdr", ".wnjlck", ".wnjbak", ".scf"
                                              };
        /// <summary>
        /// excel 2003 暫存檔 regexp matcher
        /// </summary>
        private static Regex __hex_matcher__ = new Regex(@"^[a-f0-9]{8}$");
        #endregion
        #region Constructors 建構方法
        #endregion
        #region Methods 操作

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern DriveType GetDriveType(
            [In, MarshalAs(UnmanagedType.LPStr)] string lpRootPathName);
        /// <summary>
        /// The drive table is rebuilt only when the number of logical drives changes, so swapping
        /// one letter for another keeps stale types.
        /// </summary>
        private static void LoadDiskInfo()
        {
            String[] arr = Environment.GetLogicalDrives();
            if (arr.Length != mDiskInfo.Count)
            {
                mDiskInfo.Clear();
                foreach (string drv in arr)
                {
                    DriveType dt = GetDriveType(drv);
                    mDiskInfo.Add(drv, dt);
                }
            }
        }
        /// <summary>
        /// 判斷是否是網路磁碟
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsNetworkPath(string path)
        {
            if (path == null || path.Length < 3)
            {
                return false;
            }

            // 加入判斷, 為網路路徑, 則不取檔
            if (path[0] == '\\' && path[1] == '\\') return true;

            LoadDiskInfo();
            // The first three characters are taken as the root key, e.g. "C:\" from
            // "C:\docs\a.txt", matching the format GetLogicalDrives returns.
            string drive = path.Substring(0, 3); // 磁碟機代號, 如 c:\
            if (mDiskInfo.ContainsKey(drive) &&
                (DriveType)mDiskInfo[drive] == DriveType.Remote)
            { // 如果是網路型磁碟機
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判斷路徑是否有效
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsValidPath(string path)
        {
            if (path == null || path.Length < 3)
            {
                return false;
            }

            // The pattern needs only a letter and a colon at the start, because the trailing
            // backslash may repeat zero times; "c:x" matches too.
            Regex reg = new Regex("^[a-z]\\:\\\\*", RegexOptions.IgnoreCase);
            if (reg.IsMatch(path) && path.Length >= 3)
            { // 如果 是類 ntfs /fat32 磁碟格式, 而且 d:\ 至少有這麼長
                return true;
            }

            if (path.IndexOf(@"\\") == 0)
            { // 如果是網路型磁碟機, 路徑型式會是以 "\\" 開頭
                // The count starts at 2 for the leading pair. "\\ip\share\f" gives 4 with no
                // trailing backslash and is accepted; "\\ip\share\" is rejected.
                int cnt = 2; // 算出反斜成數
                for (int i = 2; i < path.Length; i++)
                {
                    if (path[i] == '\\')
                    {
                        cnt++;
                    }
                }
                if (cnt > 4 || (cnt == 4 && path[path.Length - 1] != '\\'))
                { // 如果反斜線數大於 \\ip\share\folder, 或是等於, 而且最後不是反斜線, 則是檔案
                    return true;
                }
            }
            DebugMgr.Info("[非法路徑]{0}", path);
            return false;
        }

        private static List<string> SystemDirs
        {
            get
            {
                // The lock makes the one-time fill happen on only one thread; callers still
                // enumerate the list outside the lock.
                lock (mSystemDirs)
                {
                    if (mSystemDirs.Count == 0)
                    {
                        mSystemDirs.Add(Environment.GetEnvironmentVariable("windir").ToLower());
                        if (Environment.GetEnvironmentVariable("ProgramData") != null)
                        { // 這個環境變數在XP沒有.
                            mSystemDirs.Add(Environment.GetEnvironmentVariable("ProgramData").ToLower());
                        }
                        mSystemDirs.Add(Environment.GetEnvironmentVariable("ProgramFiles").ToLower());
                        // Only AMD64 processes report this value, so a 32-bit process on 64-bit
                        // Windows does not add the x86 folder here.
                        if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64")
                        {
                            mSystemDirs.Add(Environment.GetEnvironmentVariable("ProgramFiles(x86)").ToLower());
                        }
                        mSystemDirs.Add(Path.Combine(Environment.GetEnvironmentVariable("UserProfile").ToLower(), "AppData").ToLower());
                        mSystemDirs.Add(Path.Combine(Environment.GetEnvironmentVariable("UserProfile").ToLower(), ".dsclient").ToLower());
                        mSystemDirs.Add(Path.Combine(Environment.GetEnvironmentVariable("UserProfile").ToLower(), "NTUSER.DAT").ToLower());
                    }
                    return mSystemDirs;
                }
            }
        }
        public static bool IsSystemPath(string path)
        {
            foreach (string p in SystemDirs)
            {
                // This is a plain prefix test and is case sensitive, so the caller must pass a
                // lowercased path; e.g. "c:\windows2" also matches "c:\windows".
                if (path.IndexOf(p) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //判斷是不是16進位數
        private bool OnlyHexInString(string test)
        {
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// 判斷是否為 Excel 2003 緩衝檔 --
        ///  若沒有副檔名, 檔名部份又只有 16 進位數字的, 即為 Excel 2003 緩衝檔
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsExcel2003TempFile(string path)
        {
            string extName = Path.GetExtension(path);
            // Only names with no extension can qualify, and Path.GetExtension returns empty for
            // those.
            if (extName != string.Empty)
            {
                return false;
            }
            string fileName = Path.GetFileName(path);
            // The match is lowercase only and exactly eight hex digits; e.g. "1a2b3c4d" matches,
            // while "1A2B3C4D" does not.
            return __hex_matcher__.IsMatch(fileName);
        }

        /// <summary>
        /// 判斷是否為 Office 文件暫存檔
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool MatchIgnoreRules(string path)
        {
            bool cond;
            cond = IsExcel2003TempFile(path); // ignore? -- is excel
            if (cond)
            {
                DebugMgr.Info("IsExcel2003TempFile()成立 -- {0}", path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判斷是否為略過的副檔名 --
        /// 可被略過的副檔名需自行定義
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsSkipExt(string path)
        {
            // The text after the last dot is compared, even if that dot belongs to a folder name.
            int pos = path.LastIndexOf(".");
            if (pos < 0)
            { // 沒有任何副檔名, 不略過
                return false;
            }
            string newPath = path.Substring(pos).ToLower();
            foreach (string iExt in mIgnoreExts)
            {
                if (iExt == newPath)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsSkipExt(FileInfo fi)
        {
            string newPath = fi.Extension.ToLower();
            foreach (string iExt in mIgnoreExts)
            {
                if (iExt == newPath)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsSkipPath(string path)
        {
            /** 略過條件 **/
            if (IsSkipExt(path))
            { // 略過的副檔名 (比對副檔名，以 開發者 定義的來)
                return true;
            }
            // A drive root given as "d:\." must not be skipped, or the icon for the root is not
            // shown.
            if (path.Length == 4 && path.Substring(1) == ":\\.")
            { // 路徑為 d:\.時不略過 -- 因此項用在 Root 的註冊上, 要有這個處理, 否則圖示不會顯示
                return false;
            }
            if (!IsValidPath(path))
            { // 非有效路徑
                return true;
            }
            // System folders are skipped only when the runtime says they are not encrypted.
            if (!DSRuntime.EncryptSystemFolder && IsSystemPath(path))
            { // 系統路徑下的檔案略過
                return true;
            }
            /** 略過條件 **/
            if (MatchIgnoreRules(path))
            { // 判斷略過規則
                return true;
            }
            return false;
        }
        #endregion
        #region Properties 屬性
        #endregion
    }
}
