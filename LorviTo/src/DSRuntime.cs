/*
 * Gathers the client's runtime settings and environment checks as static, lazily cached
 * properties. Most values come from DSSetting.ini in the program folder, a key=value
 * explorer.exe.prop file under .config\ap, a per-user DSUI.ini or ConfigList.ini, and each backing
 * field holds a sentinel (-1, 0 or null) until its first read. Login state is probed by looking
 * for the agent and UI processes at most once a second; a change of state or of process id resets
 * the cached working mode and fires LogonChangedNotifier. It also opens files through
 * ProcessLauncher or the DSExec.exe helper and answers small questions about the OS, the current
 * process and file extensions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LorviTo.Tools;
using Microsoft.Win32;
using LorviTo.ContextMenu;
using System.Diagnostics;
using LorviTo.FileOP;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.sessionfile;

namespace LorviTo
{
    public class DSRuntime
    {
        const string COMPANY_NAME = "Lanmeno";
        const string mDsRegHome = @"SYSTEM\CurrentControlSet\Services\OsrDt";
        /// <summary>
        /// Computed once on first access and reused for the life of the process; every path built
        /// from DSHome below depends on it.
        /// </summary>
        static string mDSHome = null;
        public static string DSHome
        {
            get
            {
                if (mDSHome == null)
                {
                    // A 32-bit process on 64-bit Windows sees x86 here, but its %ProgramFiles%
                    // already expands to the (x86) folder, so both branches reach the same install
                    // folder.
                    if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64") 
                        mDSHome = Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\D-Security");
                    else
                        mDSHome = Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\D-Security");
                }
                return mDSHome;
            }
        }

        /// <summary>
        /// IsLogin re-probes processes only when more than CHECK_PERIOD (one second) has passed
        /// since this time stamp; MinValue forces a probe on the first read.
        /// </summary>
        static DateTime mLastLoginCheck = DateTime.MinValue;
        static TimeSpan CHECK_PERIOD = new TimeSpan(0, 0, 1);
        static bool mIsLogin = false;
        static int mLastAgentId = 0;
        static string mProductName = null;
        static int mWorkingMode = -1;
        /// <summary>
        /// Cache fields set to -1 mean "not read yet"; once filled from explorer.exe.prop they are
        /// not re-read unless the stored value is itself -1.
        /// </summary>
        static int mCacheNeworkIcon = -1, mEncryptSystemFolder = -1, mNetworkIconChangeNotify = -1;
        /// <summary>
        /// Built during static initialization, so the ini path is fixed from DSHome the first time
        /// the class is touched.
        /// </summary>
        static IniFile gDSSetting = new IniFile(DSHome + @"\DSSetting.ini");
        /// <summary>
        /// Null until ReadExplorerProps first loads the prop file; after that it is never reloaded,
        /// even if loading failed partway.
        /// </summary>
        static Dictionary<String, String> mExplorerProps = null;
        static string mDSCommPort = null;
        static string mDSServerIP = null;
        static int mDSServerPort = 0;

        static string mWebRoot = null;
        static string mClientStubServlet = null;

        static int mDisableFileChangeNotify = -1;
        static int mDisableSocketFileChangeNotify = -1;
        static int mDisableFileOP = -1;

        static int mUseDSPhotoViewerAsDefault = -1;
        static int mIgnoreNetworkIcon = -1;
        static int mAllocConsole = -1;
        static int mDishookCtrlShiftF5 = -1;
        static int mTraceOverlayIcon = -1;
        static int mOverlayIconPriority = -1;
        static int mMayDefaultAction = -1;

        /// <summary>
        /// Returns true and the process id for the first same-session process of that name that
        /// passes ProcessMutex.checkProcessMutex and, with check_home, runs from under DSHome.
        /// </summary>
        static bool IsProcessExist(string processName, bool check_home, out int pid)
        {
            pid = 0;
            // Under Mono another process shows as mono-sgen, with mono as its main module, and
            // named mutexes don't cross processes: the candidates are the lock files
            // DS_<NAME>.EXE_<pid>.mutex of the per-process mutexes (DSShared's MonoSessionMutex)
            // in DSHome, the program folder, which stands for "runs from DSHome".
            if (MonoSessionMutex.IsMono)
            {
                try
                {
                    // Example: for "DSUI" and a file DS_DSUI.EXE_1234.mutex, the name without
                    // extension is DS_DSUI.EXE_1234 and the text after the prefix parses as pid
                    // 1234.
                    string prefix = "DS_" + processName.ToUpper() + ".EXE_";
                    foreach (string f in Directory.GetFiles(DSHome, prefix + "*.mutex"))
                        if (int.TryParse(Path.GetFileNameWithoutExtension(f).Substring(prefix.Length), out pid)
                            && SessionMutexUtil.getInstance().checkProcessMutex(processName + ".exe", pid))
                            return true;
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);
                }
                // TryParse may have written a pid for a file that then failed the mutex check, so
                // it is cleared before reporting no match.
                pid = 0;
                return false;
            }
            Process[] ps = Process.GetProcessesByName(processName);
            foreach (Process p in ps)
            {
                // Processes in other logon sessions are ignored, so only a login inside the
                // caller's own session counts.
                if (p.SessionId != Process.GetCurrentProcess().SessionId)
                    continue;
                try
                {
                    // Reading MainModule or the mutex of a process owned by another account can
                    // throw; the catch below logs it and moves on to the next candidate.
                    if (ProcessMutex.checkProcessMutex(p))            
                    {
                        if (check_home)
                        {  
                            // Case-insensitive substring test: the executable path must contain
                            // the DSHome folder somewhere.
                            if(!p.MainModule.FileName.ToUpper().Contains(DSHome.ToUpper()))
                                continue;

                            pid = p.Id;
                            return true;
                        }
                        else
                        {
                            pid = p.Id;
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);                    
                }
            }
            return false;
        }
        /// <summary>
        /// Clearing the cache makes the next WorkingMode read fetch the mode again for the new
        /// login state.
        /// </summary>
        static void LogonChanged(bool is_login)
        {
            mWorkingMode = -1;
        }

        /// <summary>
        /// Logged in means DSAgent runs in this session and DSUI runs in this session from under
        /// DSHome; between probes the previous answer is returned.
        /// </summary>
        public static bool IsLogin
        {
            get
            {
                bool prev_login = mIsLogin;
                bool hasAgentIdChanged = false;
                // The second test also triggers a probe when the clock has been set back by more
                // than the period.
                if (DateTime.Now - mLastLoginCheck > CHECK_PERIOD || mLastLoginCheck - DateTime.Now > CHECK_PERIOD )
                {
                    mLastLoginCheck = DateTime.Now;
                    mIsLogin = false;
                    int tempAgentId = 0;

                    bool isDSAgentExist = IsProcessExist("DSAgent", false, out tempAgentId);
                    // Both calls write tempAgentId, so after a successful pair it holds the DSUI
                    // process id; when DSAgent is missing DSUI is not probed and the id stays 0.
                    bool isDSUIExist = isDSAgentExist && IsProcessExist("DSUI", true, out tempAgentId);
                    mIsLogin = (isDSAgentExist &&  isDSUIExist);

                    if (mIsLogin)
                    {
                        // A new id while still logged in signals that the processes were
                        // restarted, which is reported like a login change.
                        if (tempAgentId != mLastAgentId)
                        {
                            mLastAgentId = tempAgentId;
                            hasAgentIdChanged = true;
                        }
                    }
                }

                // Outside a probe both tests are false, so notifications only happen on the read
                // that detected the change.
                if (hasAgentIdChanged || prev_login != mIsLogin)
                {
                    LogonChanged(mIsLogin);
                    LogonChangedNotifier.FireLogonChanged(mIsLogin);
                }
                return mIsLogin;
            }
        }
        /// <summary>
        /// Looks up the extension under HKEY_CLASSES_ROOT, follows its default value to the file
        /// class and tests for shell\open there, e.g. ".txt" whose default is "txtfile" checks
        /// txtfile\shell\open. FileInfo is built outside the try, so an invalid path throws to the
        /// caller.
        /// </summary>
        public static bool HasOpenVerb(string filename)
        {
            String extName = (new FileInfo(filename)).Extension;
            try
            {
                if (!RegistryAux.IsKeyExist(Registry.ClassesRoot, extName))                
                    return false;

                String className = (String)RegistryAux.GetValue(Registry.ClassesRoot, extName, "");
                // With no class name, an open verb registered directly under the extension key is
                // accepted.
                if (className == null || className.Length == 0)
                    return RegistryAux.IsKeyExist(Registry.ClassesRoot, extName + @"\shell\open");
                return RegistryAux.IsKeyExist(Registry.ClassesRoot, className + @"\shell\open");                
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Tries ProcessLauncher first; only when it reports failure is the file handed to
        /// DSExec.exe in the program folder, and any error there is only logged.
        /// </summary>
        public static void ShellExec(string filename)
        {
            if(ProcessLauncher.Launch(filename))
                return;

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = DSHome + "\\DSExec.exe";
                psi.Arguments = "\"" + filename + "\"";
                psi.WindowStyle = ProcessWindowStyle.Hidden;

                // Redirecting standard output requires UseShellExecute to be false; the path is
                // quoted so names with spaces reach DSExec as one argument.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                Process proc = Process.Start(psi);
                // Blocks until DSExec closes its output, which normally means until it exits.
                String out_msg = proc.StandardOutput.ReadToEnd();

                if (out_msg != null)
                {
                    // Output starting with "ShellExecuteOK" is treated as success; anything else
                    // is logged as a warning with the full text.
                    if (out_msg.IndexOf("ShellExecuteOK") == 0)
                        DebugMgr.Info(out_msg);
                    else
                        DebugMgr.Warning("***** DSExec *****\n{0}\n***** Finish *****", out_msg);
                }
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }
        /// <summary>
        /// Cached after the first read; an empty value or a read failure falls back to a fixed
        /// default name.
        /// </summary>
        public static string ProductName
        {
            get
            {
                if (mProductName != null)
                    return mProductName;
                try
                {
                    mProductName = DSRuntime.DSSetting.Read("ProductName", "DSSetting");
                    if (mProductName == null || mProductName.Length == 0)
                        mProductName = "D-Security";
                }
                catch (Exception)
                {
                    mProductName = "D-Security";
                }
                return mProductName;
            }
        }
        /// <summary>
        /// Cached until LogonChanged clears it. When logged out the value comes from UI_Mode in the
        /// UISetting section, when logged in from D_InterfaceBroker; a missing or non-numeric value
        /// leaves -1, which is returned and retried on the next read.
        /// </summary>
        public static int WorkingMode
        {
            get
            {
                if (mWorkingMode != -1)
                    return mWorkingMode;
                try
                {
                    // Reading IsLogin here may itself fire LogonChanged, which clears the cache
                    // before the new value is stored.
                    if (!IsLogin)
                    {
                        string val = DSRuntime.DSSetting.Read("UI_Mode", "UISetting");
                        if (val != null && val.Length > 0)
                            mWorkingMode = Convert.ToInt32(val);
                    }
                    else
                        mWorkingMode = D_InterfaceBroker.DS_GetWorkingMode();
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);
                }
                return mWorkingMode;
            }
        }

        /// <summary>
        /// Defaults to enabled when CacheNetworkIcon is absent from the prop file; any value above
        /// 0 counts as on.
        /// </summary>
        public static bool CacheNetworkIcon
        {
            get
            {
                if (mCacheNeworkIcon == -1)
                    mCacheNeworkIcon = ReadExplorerPropsAsInt("CacheNetworkIcon", 1);
                return (mCacheNeworkIcon > 0);
            }
        }
        public static bool EncryptSystemFolder
        {
            get
            {
                if (mEncryptSystemFolder == -1)
                    mEncryptSystemFolder = ReadExplorerPropsAsInt("EncryptSystemFolder", 0);
                return (mEncryptSystemFolder > 0);
            }
        }
        public static bool NetworkIconChangeNotify
        {
            get
            {
                if (mNetworkIconChangeNotify == -1)
                    mNetworkIconChangeNotify = ReadExplorerPropsAsInt("NetworkIconChangeNotify", 0);
                return (mNetworkIconChangeNotify > 0);
            }
        }

        static string[] languages = {"en", "zh-TW", "zh-CN", "ja-JP" , "fa-IR"};
        /// <summary>
        /// Returns the text after the first '=' of the first DSUI.ini line that starts with prop,
        /// "" when that line has no '=', and null when no line matches or the file can't be read.
        /// </summary>
        static private string ReadUISetting(String prop)
        {
            try
            {
                String filename = Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\.dsclient\config\DSUI.ini");
                StreamReader stream = new StreamReader(filename);
                String line;
                String ret = null;
                while ((line = stream.ReadLine()) != null)
                {
                    // Matching is a prefix test, so a longer key that begins with prop also
                    // matches.
                    if (line.IndexOf(prop) == 0)
                    {
                        string[] items = line.Split('=');
                        if (items.Length < 2)
                        {
                            ret = "";
                            break;
                        }
                        // Split cuts at every '=', so only the text between the first and second
                        // '=' is returned.
                        ret = items[1];
                        break;
                    }
                }
                stream.Close();
                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the DSUI.ini language code to an index into languages; the numbers must stay in the
        /// same order as that array. A missing setting gives 1, any unknown code (including an
        /// empty one) gives 0; e.g. "ja-JP" gives 3.
        /// </summary>
        public static int LocaleId
        {
            get
            {
                string lang = ReadUISetting("Language");
                if (lang == null)
                    return 1;                

                switch(lang)
                {
                    case "en": return 0;
                    case "zh-TW": return 1;
                    case "zh-CN": return 2;
                    case "ja-JP": return 3;
                    case "fa-IR": return 4;
                }
                return 0;
            }
        }
        public static IniFile DSSetting
        {
            get
            {
                return gDSSetting;
            }
        }
        /// <summary>
        /// Loads explorer.exe.prop once into mExplorerProps and returns the value for prop, or null
        /// when the key is absent or the load failed.
        /// </summary>
        public static string ReadExplorerProps(string prop)
        {
            if (mExplorerProps == null)
            {
                // The dictionary is stored before loading, so a failure leaves it partly filled
                // and later calls look up whatever was added before the error instead of
                // reloading.
                mExplorerProps = new Dictionary<string, string>();
                try
                {
                    Trace.WriteLine("load ExplorerProps");
                    StreamReader stream = new StreamReader(DSHome + "\\" + @".config\ap\explorer.exe.prop");
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Lines whose text contains "Password" in any case have their content
                        // masked in both trace and debug logs.
                        bool is_secret = line.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0;
                        string shown_line = is_secret ? "(hidden)" : line;
                        Trace.WriteLine("line=" + shown_line);
                        DebugMgr.Warning("line=" + shown_line);
                        // Only the whole line is trimmed; lines without exactly one '=' are
                        // skipped, and spaces around '=' stay in the key and value, e.g. "a = b"
                        // stores key "a ".
                        string[] items = line.Trim().Split('=');
                        if (items.Length == 2)
                        {
                            string shown_value = is_secret ? "****" : items[1];
                            DebugMgr.Warning(string.Format("[ExplorerProps.Add()]prop={0}, value={1}", items[0], shown_value));
                            Trace.WriteLine(string.Format("[ExplorerProps.Add()]prop={0}, value={1}", items[0], shown_value));
                            // A repeated key makes Add throw, which ends loading at that line and
                            // returns null for this call.
                            mExplorerProps.Add(items[0], items[1]);
                        }
                    }
                    stream.Close();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                    DebugMgr.Error(e);
                    return null;
                }
            }
            if (mExplorerProps.ContainsKey(prop))
                return mExplorerProps[prop];
            return null;
        }
        /// <summary>
        /// Only the exact string "1" is true; a missing key gives default_value.
        /// </summary>
        public static bool ReadExplorerPropsAsBool(string prop, bool default_value)
        {
            string value = ReadExplorerProps(prop);
            if (value == null)
                return default_value;
            return value == "1";
        }
        /// <summary>
        /// A present but non-numeric value makes Convert.ToInt32 throw a FormatException to the
        /// caller and every cached property built on it.
        /// </summary>
        public static int ReadExplorerPropsAsInt(string prop, int default_value)
        {
            string value = ReadExplorerProps(prop);
            if (value == null)
                return default_value;
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Falls back to a fixed port string only when reading the ini throws; a null result is not
        /// cached and the ini is read again next time.
        /// </summary>
        public static string DSCommPort
        {
            get
            {
                if (mDSCommPort == null)
                {
                    try
                    {
                        mDSCommPort = DSRuntime.DSSetting.Read("UIRemotePort", "DSSetting");
                    }
                    catch (Exception)
                    {
                        mDSCommPort = "19527";
                    }
                }
                return mDSCommPort;
            }
        }

        /// <summary>
        /// Taken from IP0 in the PolicyServer section; a null result is re-read on every access.
        /// </summary>
        public static string DSServerIP
        {
            get
            {
                if (mDSServerIP == null)
                {
                    mDSServerIP = DSRuntime.DSSetting.Read("IP0", "PolicyServer");
                }
                return mDSServerIP;
            }
        }
        /// <summary>
        /// Zero means "not read yet", so a missing PORT0 is looked up and logged again on each
        /// access; a non-numeric value throws.
        /// </summary>
        public static int DSServerPort
        {
            get
            {
                if (mDSServerPort == 0)
                {
                    string port = DSRuntime.DSSetting.Read("PORT0", "PolicyServer");
                    DebugMgr.Info("PORT0={0}", port);
                    if (port != null && port.Length > 0)
                        mDSServerPort = Convert.ToInt32(port);
                }
                return mDSServerPort;
            }
        }
        /// <summary>
        /// Empty or missing WebRoot falls back to "DLP".
        /// </summary>
        public static string WebRoot
        {
            get
            {
                if (mWebRoot == null)
                {
                    mWebRoot = DSRuntime.DSSetting.Read("WebRoot", "DSSetting");
                    if (mWebRoot == null || mWebRoot.Length == 0)
                        mWebRoot = "DLP";
                }
                return mWebRoot;
            }
        }

        /// <summary>
        /// Built from WebRoot, e.g. "DLP" gives "/DLP/servlet/SecurityFSSafeServlet".
        /// </summary>
        public static string ClientStubServlet
        {
            get
            {
                if (mClientStubServlet == null)
                {
                    mClientStubServlet = String.Format("/{0}/servlet/SecurityFSSafeServlet", WebRoot);
                }
                return mClientStubServlet;
            }
        }

        /// <summary>
        /// Only a stored value of exactly 1 disables notification; 0, 2 or a missing key leave it
        /// enabled.
        /// </summary>
        public static bool DisableFileChangeNotify
        {
            get
            {
                if (mDisableFileChangeNotify == -1)
                    mDisableFileChangeNotify = ReadExplorerPropsAsInt("DisableFileChangeNotify", 0);
                return (mDisableFileChangeNotify == 1);
            }
        }

        /// <summary>
        /// The setter overrides the prop file value, but the getter still reports true whenever
        /// DisableFileChangeNotify is set, whatever was assigned.
        /// </summary>
        public static bool DisableSocketFileChangeNotify
        {
            set
            {
                mDisableSocketFileChangeNotify = value ? 1 : 0;
            }
            get
            {
                if (DisableFileChangeNotify) //if FileChange is disabled, we are sure that SocketFileChange is not available.
                    return true;

                if (mDisableSocketFileChangeNotify == -1)
                    mDisableSocketFileChangeNotify = ReadExplorerPropsAsInt("DisableSocketFileChangeNotify", 0);
                return (mDisableSocketFileChangeNotify == 1);
            }
        }

        /// <summary>
        /// When DSCoreAPI.FileExists reports the path as present the cache stays -1, so the check
        /// repeats on each read and the result is false.
        /// </summary>
        public static bool DisableFileOP
        {
            get
            {
                if (mDisableFileOP == -1)
                {
                    if (!DSCoreAPI.FileExists(Environment.ExpandEnvironmentVariables("")))
                        mDisableFileOP = ReadExplorerPropsAsInt("DisableFileOP", 0);
                }
                return (mDisableFileOP == 1);
            }
        }
        public static bool UseDSPhotoViewerAsDefault
        {
            get
            {
                if (mUseDSPhotoViewerAsDefault == -1)
                    mUseDSPhotoViewerAsDefault = ReadExplorerPropsAsInt("UseDSPhotoViewerAsDefault", 0);
                return (mUseDSPhotoViewerAsDefault == 1);
            }
        }

        public static bool IgnoreNetworkIcon
        {
            get
            {
                if (mIgnoreNetworkIcon == -1)
                    mIgnoreNetworkIcon = ReadExplorerPropsAsInt("IgnoreNetworkIcon", 0);
                return (mIgnoreNetworkIcon == 1);
            }
        }
        public static bool AllocConsole
        {
            get
            {
                if (mAllocConsole == -1)
                    mAllocConsole = ReadExplorerPropsAsInt("AllocConsole", 0);
                return (mAllocConsole == 1);
            }
        }
        public static bool DishookCtrlShiftF5
        {
            get
            {
                if (mDishookCtrlShiftF5 == -1)
                    mDishookCtrlShiftF5 = ReadExplorerPropsAsInt("DishookCtrlShiftF5", 0);
                return (mDishookCtrlShiftF5 == 1);
            }
        }
        public static bool TraceOverlayIcon
        {
            get
            {
                if (mTraceOverlayIcon == -1)
                    mTraceOverlayIcon = ReadExplorerPropsAsInt("TraceOverlayIcon", 0);
                return (mTraceOverlayIcon == 1);
            }
        }

        /// <summary>
        /// Reading each property here triggers its lazy load, so this call forces every config file
        /// read and a login probe through WorkingMode; an exception from any getter ends the dump.
        /// </summary>
        public static void DumpConfigs()
        {
            DebugMgr.Info("Runtime={0}", System.Environment.Version);
            DebugMgr.Info("DSHome={0}", DSHome);
            DebugMgr.Info("DSCommPort={0}", DSCommPort);
            // Relies on LocaleId always returning 0 to 4 so it stays inside the languages array.
            DebugMgr.Info("Language={0}", DSRuntime.languages[DSRuntime.LocaleId]);
            DebugMgr.Info("DSServerIP={0}", DSServerIP);
            DebugMgr.Info("DSServerPort={0}", DSServerPort);
            DebugMgr.Info("WorkingMode={0}", WorkingMode);
            DebugMgr.Info("DisableFileChangeNotify={0}", DisableFileChangeNotify);
            DebugMgr.Info("DisableSocketFileChangeNotify={0}", DisableSocketFileChangeNotify);
            DebugMgr.Info("NetworkIconChangeNotify={0}", NetworkIconChangeNotify);
            DebugMgr.Info("UseDSPhotoViewerAsDefault={0}", UseDSPhotoViewerAsDefault);
            DebugMgr.Info("EncryptSystemFolder={0}", EncryptSystemFolder);
            DebugMgr.Info("CacheNetworkIcon={0}", CacheNetworkIcon);
            DebugMgr.Info("OverlayIconPriority={0}", OverlayIconPriority);
            DebugMgr.Info("IgnoreNetworkIcon={0}", IgnoreNetworkIcon);
            DebugMgr.Info("AllowConvertDefaultPrivateKey={0}", AllowConvertDefaultPrivateKey);

            DebugMgr.Warning("Solidworks EPDMs={0}", string.Join(" | ", SolidworkEPDM.SolidworkFolders));
        }

        /// <summary>
        /// Major version 6 also covers Vista, so this is true for Vista as well.
        /// </summary>
        public static bool IsWin7OrLater()
        {
            return (Environment.OSVersion.Version.Major >= 6);
        }

        static string[] mShellProcesses = { "explorer" };
        public static bool IsShellProcess() //是否為 Windows 作業系統的 Shell 行程
        {
            string process_name = Process.GetCurrentProcess().ProcessName.ToLower();
            foreach (string p in mShellProcesses)
                if (p == process_name)
                    return true; //是 Windows 作業系統的 Shell 行程
            return false;
        }

        /// <summary>
        /// Case-insensitive extension check; a name with no extension gives "" and false, while a
        /// null name makes ToLower throw.
        /// </summary>
        public static bool IsImageExt(string filename)
        {
            String ext  = System.IO.Path.GetExtension(filename).ToLower();
            return (ext == ".jpg" || ext == ".jpeg" ||
                ext == ".gif" ||
                ext == ".wmf" || ext == ".emf" ||
                ext == ".bmp" || ext == ".png" ||
                ext == ".tif" || ext == ".tiff");
        }
        /// <summary>
        /// Returned as the raw number from the prop file, defaulting to 0 when absent.
        /// </summary>
        public static int OverlayIconPriority
        {
            get
            {
                if(mOverlayIconPriority == -1)
                    mOverlayIconPriority = ReadExplorerPropsAsInt("OverlayIconPriority", 0);
                return mOverlayIconPriority;
            }
        }
        /// <summary>
        /// DSSetting.ini takes precedence; when its value is empty the prop file is used with
        /// default 1, and any exception also yields 1, so the action is allowed unless a setting
        /// gives 0 or less.
        /// </summary>
        public static bool MayDefaultAction
        {
            get
            {
                if(mMayDefaultAction == -1)
                {
                    try
                    {
                        String may_default_action = DSRuntime.DSSetting.Read("MayDefaultAction", "DSSetting");
                        if (may_default_action == null || may_default_action.Length == 0)
                            mMayDefaultAction = ReadExplorerPropsAsInt("MayDefaultAction", 1);
                        else
                            mMayDefaultAction = Convert.ToInt32(may_default_action);
                    }
                    catch (Exception ex)
                    {
                        DebugMgr.Error(ex);
                        mMayDefaultAction = 1;
                    }
                }
                return mMayDefaultAction > 0;
            }
        }

        /// <summary>
        /// Reads the key from the ALMP section and returns it Base64-decoded as UTF-8 text, or null
        /// when missing or empty; malformed Base64 throws a FormatException to the caller.
        /// </summary>
        static string GetAgentlessModeParameter(string key)
        {
            string hex = DSRuntime.DSSetting.Read(key, "ALMP");
            if (hex == null || hex.Length == 0)            
                return null;            

            byte[] raw_bytes = Convert.FromBase64String(hex);
            return Encoding.UTF8.GetString(raw_bytes);
        }

        static string mPrivateKey = null;
        //讀取私鑰
        public static string PrivateKey
        {
            // Throws when the key is missing or not 32 characters long; a missing key leaves the
            // cache null, so each later read tries again and throws again.
            get
            {
                if (mPrivateKey == null)
                {
                    mPrivateKey = GetAgentlessModeParameter("ALMP01");
                    if (mPrivateKey == null || mPrivateKey.Length != 32)
                        throw new Exception("Invalid private key !!");
                }
                return mPrivateKey;
            }
        }
        
        static int mAllowDefaultKey = 0;//預設是使用的
        /// <summary>
        /// Tri-state cache: 0 not read, 1 allowed, -1 not allowed; ConfigList.ini is queried with
        /// true as the default.
        /// </summary>
        public static bool AllowConvertDefaultPrivateKey
        {
            get
            {
                if (mAllowDefaultKey == 0)
                {
                    string config_list_path = System.IO.Path.Combine(DSRuntime.DSHome, ".config\\ConfigList.ini");
                    ConfigListCtrl cfg = ConfigListCtrl.createInstance(config_list_path);
                    mAllowDefaultKey = (cfg.getConfigValue_IntBool("AllowConvertDefaultPrivateKey", true)) ? 1 : -1;
                }
                return mAllowDefaultKey > 0;
            }
        }

        /// <summary>
        /// Returns true only for fixed local drives; any path DriveInfo rejects, such as a network
        /// share path, raises an exception and yields false.
        /// </summary>
        public static bool IsFixedDisk(String path)
        {
            try
            {
                DriveInfo info = new DriveInfo(path);
                return info.DriveType == DriveType.Fixed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static int mShowAdobeFilenameFirst = 0;//預設是使用的
        /// <summary>
        /// Same tri-state caching and ConfigList.ini lookup as AllowConvertDefaultPrivateKey,
        /// defaulting to true.
        /// </summary>
        public static bool ShowAdobeFilenameFirst
        {
            get
            {
                if (mShowAdobeFilenameFirst == 0)
                {
                    string config_list_path = System.IO.Path.Combine(DSRuntime.DSHome, ".config\\ConfigList.ini");
                    ConfigListCtrl cfg = ConfigListCtrl.createInstance(config_list_path);
                    mShowAdobeFilenameFirst = (cfg.getConfigValue_IntBool("ShowAdobeFilenameFirst", true)) ? 1 : -1;
                }
                return mShowAdobeFilenameFirst > 0;
            }
        }
    }
}
