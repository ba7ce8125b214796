/*
 * Assigns security levels to newly created empty files, using rules read from a prop file under
 * DSRuntime.DSHome. HookOnCreateFile passes OnCreateFile to a native hook library. For each
 * created file, the callback checks login, existence, zero length and payload type, then asks the
 * singleton for the first matching rule set. If a process with the looked-up name is running, it
 * launches DSAux.exe with the file, key and level. On first use, the singleton's constructor reads
 * the "SecurityLevels" list and one "SecurityLevel_<name>" rule string per entry.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using MINOZA.Core;
using System.Runtime.InteropServices;
using System.IO;
using LorviTo.Utils;

namespace LorviTo.FileOP
{
    class SecurityLevelModifier
    {
        private List<SecurityLevelMatcher> mMatchers = new List<SecurityLevelMatcher>();
        static SecurityLevelModifier mInstance;
        static string TORTOISE_PROP = (DSRuntime.DSHome + "\\.config\\ap\\tortoiseproc.exe.prop");
        static string mPrivateKey = null;

        public static string PrivateKey
        {
            get
            {
                if (mPrivateKey == null)
                {
                    mPrivateKey = ClientStub_CSharp.ClientStub.GetPrivateKey(DSRuntime.DSServerIP, DSRuntime.DSServerPort, DSRuntime.ClientStubServlet);
                }
                return mPrivateKey;
            }
        }

        static void OnCreateFile(string fullname)
        {
            try
            {
                if (!DSRuntime.IsLogin)
                {
                    DebugMgr.Info("尚未登入系統，略過不處理.. {0}", fullname);
                    return;
                }
                FileInfo info = new FileInfo(fullname);
                if (!info.Exists)
                {
                    DebugMgr.Info("檔案不存在，略過不處理.. {0}", fullname);
                    return;
                }
                if (info.Length != 0)
                {
                    DebugMgr.Info("檔案大小不為 0，略過不處理.. {0}", fullname);
                    return;
                }
                if (fullname.ToLower() == TORTOISE_PROP.ToLower())
                {
                    DebugMgr.Warning("需Skip... 否則會造成 loop.. {0}", TORTOISE_PROP);
                    return;
                }
                if (DSCoreAPI.GetPayloadType(fullname) >= 0)
                {
                    DebugMgr.Info("已經是密文，無需處理... {0}", fullname);
                    return;
                }
                // The first created file builds the singleton, so the prop file is read at that
                // point.
                SecurityLevelMatcher matcher = SecurityLevelModifier.GetInstance().GetMatcher(fullname);
                if (matcher != null)
                {
                    // The helper is launched only while at least one process with that name
                    // exists; otherwise the match is only logged.
                    if (Process.GetProcessesByName("TortoiseProc").Length != 0)
                    { // 存在小烏龜的行為
                        DebugMgr.Info("符合條件，呼叫DSAux.exe來進行... {0}", fullname);
                        // Started without waiting; the helper's exit code is not checked.
                        Process process = new Process();
                        process.StartInfo.FileName = Path.Combine(DSRuntime.DSHome, "DSAux.exe");
                        // The file name and the key are quoted; the level is a number.
                        process.StartInfo.Arguments = string.Format("ModifySecurityLevel \"{0}\" \"{1}\" {2}",
                            fullname, PrivateKey, matcher.GetSecurityLevel());
                        process.StartInfo.UseShellExecute = false;
                        process.Start();
                    }
                    else
                    {
                        DebugMgr.Info("符合條件，但小烏龜不存在... {0}", fullname);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        private delegate bool Install_OnCreateFileDelegate(
            OnCreateFileDelegate on_create_file);

        /// <summary>
        /// Native code passes the path as a UTF-16 string pointer.
        /// </summary>
        private delegate void OnCreateFileDelegate(
            [MarshalAs(UnmanagedType.LPWStr)] string src);
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays reachable and is not
        /// garbage collected while the hook can still call it.
        /// </summary>
        static OnCreateFileDelegate on_create_file_delegate = OnCreateFile;

        /// <summary>
        /// Does nothing when the prop file is missing. Otherwise it resolves the
        /// WJExpHok_OnCreateFile export from hModule and hands it the callback.
        /// </summary>
        public static void HookOnCreateFile(IntPtr hModule)
        {
            if (!DSCoreAPI.FileExists(TORTOISE_PROP))
            {
                DebugMgr.Warning("tortoiseproc.exe.prop不存在 {0}，不執行 hook_on_create_file ", TORTOISE_PROP);
                return;
            }

            Install_OnCreateFileDelegate install_on_create = (Install_OnCreateFileDelegate)DLLWrapper.GetFunctionAddress(hModule,
                "WJExpHok_OnCreateFile",
                typeof(Install_OnCreateFileDelegate));
            if (install_on_create == null)
            {
                DebugMgr.Error("Error!! Unable to load func WJExpHok_Install_XP(). error={0}", Marshal.GetLastWin32Error());
                return;
            }
            install_on_create(on_create_file_delegate);
        }

        public static SecurityLevelModifier GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new SecurityLevelModifier();
            }
            return mInstance;
        }

        /// <summary>
        /// Returns the text of the first line that starts with prop, taken between the first and
        /// second '=', e.g. "SecurityLevels=A|B" gives "A|B". A matching line with no '=' gives "",
        /// and any read error gives null. Because this is a prefix test, "SecurityLevel_A" also
        /// matches a "SecurityLevel_AB=" line if that line comes first.
        /// </summary>
        private static string ReadProps(string prop)
        {
            try
            {
                StreamReader reader = new StreamReader(TORTOISE_PROP);
                string s;
                string value = null;
                while ((s = reader.ReadLine()) != null)
                {
                    if (s.IndexOf(prop) == 0)
                    {
                        string[] strArray = s.Split('=');
                        if (strArray.Length < 2)
                        {
                            value = "";
                        }
                        else
                        {
                            value = strArray[1];
                        }
                        break;
                    }
                }
                reader.Close();
                return value;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private SecurityLevelModifier()
        {
            try
            {
                if (!DSCoreAPI.FileExists(TORTOISE_PROP))
                {
                    DebugMgr.Error("tortoiseproc.exe.prop不存在 {0}", TORTOISE_PROP);
                    return;
                }

                // E.g. "SecurityLevels=Secret|Internal" leads to reads of SecurityLevel_Secret and
                // SecurityLevel_Internal; names whose rules are empty or fail to parse are
                // dropped.
                string str = ReadProps("SecurityLevels");
                DebugMgr.Info("讀取 SecurityLevels {0}", str);
                if (str == null)
                {
                    return;
                }
                string[] strArray = str.Split('|');
                DebugMgr.Info("偵測到機密等級定義..");
                for (int i = 0; i < strArray.Length; i++)
                {
                    
                    string prop = "SecurityLevel_" + strArray[i];
                    string rules = ReadProps(prop);
                    if ((rules != null) && (rules.Length != 0))
                    {
                        SecurityLevelMatcher item = new SecurityLevelMatcher(strArray[i]);
                        if (item.ParseRules(rules))
                        {
                            mMatchers.Add(item);
                        }
                    }
                }
                // Sorting by ascending level makes GetMatcher return the lowest-numbered level
                // when several match; List.Sort is unstable, so equal levels have no fixed order.
                mMatchers.Sort(SecurityLevelMatcherComparison);
                for (int j = 0; j < mMatchers.Count; j++)
                {
                    DebugMgr.Info(mMatchers[j].ToString());
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public SecurityLevelMatcher GetMatcher(string fullname)
        {
            // Only the file name is matched, never the folder.
            string filename = Path.GetFileName(fullname);
            for (int i = 0; i < mMatchers.Count; i++)
            {
                if (mMatchers[i].IsMatch(filename))
                {
                    return mMatchers[i];
                }
            }
            return null;
        }

        // 規則的比較函數
        private static int SecurityLevelMatcherComparison(SecurityLevelMatcher x, SecurityLevelMatcher y)
        {
            return x.GetSecurityLevel().CompareTo(y.GetSecurityLevel());
        }
    }
}
