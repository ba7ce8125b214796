/*
 * Decides whether a running process's executable on disk matches the signatures read from a config
 * file. AppSignatureCtrl parses the file into AppSignature entries. Each entry is a process file
 * name followed by key=value lines such as FileSize, version-info fields or hash values.
 * validateApp checks only process names that appear in the config. For those it finds or creates
 * an AppCache for the executable path, which reads file data on demand and remembers the pass or
 * fail verdict. Signatures for the same name are tried in file order, and the first whose
 * non-empty fields all match accepts the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using Debug = DSShared.com.lanmeno.dsclient.debug.Debug;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /// <summary>
    /// Holds the parsed signature config and the per-path verdict cache; getInstance gives the
    /// shared instance and createInstance gives an independent one.
    /// </summary>
    public class AppSignatureCtrl : ConfigCtrl
    {
        /// <summary>
        /// Used as a set: key and value are both the trimmed, lowercased process file name, so
        /// validateApp can skip unconfigured processes with one lookup.
        /// </summary>
        public Hashtable validateAppTable = new Hashtable();
        /// <summary>
        /// Entries in file order; several entries may share a process name, and each is an
        /// alternative that can accept the process on its own.
        /// </summary>
        public List<AppSignature> appSignatureTable = new List<AppSignature>();
        /// <summary>
        /// Maps the lowercased full executable path to its AppCache. readIni never clears it, so a
        /// verdict cached before a reload stays in use until the file's size or timestamps change.
        /// </summary>
        public Hashtable appCacheTable = new Hashtable();

        public static object AppSignatureCtrl_GetInstance_Lock = new object();
        public static AppSignatureCtrl thisInstance = null;
        /// <summary>
        /// The lock makes sure only one instance is built and loaded even if several threads call
        /// this first at the same time. The readIni result is ignored; if loading fails the tables
        /// stay empty and validateApp then accepts every process as one that needs no check.
        /// </summary>
        public static AppSignatureCtrl getInstance()
        {
            lock (AppSignatureCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new AppSignatureCtrl();
                    thisInstance.readIni();
                }
            }
            return thisInstance;
        }

        /// <summary>
        /// Builds and loads a separate instance for the given file; it is not stored in
        /// thisInstance, so getInstance callers never see it.
        /// </summary>
        public static AppSignatureCtrl createInstance(String configFilename)
        {
            AppSignatureCtrl appSignatureCtrl = new AppSignatureCtrl();
            appSignatureCtrl.iniFileName = configFilename;
            appSignatureCtrl.readIni();
            return appSignatureCtrl;
        }

        public AppSignatureCtrl()
        {
            // Default source file; createInstance overwrites this before loading.
            this.iniFileName = Global.AppSignature_Path;
        }

        /// <summary>
        /// Loads through a DESFileCtrl and discards the return code.
        /// </summary>
        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            this.readIni(fileCtrl);
        }

        /// <summary>
        /// Returns 0 after a full pass over the file, or -1 when the file can't be opened, is
        /// empty, or has the wrong header. An example body is a name line such as "Notepad.exe"
        /// followed by "FileSize=1234" and "CompanyName=Foo*". Those two lines attach to the
        /// notepad.exe entry until the next name line starts a new entry.
        /// </summary>
        public int readIni(FileCtrl fileCtrl)
        {
            int returnCode = fileCtrl.initForRead(this.iniFileName);
            if (returnCode != 0)
            {
                // Early failure happens before any table is touched, so the previously loaded
                // config stays active.
                return -1;
            }
            this.fileType = fileCtrl.fileType;

            // The first line is read with readLineSource, unlike the body lines, and must equal
            // Global.AppSignature_Version exactly, or loading stops.
            String line = fileCtrl.readLineSource();
            if (line == null)
            {
                fileCtrl.close();
                return -1;
            }

            if (line != Global.AppSignature_Version)
            {
                fileCtrl.close();
                return -1;
            }

            // Tables are cleared only after the header is accepted, so a rejected file never
            // leaves a half-empty config.
            this.validateAppTable.Clear();
            this.appSignatureTable.Clear();

            // Entry that key=value lines attach to; it stays null until the first name line, so
            // any key=value lines before that are dropped.
            AppSignature currASUnit = null;

            line = fileCtrl.readLine();
            while (line != null)
            {
                try
                {
                    if (line.Length == 1)       // 空行
                    {
                    }
                    else if (line.StartsWith("\\\\") || line.StartsWith("//"))        // 註解行
                    {
                    }
                    else if (line.IndexOf('=') == -1)       // 行程名稱
                    {
                        // The constructor trims and lowercases the name, so " Notepad.EXE" is
                        // stored as "notepad.exe". This matches how validateApp lowercases process
                        // names.
                        currASUnit = new AppSignature(line);
                        this.appSignatureTable.Add(currASUnit);
                        // A repeated name just rewrites the same set key while adding another
                        // alternative entry to the list.
                        validateAppTable[currASUnit.processExe] = currASUnit.processExe;
                    }
                    else if (currASUnit != null)        // 特徵碼
                    {
                        // Unknown keys are ignored by parseSignature, and a repeated key
                        // overwrites the earlier value in the same entry.
                        currASUnit.parseSignature(line);
                    }
                }
                catch (Exception e)
                {
                    // A failure on one line is logged and parsing goes on with the next line, so
                    // one bad line doesn't abort the load.
                    Logger.getInstance().logException(e);
                }
                line = fileCtrl.readLine();
            }
            // Reached only after the whole file is read; every successful load returns 0 here.
            fileCtrl.close();
            return 0;
        }

        private String GetMainModuleFilepath(int processId)
        {
            // WMI query on Win32_Process filtered by process id. The id is an int, so the
            // concatenated query text can only hold a number.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE ProcessId = " + processId))
            using (ManagementObjectCollection moc = searcher.Get())
            {
                // Returns the ExecutablePath of the first matching row; with no matching row the
                // loop body never runs and null is returned below.
                foreach (ManagementObject mo in moc) return (String)mo["ExecutablePath"];
            }
            return null;
        }

        /// <summary>
        /// Returns true when the process may run and puts a human-readable explanation in reason.
        /// Names not in the config pass at once. Otherwise the cached verdict for the same
        /// unchanged file is reused, or each matching AppSignature is tried. Any exception counts
        /// as a failure.
        /// </summary>
        public bool validateApp(String fullExePath, Process proc, ref String reason)
        {
            AppCache appCache = null;
            try
            {
                // Lowercased so the lookup matches the lowercased names stored by readIni,
                // whatever case the process name has.
                String processNameExe = GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName).ToLower();

                if (!validateAppTable.ContainsKey(processNameExe))
                {
                    reason = "不需驗証特徵碼的行程名稱 (" + processNameExe + ")";
                    return true;
                }

                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 有設定特徵碼, 開始驗証... ({2})",
                    processNameExe, proc.Id, fullExePath);

                // Lowercasing makes paths that differ only in case share one cache entry.
                fullExePath = fullExePath.ToLower();

                // A fresh AppCache is built on every call because it captures the file's current
                // size and timestamps, which isSame compares with the cached entry.
                appCache = new AppCache(fullExePath);
                AppCache cache = this.appCacheTable[fullExePath] as AppCache;
                if (cache == null)
                {
                    // First time this path is seen: store the new snapshot, whose validateState
                    // starts at Init, so the full check below runs.
                    appCacheTable[fullExePath] = appCache;
                }
                else if (appCache.isSame(cache))
                {
                    Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 找到 AppCache 特徵碼... ({2})",
                        processNameExe, proc.Id, fullExePath);
                    // The file looks unchanged, so the cached object is reused together with any
                    // hashes and verdict it already holds.
                    appCache = cache;
                }
                else
                {
                    // The file changed, so the new snapshot replaces the old one and the earlier
                    // verdict is discarded.
                    appCacheTable[fullExePath] = appCache;
                }

                // A verdict already exists for this unchanged file, so it is returned without
                // re-checking; on this path reason is left as the caller passed it.
                if (appCache.validateState != AppCache.ValidateState_Init)
                {
                    Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] AppCache ({2}) ({3})", 
                        processNameExe, proc.Id, appCache.validateState, appCache.validateReason);
                    return appCache.validateState == AppCache.ValidateState_Pass;
                }

                // Shared across loop iterations; each failing signature overwrites it, and only a
                // passing one's text is copied into reason.
                String validateReason = null;
                foreach (AppSignature appSignature in this.appSignatureTable)
                {
                    if (appSignature.processExe != processNameExe)
                    {
                        continue;
                    }
                    // proc is passed by ref; AppSignature.validate replaces it only when it is
                    // null.
                    if (appSignature.validate(proc.Id, fullExePath, ref proc, appCache, ref validateReason))
                    {
                        reason = "驗証通過. (" + processNameExe + ")" + "(" + validateReason + ")";
                        appCache.validateState = AppCache.ValidateState_Pass;
                        appCache.validateReason = reason;
                        return true;
                    }
                }
                // Every entry for this name failed, and the verdict is cached so later calls for
                // the same unchanged file fail at once.
                reason = "未通過特徵碼驗証 (" + processNameExe + ")";
                appCache.validateState = AppCache.ValidateState_NotPass;
                appCache.validateReason = reason;
                return false;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                // Exceptions include a non-numeric FileSize value, a process that has exited, or a
                // missing file when its info is read.
                reason = "驗証時有 exception, 驗証未通過 (" + e.Message + ")";
                if (appCache != null)
                {
                    // Marking the cache NotPass makes later calls for the same unchanged file
                    // return false without retrying the check.
                    appCache.validateState = AppCache.ValidateState_NotPass;
                    appCache.validateReason = reason;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Snapshot of one executable. File info is read in the constructor; version info and hashes
    /// are computed on first property access and then kept. validateState starts at
    /// ValidateState_Init (0) and is set to Pass or NotPass by AppSignatureCtrl.validateApp.
    /// </summary>
    public class AppCache
    {
        public const int ValidateState_Init = 0;
        public const int ValidateState_Pass = 1;
        public const int ValidateState_NotPass = 2;

        /// <summary>
        /// Holds one of the ValidateState_ constants; stays at Init until validateApp finishes a
        /// check.
        /// </summary>
        public int validateState;
        public String validateReason;

        /// <summary>
        /// Path as given by the caller, which passes it lowercased; also used for every file read.
        /// </summary>
        public String fullPathExe_lower;
        /// <summary>
        /// Source of Length and timestamps used by isSame and by AppSignature's FileSize check.
        /// </summary>
        public System.IO.FileInfo fullPathExeFile;

        /// <summary>
        /// Each cache_ field is null until its property first loads it.
        /// </summary>
        public String cache_hashCode;
        public String cache_HMACMD5;
        public String cache_HMACSHA1;
        public String cache_HMACSHA256;
        public String cache_HMACSHA512;
        public System.Diagnostics.FileVersionInfo cache_verInfo;

        // Disable 32-bit File System Redirection (on Windows 64-bit)
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern int Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        // Enable 32-bit File System Redirection (on Windows 64-bit)
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern int Wow64EnableWow64FsRedirection(ref IntPtr ptr);

        // Revert 32-bit File System Redirection (on Windows 64-bit)
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern int Wow64RevertWow64FsRedirection(ref IntPtr ptr);

        /// <summary>
        /// Returns 0 if the native call throws, for example when the entry point is missing.
        /// Callers ignore the result, so file access then goes ahead with redirection unchanged.
        /// </summary>
        public static int wow64DisableWow64FsRedirection(ref IntPtr ptr)
        {
            try
            {
                // Disabling stores the previous redirection state in ptr; that same ptr must be
                // passed to the revert call.
                return Wow64DisableWow64FsRedirection(ref ptr);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same wrapping as the disable call: any exception becomes a return of 0.
        /// </summary>
        public static int wow64EnableWow64FsRedirection(ref IntPtr ptr)
        {
            try
            {
                return Wow64EnableWow64FsRedirection(ref ptr);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Restores the state saved in ptr by the disable call; any exception becomes a return of
        /// 0.
        /// </summary>
        public static int wow64RevertWow64FsRedirection(ref IntPtr ptr)
        {
            try
            {
                return Wow64RevertWow64FsRedirection(ref ptr);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads file info at once so isSame can compare snapshots straight after construction.
        /// </summary>
        public AppCache(String fullPathExe_lower)
        {
            this.fullPathExe_lower = fullPathExe_lower;
            this.loadFileInfo();
        }

        /// <summary>
        /// Two snapshots count as the same file when Length, CreationTime and LastWriteTime all
        /// match; the content is not read. A file rewritten with the same size keeps its cache only
        /// if both timestamps also stay equal.
        /// </summary>
        public bool isSame(AppCache cache)
        {
            if (this.fullPathExeFile.Length != cache.fullPathExeFile.Length)
            {
                return false;
            }
            if (this.fullPathExeFile.CreationTime != cache.fullPathExeFile.CreationTime)
            {
                return false;
            }
            if (this.fullPathExeFile.LastWriteTime != cache.fullPathExeFile.LastWriteTime)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For paths containing a system32 segment, file-system redirection is turned off around
        /// the access so the real file is seen rather than a redirected one. The revert sits in
        /// finally so the calling thread gets its redirection back even if the access throws.
        /// </summary>
        protected void loadFileInfo()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                // File-system redirection applies per thread, so only the current thread is
                // affected between these two calls.
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.fullPathExeFile = new System.IO.FileInfo(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.fullPathExeFile = new System.IO.FileInfo(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Loads the FileVersionInfo shared by all six version properties, with the same
        /// redirection handling as loadFileInfo.
        /// </summary>
        protected void loadCacheVerInfo()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_verInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_verInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Fills cache_hashCode from DSClibInterface, wrapping the call in redirection handling for
        /// system32 paths.
        /// </summary>
        protected void loadHashCode()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_hashCode = DSClibInterface.getInstance().DSClib_GetFileMD5(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_hashCode = DSClibInterface.getInstance().DSClib_GetFileMD5(fullPathExe_lower);
            }
        }

        /// <summary>
        /// HMACMD5 value comes from GUtilCtrl, computed over the file at the lowercased path.
        /// </summary>
        protected void loadHMACMD5()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_HMACMD5 = GUtilCtrl.getInstance().generateHMACMD5(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_HMACMD5 = GUtilCtrl.getInstance().generateHMACMD5(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Same pattern as loadHMACMD5, storing the HMACSHA1 result.
        /// </summary>
        protected void loadHMACSHA1()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_HMACSHA1 = GUtilCtrl.getInstance().generateHMACSHA1(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_HMACSHA1 = GUtilCtrl.getInstance().generateHMACSHA1(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Same pattern as loadHMACMD5, storing the HMACSHA256 result.
        /// </summary>
        protected void loadHMACSHA256()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_HMACSHA256 = GUtilCtrl.getInstance().generateHMACSHA256(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_HMACSHA256 = GUtilCtrl.getInstance().generateHMACSHA256(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Same pattern as loadHMACMD5, storing the HMACSHA512 result.
        /// </summary>
        protected void loadHMACSHA512()
        {
            // for OS Client
            if (fullPathExe_lower.IndexOf("\\system32\\") != -1 || fullPathExe_lower.IndexOf("\\Program Files\\") != -1)
            {
                IntPtr ptr = IntPtr.Zero;
                AppCache.wow64DisableWow64FsRedirection(ref ptr);  //Only for x64 OS system
                try
                {
                    this.cache_HMACSHA512 = GUtilCtrl.getInstance().generateHMACSHA512(fullPathExe_lower);
                }
                finally
                {
                    AppCache.wow64RevertWow64FsRedirection(ref ptr);  //Only for x64 OS system
                }
            }
            else
            {
                this.cache_HMACSHA512 = GUtilCtrl.getInstance().generateHMACSHA512(fullPathExe_lower);
            }
        }

        /// <summary>
        /// Lazy: loaded on first read; if the loader yields null, the next read tries again.
        /// </summary>
        public String HashCode
        {
            get
            {
                if (this.cache_hashCode == null)
                {
                    this.loadHashCode();
                }
                return this.cache_hashCode;
            }
        }

        /// <summary>
        /// Computed only when a signature has an HMACMD5 value, because AppSignature.validate skips
        /// empty fields.
        /// </summary>
        public String HMACMD5
        {
            get
            {
                if (this.cache_HMACMD5 == null)
                {
                    this.loadHMACMD5();
                }
                return this.cache_HMACMD5;
            }
        }

        public String HMACSHA1
        {
            get
            {
                if (this.cache_HMACSHA1 == null)
                {
                    this.loadHMACSHA1();
                }
                return this.cache_HMACSHA1;
            }
        }

        public String HMACSHA256
        {
            get
            {
                if (this.cache_HMACSHA256 == null)
                {
                    this.loadHMACSHA256();
                }
                return this.cache_HMACSHA256;
            }
        }

        public String HMACSHA512
        {
            get
            {
                if (this.cache_HMACSHA512 == null)
                {
                    this.loadHMACSHA512();
                }
                return this.cache_HMACSHA512;
            }
        }

        /// <summary>
        /// The first of the six version properties to be read loads cache_verInfo; the other five
        /// then reuse it.
        /// </summary>
        public String CompanyName
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.CompanyName;
            }
        }

        public String InternalName
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.InternalName;
            }
        }

        public String OriginalFilename
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.OriginalFilename;
            }
        }

        public String ProductName
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.ProductName;
            }
        }

        public String FileVersion
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.FileVersion;
            }
        }

        public String ProductVersion
        {
            get
            {
                if (this.cache_verInfo == null)
                {
                    this.loadCacheVerInfo();
                }
                return this.cache_verInfo.ProductVersion;
            }
        }
    }

    /// <summary>
    /// One config entry: a process name and optional expected values, all kept as the text from the
    /// file. Fields that are null or empty are not checked.
    /// </summary>
    public class AppSignature
    {
        public String processExe;
        public String hashCode;
        public String companyName;
        public String internalName;
        public String originalFilename;
        public String productName;
        public String fileSize;
        public String fileVersion;
        public String productVersion;

        public String hmacMd5;
        public String hmacSha1;
        public String hmacSha256;
        public String hmacSha512;

        public AppSignature(String exe)
        {
            // Trim plus lowercase makes name matching ignore case and surrounding spaces.
            this.processExe = exe.Trim().ToLower();
        }

        /// <summary>
        /// Builds a log string of the non-empty fields in a fixed order. For example, hashCode "ab"
        /// and fileSize "1234" give "(HashCode=ab)(FileSize=1234)". Empty fields give an empty
        /// string.
        /// </summary>
        public String getValidatePattern()
        {
            String ret = "";
            if (this.hashCode != null && this.hashCode.Length != 0)
            {
                ret += "(HashCode=" + this.hashCode + ")";
            }
            if (this.hmacMd5 != null && this.hmacMd5.Length != 0)
            {
                ret += "(HMACMD5=" + this.hmacMd5 + ")";
            }
            if (this.hmacSha1 != null && this.hmacSha1.Length != 0)
            {
                ret += "(HMACSHA1=" + this.hmacSha1 + ")";
            }
            if (this.hmacSha256 != null && this.hmacSha256.Length != 0)
            {
                ret += "(HMACSHA256=" + this.hmacSha256 + ")";
            }
            if (this.hmacSha512 != null && this.hmacSha512.Length != 0)
            {
                ret += "(HMACSHA512=" + this.hmacSha512 + ")";
            }
            if (this.companyName != null && this.companyName.Length != 0)
            {
                ret += "(CompanyName=" + this.companyName + ")";
            }
            if (this.internalName != null && this.internalName.Length != 0)
            {
                ret += "(InternalName=" + this.internalName + ")";
            }
            if (this.originalFilename != null && originalFilename.Length != 0)
            {
                ret += "(OriginalFilename=" + this.originalFilename + ")";
            }
            if (this.productName != null && this.productName.Length != 0)
            {
                ret += "(ProductName=" + this.productName + ")";
            }
            if (this.fileVersion != null && this.fileVersion.Length != 0)
            {
                ret += "(FileVersion=" + this.fileVersion + ")";
            }
            if (this.productVersion != null && this.productVersion.Length != 0)
            {
                ret += "(ProductVersion=" + this.productVersion + ")";
            }
            if (this.fileSize != null && this.fileSize.Length != 0)
            {
                ret += "(FileSize=" + this.fileSize + ")";
            }

            return ret;
        }

        /// <summary>
        /// Prefix matching is case-sensitive, and the value is the rest of the line with no
        /// trimming. "FileSize=1234" sets fileSize to "1234". Each prefix ends in '=', so a
        /// HMACSHA256 line can't be taken for HMACSHA1.
        /// </summary>
        public void parseSignature(String str)
        {
            if (str == null || str.Length == 0)
            {
                return;
            }
            if (str.StartsWith("HashCode="))
            {
                this.hashCode = str.Substring("HashCode=".Length);
            }
            else if (str.StartsWith("HMACMD5="))
            {
                this.hmacMd5 = str.Substring("HMACMD5=".Length);
            }
            else if (str.StartsWith("HMACSHA1="))
            {
                this.hmacSha1 = str.Substring("HMACSHA1=".Length);
            }
            else if (str.StartsWith("HMACSHA256="))
            {
                this.hmacSha256 = str.Substring("HMACSHA256=".Length);
            }
            else if (str.StartsWith("HMACSHA512="))
            {
                this.hmacSha512 = str.Substring("HMACSHA512=".Length);
            }
            else if (str.StartsWith("CompanyName="))
            {
                this.companyName = str.Substring("CompanyName=".Length);
            }
            else if (str.StartsWith("InternalName="))
            {
                this.internalName = str.Substring("InternalName=".Length);
            }
            else if (str.StartsWith("OriginalFilename="))
            {
                this.originalFilename = str.Substring("OriginalFilename=".Length);
            }
            else if (str.StartsWith("ProductName="))
            {
                this.productName = str.Substring("ProductName=".Length);
            }
            else if (str.StartsWith("FileVersion="))
            {
                this.fileVersion = str.Substring("FileVersion=".Length);
            }
            else if (str.StartsWith("ProductVersion="))
            {
                this.productVersion = str.Substring("ProductVersion=".Length);
            }
            else if (str.StartsWith("FileSize="))
            {
                this.fileSize = str.Substring("FileSize=".Length);
            }
        }

        /// <summary>
        /// Passes only when every non-empty field matches. Checks run in a fixed order: size, then
        /// version-info fields, then the hashes. The first failure writes validateReason and
        /// returns false. An entry with no fields set always passes.
        /// </summary>
        public bool validate(int pid, String fullExePath, ref Process proc,
            AppCache appCache, ref String validateReason)
        {
            if (proc == null)
            {
                // Only reached when the caller passes null. GetProcessById throws
                // ArgumentException for a pid that is not running, which validateApp catches.
                proc = Process.GetProcessById(pid);
            }

            Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証特徵碼 [{2}]",
                GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, this.getValidatePattern());

            // File size is checked first because it comes from the FileInfo snapshot and needs no
            // further file reads.
            if (fileSize != null && fileSize.Length != 0 && 
                validate_FileSize(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            // Version-info checks use wildcard patterns through wildcmp, not exact equality.
            if (companyName != null && companyName.Length != 0 && 
                validate_CompanyName(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (internalName != null && internalName.Length != 0 && 
                validate_InternalName(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (originalFilename != null && originalFilename.Length != 0 && 
                validate_OriginalFilename(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (productName != null && productName.Length != 0 && 
                validate_ProductName(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (fileVersion != null && fileVersion.Length != 0 && 
                validate_FileVersion(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (productVersion != null && productVersion.Length != 0 && 
                validate_ProductVersion(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            // Hashes are checked last since reading them may hash the whole file; a hash is
            // computed only once a signature reaches it.
            if (hashCode != null && hashCode.Length != 0 && 
                validate_HashCode(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (hmacMd5 != null && hmacMd5.Length != 0 && 
                validate_HMACMD5(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (hmacSha1 != null && hmacSha1.Length != 0 && 
                validate_HMACSHA1(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (hmacSha256 != null && hmacSha256.Length != 0 && 
                validate_HMACSHA256(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            if (hmacSha512 != null && hmacSha512.Length != 0 && 
                validate_HMACSHA512(appCache, ref validateReason) == false)
            {
                Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 驗証失敗 [{2}]",
                    GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, validateReason);
                return false;
            }

            Debug.getInstance().debug(ConsoleColor.Blue, "[{0}/{1}] 特徵碼 [{2}]  通過.",
                GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName), proc.Id, this.getValidatePattern());

            // On success validateReason names the pattern that matched; validateApp includes it in
            // its own reason.
            validateReason = "驗証通過. [" + this.getValidatePattern() + "]";
            return true;
        }

        protected bool validate_FileSize(AppCache appCache, ref String validateReason)
        {
            // Convert.ToInt64 throws on text that is not a number, and validateApp turns that into
            // a failed check. "1234" passes only if the file was exactly 1234 bytes when its
            // AppCache was built.
            if (Convert.ToInt64(this.fileSize) == appCache.fullPathExeFile.Length)
            {
                return true;
            }
            else
            {
                validateReason = "FileSize(" + this.fileSize + ") != Process(" + appCache.fullPathExeFile.Length + ")";
                return false;
            }
        }

        protected bool validate_HashCode(AppCache appCache, ref String validateReason)
        {
            // Exact, case-sensitive string equality, so the configured text must match the
            // helper's output format and letter case exactly.
            if (this.hashCode == appCache.HashCode)
            {
                return true;
            }
            else
            {
                validateReason = "HashCode(" + this.hashCode + ") != Process(" + appCache.HashCode + ")";
                return false;
            }
        }

        protected bool validate_HMACMD5(AppCache appCache, ref String validateReason)
        {
            // Reading appCache.HMACMD5 computes and caches the value on first use.
            if (this.hmacMd5 == appCache.HMACMD5)
            {
                return true;
            }
            else
            {
                validateReason = "HMACMD5(" + this.hmacMd5 + ") != Process(" + appCache.HMACMD5 + ")";
                return false;
            }
        }

        protected bool validate_HMACSHA1(AppCache appCache, ref String validateReason)
        {
            // Same exact comparison as validate_HMACMD5, against the cached HMACSHA1 value.
            if (this.hmacSha1 == appCache.HMACSHA1)
            {
                return true;
            }
            else
            {
                validateReason = "HMACSHA1(" + this.hmacSha1 + ") != Process(" + appCache.HMACSHA1 + ")";
                return false;
            }
        }

        protected bool validate_HMACSHA256(AppCache appCache, ref String validateReason)
        {
            // Same exact comparison as validate_HMACMD5, against the cached HMACSHA256 value.
            if (this.hmacSha256 == appCache.HMACSHA256)
            {
                return true;
            }
            else
            {
                validateReason = "HMACSHA256(" + this.hmacSha256 + ") != Process(" + appCache.HMACSHA256 + ")";
                return false;
            }
        }

        protected bool validate_HMACSHA512(AppCache appCache, ref String validateReason)
        {
            // Same exact comparison as validate_HMACMD5, against the cached HMACSHA512 value.
            if (this.hmacSha512 == appCache.HMACSHA512)
            {
                return true;
            }
            else
            {
                validateReason = "HMACSHA512(" + this.hmacSha512 + ") != Process(" + appCache.HMACSHA512 + ")";
                return false;
            }
        }

        protected bool validate_CompanyName(AppCache appCache, ref String validateReason)
        {
            // The configured value is the pattern and the file's version field is the value being
            // matched.
            if (this.wildcmp(this.companyName, appCache.CompanyName))
            {
                return true;
            }
            else
            {
                validateReason = "CompanyName(" + this.companyName + ") != Process(" + appCache.CompanyName + ")";
                return false;
            }
        }

        protected bool validate_InternalName(AppCache appCache, ref String validateReason)
        {
            // Same wildcard match as validate_CompanyName, against the file's InternalName.
            if (this.wildcmp(this.internalName, appCache.InternalName))
            {
                return true;
            }
            else
            {
                validateReason = "InternalName(" + this.internalName + ") != Process(" + appCache.InternalName + ")";
                return false;
            }
        }

        protected bool validate_OriginalFilename(AppCache appCache, ref String validateReason)
        {
            // Same wildcard match as validate_CompanyName, against the file's OriginalFilename.
            if (this.wildcmp(this.originalFilename, appCache.OriginalFilename))
            {
                return true;
            }
            else
            {
                validateReason = "OriginalFilename(" + this.originalFilename + ") != Process(" + appCache.OriginalFilename + ")";
                return false;
            }
        }

        protected bool validate_ProductName(AppCache appCache, ref String validateReason)
        {
            // Same wildcard match as validate_CompanyName, against the file's ProductName.
            if (this.wildcmp(this.productName, appCache.ProductName))
            {
                return true;
            }
            else
            {
                validateReason = "ProductName(" + this.productName + ") != Process(" + appCache.ProductName + ")";
                return false;
            }
        }

        protected bool validate_FileVersion(AppCache appCache, ref String validateReason)
        {
            // Same wildcard match as validate_CompanyName, against the file's FileVersion text.
            if (this.wildcmp(this.fileVersion, appCache.FileVersion))
            {
                return true;
            }
            else
            {
                validateReason = "FileVersion(" + this.fileVersion + ") != Process(" + appCache.FileVersion + ")";
                return false;
            }
        }

        protected bool validate_ProductVersion(AppCache appCache, ref String validateReason)
        {
            // Same wildcard match as validate_CompanyName, against the file's ProductVersion text.
            if (this.wildcmp(this.productVersion, appCache.ProductVersion))
            {
                return true;
            }
            else
            {
                validateReason = "ProductVersion(" + this.productVersion + ") != Process(" + appCache.ProductVersion + ")";
                return false;
            }
        }

        protected bool wildcmp(String pattern, String value)
        {
            // A null version field, such as a file without that resource entry, is replaced before
            // the call, so the helper never receives null as the value.
            return GUtilCtrl.getInstance().wildcmp(pattern, value == null ? "" : value);
        }
    }
}
