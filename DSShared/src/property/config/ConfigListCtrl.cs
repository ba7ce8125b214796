/*
 * Reads a settings file of name=value lines into one shared object, keeping every line in a list
 * and copying recognised names into typed fields that small accessor methods expose. getInstance
 * builds that shared object once under a lock, the reloadInstance overloads read a fresh one and
 * swap it in, and createInstance builds an unshared copy for another path. readIni opens the file
 * through a FileCtrl, rejects it unless the first line matches the expected version header, then
 * parses each later line, logging and skipping any line whose value fails to convert.
 * setConfigValue and removeConfigValue edit only the list, and writeIni sorts that list and writes
 * it back under the same header, so the list and the typed fields can differ until the file is
 * read again. The getConfigValue_* methods search the list, not the fields.
 */
using System;
using System.Collections.Generic;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /// <summary>
    /// Holds the client's settings from one key=value file. Each line is kept in configList, and
    /// the known names are also copied into typed fields. An int field with no initializer defaults
    /// to 0, which every flag accessor reads as off. Fields with an initializer keep that value
    /// whenever the file does not name them.
    /// </summary>
    public class ConfigListCtrl : ConfigCtrl
    {
        /// <summary>
        /// Set only by readIni from a DenyWriteToSpecialFolder line. No method in this class reads
        /// it, so callers use the public field and see 0 until the file names it.
        /// </summary>
        public int DenyWriteToSpecialFolder;

        /// <summary>
        /// Read by isBackupLocalFile, which stays false until the file has IsBackupLocalFile=1.
        /// </summary>
        public int IsBackupLocalFile;

        /// <summary>
        /// Parsed by readIni but read by no method in this class.
        /// </summary>
        public int DenyOutlookUseWordEditor;

        /// <summary>
        /// Parsed by readIni but read by no method in this class. Any int the file gives is stored,
        /// not just 0 or 1.
        /// </summary>
        public int IsNetworkReadOnly;

        public int IsCopyToLocal;

        /// <summary>
        /// Read by isEnableRequestDecrypt.
        /// </summary>
        public int EnableRequestDecrypt;

        /// <summary>
        /// Read by allowDecryptWithReadToken.
        /// </summary>
        public int AllowDecryptWithReadToken;

        public int IsTriggerClientMonitor;

        public int EnableSharePointMode;

        /// <summary>
        /// Read by canDecryptDS55Format.
        /// </summary>
        public int CanDecryptDS55Format;

        public int EnableRestrictExFile;

        /// <summary>
        /// Stored as any int the file gives, with no range check. No accessor here.
        /// </summary>
        public int PathInfoCacheOut;

        public int EnableDSExplorerCreateProcessInject;

        public int DisableMenuCheck;

        public int DisallowExcelCoedit;

        public int AdpDisallowOpenDirectly;

        /// <summary>
        /// Plain int with no range check, so 0 or a negative value from the file is stored as
        /// given. No accessor here.
        /// </summary>
        public int CopyPasteMaxLimitChar;

        /// <summary>
        /// Stored as the raw int, not reduced to a flag, so values above 1 survive. No accessor
        /// here.
        /// </summary>
        public int ChildProcDecryptionMode;

        public int EnablePlainTextScreenWatermark;

        public int UseWMIUUID;

        public int AdpConnectLessMode;

        /// <summary>
        /// Unlike the watermark fields beside it, this has no flag accessor. The raw int from the
        /// file is kept.
        /// </summary>
        public int ScreenWatermarkMode;

        /// <summary>
        /// Read by isScreenWatermarkAgent.
        /// </summary>
        public int ScreenWatermarkAgent;

        public int SupportDesktopScreenWatermark;

        public int EnableFreeViewerPolicy;

        public int DisableCheckWritableAuthorize;

        public int DisableCheckWritableDecrypt;

        public int DisableCheckWritableRequestDecrypt;

        public int DisableCheckWritableExchange;

        public int DisableCheckWritableRequestExchange;

        public int DisableOfflineDecrypt;

        public int WaitingForDSUpdateServiceCanCancel;

        public int MinFormFlashNotify;

        public int OldSystemEventNotifyMode;

        /// <summary>
        /// Parsed by readIni but read by no method in this class.
        /// </summary>
        public int AlertAndBlock;

        public int EnableTeamViewerWatermark;

        /// <summary>
        /// Read by isWinFormAlowaysOnTop.
        /// </summary>
        public int WinFormAlwaysOnTop;

        public int EnableShareProtect;

        public int EnableOnlineSessionLicense;

        public int EnforceLoginAtNetworkBroken;

        public int EnableStartInVMWare;

        public int EnablePolicyProcessWithOtherAccount;

        public int EnableDSClientProxy;

        /// <summary>
        /// Read by defaultProxyEnable. The proxy text itself is held apart in DefaultProxy.
        /// </summary>
        public int DefaultProxyEnable;

        public int DontCheckMultiSession;

        public int DetectDSUIFromService;

        public int AlwaysSessionLogOff;

        /// <summary>
        /// Read by isSupportValut.
        /// </summary>
        public int IsSupportVault;

        /// <summary>
        /// Keeps every parsed line in file order, including names with no typed field, so they are
        /// written back on save. readIni replaces this list. writeIni sorts it in place.
        /// </summary>
        public List<ConfigNameClass> configList = new List<ConfigNameClass>();

        /// <summary>
        /// Starts at 1, so isBackupFile is true when the file has no IsBackupFile line. Only a
        /// value other than 1, such as IsBackupFile=0, turns it off.
        /// </summary>
        public int IsBackupFile = 1;

        /// <summary>
        /// Stays 2 unless the file names it. No range check, so 0 or a negative value passes
        /// through. No accessor here.
        /// </summary>
        public int BackupVersionNumber = 2;

        public int DenyOfficeClipboard = 1;

        public int IsEncFileTrigger = 1;

        /// <summary>
        /// The default 300000 also survives when the line is present but its value fails to
        /// convert, because a throwing Convert.ToInt32 leaves the field unassigned.
        /// </summary>
        public int BackgroundBackupInterval = 300000;

        public int BackgroundEncFileInterval = 2000;

        /// <summary>
        /// Parsed by readIni but read by no method in this class.
        /// </summary>
        public int CanExitInLogout = 1;

        public int CheckNetworkAliveInterval = 30000;

        public int CanSetUserWorkingList = 1;

        /// <summary>
        /// Stays 30 unless the file names it. No accessor here.
        /// </summary>
        public int DisconnectionDuration = 30;

        public int EnableCreateProcessInject = 1;

        public int EnableUserModeChildProcessInherit = 1;

        /// <summary>
        /// getLimitSecureLevel returns this unchanged, so callers get -1 when the file lacks the
        /// key.
        /// </summary>
        public int LimitSecureLevel = -1;

        public int EnableTaskbarMsg = 1;

        /// <summary>
        /// getScanProcessInterval returns this unchanged. 1000 is only the starting value, and
        /// readIni accepts 0 or negative numbers too.
        /// </summary>
        public int ScanProcessInterval = 1000;

        /// <summary>
        /// A string field. readIni copies the value without conversion, so no line for this name
        /// can fail, and an empty value replaces the default with "".
        /// </summary>
        public string RestrictExFileVersion = "CurrentVersion";

        public int LicenseAutoSyncInterval = 600000;

        public int PopupSwitchWorkingMode = 1;

        public int IgnoreSystemFolder = 1;

        public int IsEncFileForModifyTrigger = 1;

        public int EnableGlobalHook_CBT = 1;

        public int EnableGlobalHook_CallWnd = 1;

        public int EnableGlobalHook_GetMsg = 1;

        /// <summary>
        /// Starts at -1, while MaxOnceRequestDecryptFiles starts at 20. The file sets each one
        /// apart.
        /// </summary>
        public int MaxOnceDecryptFiles = -1;

        public int MaxOnceRequestDecryptFiles = 20;

        /// <summary>
        /// Starts at -1, while MaxOnceRequestFreeViewFiles starts at 20. The file sets each one
        /// apart.
        /// </summary>
        public int MaxOnceFreeViewFiles = -1;

        public int MaxOnceRequestFreeViewFiles = 20;

        /// <summary>
        /// Starts at -1 and is read by no method in this class.
        /// </summary>
        public int MaxUploadFileSizeMB = -1;

        /// <summary>
        /// Read apart from PolicyCheckMaxTimes. Nothing in this class compares the pair, so a file
        /// can set this above the max.
        /// </summary>
        public int PolicyCheckMinTimes = 10;

        public int PolicyCheckMaxTimes = 20;

        public int EnableExpireFileCheck = 1;

        public int EnableDriverInjectDll = 1;

        public int EnablePrintScreenKeyCheck = 1;

        /// <summary>
        /// Read by alwaysOnTopScreenWatermark, which is true by default because of this
        /// initializer.
        /// </summary>
        public int AlwaysOnTopScreenWatermark = 1;

        public int ScreenWatermark_SupportAnimate = 1;

        public int ScreenWatermark_SupportMask = 1;

        public int ScreenWatermark_SupportViewPoint = 1;

        public int HideFileExt = 1;

        /// <summary>
        /// Read by enableDebugHotKey, which is true with no EnableDebugHotKey line.
        /// </summary>
        public int EnableDebugHotKey = 1;

        public int ScreenWatermarkRepaintInterval = 200;

        public int WaitForDSAgentStartTimeout = 10000;

        public int MargeIOLogInterval = 30;

        public int WaitingForDSUpdateServiceTimeout = 30;

        public int AutoAlertUnlockTime = 5;

        public int ClientAlertNotify = 1;

        public int JobListAutoReloadInterval = 10000;

        /// <summary>
        /// Replaced by whatever text the file gives for DSFileCheckServiceIP, with no format check.
        /// </summary>
        public string DSFileCheckServiceIP = "192.168.3.120";

        /// <summary>
        /// Converted with Convert.ToInt32 only. No range check is applied, so a value such as 70000
        /// is stored as is.
        /// </summary>
        public int DSFileCheckServicePort = 19898;

        public int DSUILauncherTimeout = 60000;

        public int CanCancelLoginNetworkCheck = 1;

        public int EnableIconChangeNotify = 1;

        public int KeepAuthorizeFileAttr = 1;

        public int DenyModifySystemProxy = 1;

        /// <summary>
        /// Empty until the file sets DefaultProxy. The DefaultProxyEnable flag is read from a
        /// separate line, so the file can set one without the other.
        /// </summary>
        public string DefaultProxy = "";

        public int CheckHostNameError = 1;

        public int AllowConvertDefaultPrivateKey = 1;

        /// <summary>
        /// Read by onlineNetworkBrokenWaitForUserCheck, which is true by default because of this
        /// initializer.
        /// </summary>
        public int OnlineNetworkBrokenWaitForUserCheck = 1;

        /// <summary>
        /// Guards creation and replacement of thisInstance. getInstance reads thisInstance without
        /// this lock on its fast path.
        /// </summary>
        public static object ConfigListCtrl_GetInstance_Lock = new object();

        /// <summary>
        /// Null until getInstance or a reloadInstance overload assigns it. createInstance does not
        /// touch it. These static methods only assign a whole new object here, so a caller's old
        /// reference keeps its own values.
        /// </summary>
        public static ConfigListCtrl thisInstance = null;

        /// <summary>
        /// Returns the shared instance and builds it on first use. The unlocked check avoids taking
        /// the lock once the instance exists. The second check inside the lock stops two threads
        /// from both building and reading the file.
        /// </summary>
        public static ConfigListCtrl getInstance()
        {
            // Fast path with no lock. It returns the instance last published, which a reload
            // running at the same moment may be about to replace.
            if (ConfigListCtrl.thisInstance != null)
            {
                return ConfigListCtrl.thisInstance;
            }
            lock (ConfigListCtrl.ConfigListCtrl_GetInstance_Lock)
            {
                // Another thread may have built the instance while this one waited for the lock.
                // The check prevents a second build and a second file read.
                if (ConfigListCtrl.thisInstance == null)
                {
                    ConfigListCtrl configListCtrl = new ConfigListCtrl();
                    // If this read fails, the instance is still published with its field defaults
                    // and an empty configList. The -1 from readIni is dropped here.
                    configListCtrl.readIni();
                    // Published after readIni returns, once fields and configList are filled.
                    ConfigListCtrl.thisInstance = configListCtrl;
                }
                // This may be the instance another thread built during the wait, not one built by
                // this call.
                return ConfigListCtrl.thisInstance;
            }
        }

        /// <summary>
        /// Builds and reads a new instance before swapping it in, so getInstance never sees a
        /// half-read object. Callers holding the old reference keep the old values.
        /// </summary>
        public static ConfigListCtrl reloadInstance()
        {
            // The lock is held through the file read. getInstance callers that find thisInstance
            // null, and any other reload, wait until this read ends.
            lock (ConfigListCtrl.ConfigListCtrl_GetInstance_Lock)
            {
                ConfigListCtrl configListCtrl = new ConfigListCtrl();
                // The int result is dropped. A failed read still replaces the shared instance with
                // one holding only field defaults and an empty configList.
                configListCtrl.readIni();
                ConfigListCtrl.thisInstance = configListCtrl;
                return ConfigListCtrl.thisInstance;
            }
        }

        /// <summary>
        /// Same as reloadInstance(), except the new shared instance reads configFilename in place
        /// of the default path. Later reloadInstance() calls go back to the default path.
        /// </summary>
        public static ConfigListCtrl reloadInstance(string configFilename)
        {
            lock (ConfigListCtrl.ConfigListCtrl_GetInstance_Lock)
            {
                ConfigListCtrl configListCtrl = new ConfigListCtrl();
                // Must be set before readIni, which opens the file named by iniFileName.
                configListCtrl.iniFileName = configFilename;
                configListCtrl.readIni();
                // The custom path belongs to this instance only. The next plain reloadInstance()
                // builds a new object that starts on the global path.
                ConfigListCtrl.thisInstance = configListCtrl;
                return ConfigListCtrl.thisInstance;
            }
        }

        /// <summary>
        /// Builds an instance for configFilename without touching thisInstance or taking the lock.
        /// Each call reads the file again.
        /// </summary>
        public static ConfigListCtrl createInstance(string configFilename)
        {
            ConfigListCtrl configListCtrl = new ConfigListCtrl();
            // writeIni and saveIni also use iniFileName, so saving this object writes to
            // configFilename, not to the global file.
            configListCtrl.iniFileName = configFilename;
            // As in getInstance, the -1 from a failed read is dropped and the caller gets an
            // object with defaults only.
            configListCtrl.readIni();
            return configListCtrl;
        }

        /// <summary>
        /// Field initializers run before this body, so every default is in place before any readIni
        /// call.
        /// </summary>
        public ConfigListCtrl()
        {
            // Every instance starts on the global path. The factory methods overwrite it before
            // calling readIni.
            this.iniFileName = DSShared.com.lanmeno.dsclient.util.Global.ConfigList_Path;
        }

        /// <summary>
        /// Reading always goes through DESFileCtrl. The file's own type is recorded in fileType
        /// during readIni(FileCtrl).
        /// </summary>
        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            // The int result is dropped. A caller can only tell a failed read from a good one by
            // an empty configList.
            this.readIni(fileCtrl);
        }

        /// <summary>
        /// Always writes through the plain FileCtrl, whatever fileType was read. writeIni() picks
        /// the writer from fileType instead.
        /// </summary>
        public void saveIni()
        {
            FileCtrl fileCtrl = new FileCtrl();
            // The int result is dropped, so a failed open for writing goes unreported here.
            this.writeIni(fileCtrl);
        }

        /// <summary>
        /// Each flag accessor below is true only when the stored value is exactly 1. 0, 2 or -1 all
        /// read as false.
        /// </summary>
        public bool isBackupFile()
        {
            // With no IsBackupFile line the default 1 makes this true. IsBackupFile=0 or
            // IsBackupFile=2 makes it false.
            return this.IsBackupFile == 1;
        }

        public bool isBackupLocalFile()
        {
            // The field starts at 0, so this is false until the file has IsBackupLocalFile=1.
            return this.IsBackupLocalFile == 1;
        }

        public bool isDenyOfficeClipboard()
        {
            // The default 1 makes this true when the file has no DenyOfficeClipboard line.
            return this.DenyOfficeClipboard == 1;
        }

        public bool isEnableRequestDecrypt()
        {
            return this.EnableRequestDecrypt == 1;
        }

        public bool allowDecryptWithReadToken()
        {
            return this.AllowDecryptWithReadToken == 1;
        }

        public bool isCanSetUserWorkingList()
        {
            // The default 1 makes this true unless the file gives CanSetUserWorkingList another
            // value.
            return this.CanSetUserWorkingList == 1;
        }

        public bool isTriggerClientMonitor()
        {
            return this.IsTriggerClientMonitor == 1;
        }

        /// <summary>
        /// Not a flag. It returns the stored int unchanged, -1 by default, with no clamping.
        /// </summary>
        public int getLimitSecureLevel()
        {
            return this.LimitSecureLevel;
        }

        public bool isEnableTaskbarMsg()
        {
            // The default 1 makes this true with no EnableTaskbarMsg line.
            return this.EnableTaskbarMsg == 1;
        }

        public bool isEnableSharePointMode()
        {
            return this.EnableSharePointMode == 1;
        }

        public bool canDecryptDS55Format()
        {
            return this.CanDecryptDS55Format == 1;
        }

        /// <summary>
        /// Returns the stored int unchanged. A file value of 0 or -5 comes back as 0 or -5.
        /// </summary>
        public int getScanProcessInterval()
        {
            return this.ScanProcessInterval;
        }

        public bool enableRestrictExFile()
        {
            return this.EnableRestrictExFile == 1;
        }

        public bool isUseWMIUUID()
        {
            return this.UseWMIUUID == 1;
        }

        public bool isAdpConnectLessMode()
        {
            return this.AdpConnectLessMode == 1;
        }

        public bool isEnableExpireFileCheck()
        {
            // The default 1 makes this true unless the file sets EnableExpireFileCheck to another
            // value.
            return this.EnableExpireFileCheck == 1;
        }

        public bool enableDriverInjectDll()
        {
            return this.EnableDriverInjectDll == 1;
        }

        public bool enablePrintScreenKeyCheck()
        {
            return this.EnablePrintScreenKeyCheck == 1;
        }

        public bool alwaysOnTopScreenWatermark()
        {
            return this.AlwaysOnTopScreenWatermark == 1;
        }

        public bool isScreenWatermarkAgent()
        {
            // Reads ScreenWatermarkAgent, which starts at 0, so this is false until the file has
            // ScreenWatermarkAgent=1.
            return this.ScreenWatermarkAgent == 1;
        }

        public bool SW_SupportAnimate()
        {
            // Reads ScreenWatermark_SupportAnimate, which starts at 1, so this is true with no
            // such line.
            return this.ScreenWatermark_SupportAnimate == 1;
        }

        public bool SW_SupportMask()
        {
            // Reads ScreenWatermark_SupportMask, which starts at 1.
            return this.ScreenWatermark_SupportMask == 1;
        }

        public bool SW_SupportViewPoint()
        {
            // Reads ScreenWatermark_SupportViewPoint, which starts at 1.
            return this.ScreenWatermark_SupportViewPoint == 1;
        }

        public bool supportDesktopScreenWatermark()
        {
            return this.SupportDesktopScreenWatermark == 1;
        }

        public bool enableFreeViewerPolicy()
        {
            return this.EnableFreeViewerPolicy == 1;
        }

        public bool hideFileExt()
        {
            // The default 1 makes this true unless the file sets HideFileExt to another value.
            return this.HideFileExt == 1;
        }

        public bool enableDebugHotKey()
        {
            return this.EnableDebugHotKey == 1;
        }

        public bool disableCheckWritableAuthorize()
        {
            // The field starts at 0, so this is false until the file has
            // DisableCheckWritableAuthorize=1.
            return this.DisableCheckWritableAuthorize == 1;
        }

        public bool disableCheckWritableDecrypt()
        {
            return this.DisableCheckWritableDecrypt == 1;
        }

        public bool disableCheckWritableRequestDecrypt()
        {
            return this.DisableCheckWritableRequestDecrypt == 1;
        }

        public bool disableCheckWritableExchange()
        {
            return this.DisableCheckWritableExchange == 1;
        }

        public bool disableCheckWritableRequestExchange()
        {
            return this.DisableCheckWritableRequestExchange == 1;
        }

        public bool disableOfflineDecrypt()
        {
            return this.DisableOfflineDecrypt == 1;
        }

        public bool waitingForDSUpdateServiceCanCancel()
        {
            return this.WaitingForDSUpdateServiceCanCancel == 1;
        }

        public bool isMinFormFlashNotify()
        {
            return this.MinFormFlashNotify == 1;
        }

        public bool isOldSystemEventNotifyMode()
        {
            return this.OldSystemEventNotifyMode == 1;
        }

        public bool enableTeamViewerWatermark()
        {
            return this.EnableTeamViewerWatermark == 1;
        }

        public bool isWinFormAlowaysOnTop()
        {
            // Reads WinFormAlwaysOnTop, which starts at 0.
            return this.WinFormAlwaysOnTop == 1;
        }

        public bool enableShareProtect()
        {
            return this.EnableShareProtect == 1;
        }

        public bool enableOnlineSessionLicense()
        {
            return this.EnableOnlineSessionLicense == 1;
        }

        public bool canCancelLoginNetworkCheck()
        {
            // The default 1 makes this true with no CanCancelLoginNetworkCheck line.
            return this.CanCancelLoginNetworkCheck == 1;
        }

        public bool enableIconChangeNotify()
        {
            return this.EnableIconChangeNotify == 1;
        }

        public bool enforceLoginAtNetworkBroken()
        {
            return this.EnforceLoginAtNetworkBroken == 1;
        }

        public bool keepAuthorizeFileAttr()
        {
            return this.KeepAuthorizeFileAttr == 1;
        }

        public bool enableStartInVMWare()
        {
            return this.EnableStartInVMWare == 1;
        }

        public bool enablePolicyProcessWithOtherAccount()
        {
            return this.EnablePolicyProcessWithOtherAccount == 1;
        }

        public bool enableDSClientProxy()
        {
            return this.EnableDSClientProxy == 1;
        }

        public bool denyModifySystemProxy()
        {
            // The default 1 makes this true unless the file sets DenyModifySystemProxy to another
            // value.
            return this.DenyModifySystemProxy == 1;
        }

        public bool defaultProxyEnable()
        {
            // Tests only the int flag. The DefaultProxy text is not looked at here, so this can be
            // true while that text is empty.
            return this.DefaultProxyEnable == 1;
        }

        public bool dontCheckMultiSession()
        {
            return this.DontCheckMultiSession == 1;
        }

        public bool detectDSUIFromService()
        {
            return this.DetectDSUIFromService == 1;
        }

        public bool alwaysSessionLogOff()
        {
            return this.AlwaysSessionLogOff == 1;
        }

        public bool checkHostNameError()
        {
            // The default 1 makes this true with no CheckHostNameError line.
            return this.CheckHostNameError == 1;
        }

        public bool allowConvertDefaultPrivateKey()
        {
            return this.AllowConvertDefaultPrivateKey == 1;
        }

        public bool isSupportValut()
        {
            // Reads IsSupportVault, which starts at 0.
            return this.IsSupportVault == 1;
        }

        public bool onlineNetworkBrokenWaitForUserCheck()
        {
            return this.OnlineNetworkBrokenWaitForUserCheck == 1;
        }

        /// <summary>
        /// Returns 0 on success and -1 when the file cannot be opened, is empty, or has the wrong
        /// header. configList is cleared before the header check, so a bad header leaves it empty.
        /// Typed fields keep any values set earlier.
        /// </summary>
        public int readIni(FileCtrl fileCtrl)
        {
            // On an open failure this returns before fileType or configList is touched, so an
            // instance being read again keeps its earlier list and file type.
            if (fileCtrl.initForRead(this.iniFileName) != 0)
            {
                return -1;
            }
            // Recorded before the header check, so a file rejected for its header still sets
            // fileType, and writeIni() later picks its writer from it.
            this.fileType = fileCtrl.fileType;
            // A new list rather than Clear, so a caller still holding the old configList keeps its
            // contents.
            this.configList = new List<ConfigNameClass>();
            // The first line is read with readLineSource and must equal ConfigList_Version
            // exactly. The body lines use readLine.
            string text = fileCtrl.readLineSource();
            // Null on the very first read means the file has no lines at all.
            if (text == null)
            {
                fileCtrl.close();
                return -1;
            }
            // A plain string comparison, so a header with a trailing space or a change of case is
            // rejected before any body line is parsed.
            if (text != DSShared.com.lanmeno.dsclient.util.Global.ConfigList_Version)
            {
                fileCtrl.close();
                return -1;
            }
            // From here on each line is parsed as name=value until readLine returns null.
            text = fileCtrl.readLine();
            while (text != null)
            {
                try
                {
                    // Skips one-character lines and lines starting with two backslashes or with
                    // "//". An empty line goes through but yields an empty name, which is neither
                    // stored nor matched.
                    if (text.Length != 1 && !text.StartsWith("\\\\") && !text.StartsWith("//"))
                    {
                        // Names are compared exactly: case-sensitive and untrimmed. So
                        // "IsBackupFile = 0" gives the name "IsBackupFile " and sets no field.
                        ConfigNameClass configNameClass = new ConfigNameClass(text);
                        if (configNameClass.name != null && configNameClass.name.Length != 0)
                        {
                            // The entry is added before its value is converted. A value that fails
                            // Convert.ToInt32 stays in configList and is written back, while its
                            // field keeps the earlier value.
                            this.configList.Add(configNameClass);
                        }
                        // Duplicate names are all stored. For the typed field the last occurrence
                        // wins, but the getConfigValue_* methods return the first.
                        if (configNameClass.name == "DenyOfficeClipboard")
                        {
                            // Convert.ToInt32 throws on an empty, non-numeric or out-of-range
                            // value such as "abc" or "3000000000". The catch below logs it and
                            // moves on to the next line.
                            this.DenyOfficeClipboard = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DenyWriteToSpecialFolder")
                        {
                            this.DenyWriteToSpecialFolder = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsBackupFile")
                        {
                            // Convert.ToInt32 follows Int32.Parse rules: "IsBackupFile= 0" and
                            // "IsBackupFile=+1" give 0 and 1, since surrounding spaces and a sign
                            // are allowed, while "1.0" or "0x1" throws.
                            this.IsBackupFile = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "BackupVersionNumber")
                        {
                            // Any int is accepted. "BackupVersionNumber=0" replaces the default 2
                            // with 0.
                            this.BackupVersionNumber = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DenyOutlookUseWordEditor")
                        {
                            this.DenyOutlookUseWordEditor = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsNetworkReadOnly")
                        {
                            this.IsNetworkReadOnly = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "BackgroundBackupInterval")
                        {
                            // "BackgroundBackupInterval=abc" throws here, so the field keeps
                            // 300000 while the raw text stays in configList.
                            this.BackgroundBackupInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "BackgroundEncFileInterval")
                        {
                            this.BackgroundEncFileInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsCopyToLocal")
                        {
                            this.IsCopyToLocal = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CanExitInLogout")
                        {
                            this.CanExitInLogout = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisconnectionDuration")
                        {
                            this.DisconnectionDuration = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableRequestDecrypt")
                        {
                            this.EnableRequestDecrypt = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CheckNetworkAliveInterval")
                        {
                            this.CheckNetworkAliveInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CanSetUserWorkingList")
                        {
                            this.CanSetUserWorkingList = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableCreateProcessInject")
                        {
                            this.EnableCreateProcessInject = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableUserModeChildProcessInherit")
                        {
                            this.EnableUserModeChildProcessInherit = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsTriggerClientMonitor")
                        {
                            this.IsTriggerClientMonitor = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "LimitSecureLevel")
                        {
                            // A sign is allowed, so "LimitSecureLevel=-1" gives -1, the same as
                            // the default.
                            this.LimitSecureLevel = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableTaskbarMsg")
                        {
                            this.EnableTaskbarMsg = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableSharePointMode")
                        {
                            this.EnableSharePointMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DSFileCheckServiceIP")
                        {
                            // String fields take the raw text after '=', which may be empty. No
                            // trimming and no check is done.
                            this.DSFileCheckServiceIP = configNameClass.value;
                        }
                        else if (configNameClass.name == "DSFileCheckServicePort")
                        {
                            // Only int range is checked, by Convert.ToInt32 itself.
                            this.DSFileCheckServicePort = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CanDecryptDS55Format")
                        {
                            this.CanDecryptDS55Format = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScanProcessInterval")
                        {
                            // "ScanProcessInterval=0" is stored as 0. No lower bound is applied.
                            this.ScanProcessInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableRestrictExFile")
                        {
                            this.EnableRestrictExFile = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "RestrictExFileVersion")
                        {
                            // A string branch, so this line cannot throw, and the value is kept
                            // exactly as parsed.
                            this.RestrictExFileVersion = configNameClass.value;
                        }
                        else if (configNameClass.name == "LicenseAutoSyncInterval")
                        {
                            this.LicenseAutoSyncInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "PathInfoCacheOut")
                        {
                            this.PathInfoCacheOut = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableDSExplorerCreateProcessInject")
                        {
                            this.EnableDSExplorerCreateProcessInject = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "PopupSwitchWorkingMode")
                        {
                            this.PopupSwitchWorkingMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IgnoreSystemFolder")
                        {
                            this.IgnoreSystemFolder = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsEncFileForModifyTrigger")
                        {
                            this.IsEncFileForModifyTrigger = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableMenuCheck")
                        {
                            this.DisableMenuCheck = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisallowExcelCoedit")
                        {
                            this.DisallowExcelCoedit = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableGlobalHook_CBT")
                        {
                            this.EnableGlobalHook_CBT = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableGlobalHook_CallWnd")
                        {
                            this.EnableGlobalHook_CallWnd = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableGlobalHook_GetMsg")
                        {
                            this.EnableGlobalHook_GetMsg = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AdpDisallowOpenDirectly")
                        {
                            this.AdpDisallowOpenDirectly = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsEncFileTrigger")
                        {
                            this.IsEncFileTrigger = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CopyPasteMaxLimitChar")
                        {
                            this.CopyPasteMaxLimitChar = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ChildProcDecryptionMode")
                        {
                            this.ChildProcDecryptionMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnablePlainTextScreenWatermark")
                        {
                            this.EnablePlainTextScreenWatermark = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsBackupLocalFile")
                        {
                            this.IsBackupLocalFile = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "UseWMIUUID")
                        {
                            this.UseWMIUUID = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MaxOnceDecryptFiles")
                        {
                            // "MaxOnceDecryptFiles=-1" and a missing line give the same -1.
                            this.MaxOnceDecryptFiles = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MaxOnceRequestDecryptFiles")
                        {
                            this.MaxOnceRequestDecryptFiles = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MaxOnceFreeViewFiles")
                        {
                            this.MaxOnceFreeViewFiles = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MaxOnceRequestFreeViewFiles")
                        {
                            this.MaxOnceRequestFreeViewFiles = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AdpConnectLessMode")
                        {
                            this.AdpConnectLessMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "PolicyCheckMinTimes")
                        {
                            // Read without looking at PolicyCheckMaxTimes, so the file order of
                            // the two lines does not matter.
                            this.PolicyCheckMinTimes = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "PolicyCheckMaxTimes")
                        {
                            this.PolicyCheckMaxTimes = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableExpireFileCheck")
                        {
                            this.EnableExpireFileCheck = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableDriverInjectDll")
                        {
                            this.EnableDriverInjectDll = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnablePrintScreenKeyCheck")
                        {
                            this.EnablePrintScreenKeyCheck = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AlwaysOnTopScreenWatermark")
                        {
                            this.AlwaysOnTopScreenWatermark = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableFreeViewerPolicy")
                        {
                            this.EnableFreeViewerPolicy = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "HideFileExt")
                        {
                            this.HideFileExt = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableDebugHotKey")
                        {
                            this.EnableDebugHotKey = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermarkRepaintInterval")
                        {
                            this.ScreenWatermarkRepaintInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "WaitForDSAgentStartTimeout")
                        {
                            this.WaitForDSAgentStartTimeout = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AllowDecryptWithReadToken")
                        {
                            this.AllowDecryptWithReadToken = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MargeIOLogInterval")
                        {
                            this.MargeIOLogInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableCheckWritableAuthorize")
                        {
                            this.DisableCheckWritableAuthorize = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableCheckWritableDecrypt")
                        {
                            this.DisableCheckWritableDecrypt = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableCheckWritableRequestDecrypt")
                        {
                            this.DisableCheckWritableRequestDecrypt = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableCheckWritableExchange")
                        {
                            this.DisableCheckWritableExchange = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableCheckWritableRequestExchange")
                        {
                            this.DisableCheckWritableRequestExchange = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "WaitingForDSUpdateServiceTimeout")
                        {
                            this.WaitingForDSUpdateServiceTimeout = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "WaitingForDSUpdateServiceCanCancel")
                        {
                            this.WaitingForDSUpdateServiceCanCancel = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DisableOfflineDecrypt")
                        {
                            this.DisableOfflineDecrypt = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MinFormFlashNotify")
                        {
                            this.MinFormFlashNotify = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "OldSystemEventNotifyMode")
                        {
                            this.OldSystemEventNotifyMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AutoAlertUnlockTime")
                        {
                            this.AutoAlertUnlockTime = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermarkMode")
                        {
                            this.ScreenWatermarkMode = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "SupportDesktopScreenWatermark")
                        {
                            this.SupportDesktopScreenWatermark = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermark_SupportAnimate")
                        {
                            this.ScreenWatermark_SupportAnimate = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermark_SupportMask")
                        {
                            this.ScreenWatermark_SupportMask = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermark_SupportViewPoint")
                        {
                            this.ScreenWatermark_SupportViewPoint = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ScreenWatermarkAgent")
                        {
                            this.ScreenWatermarkAgent = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableTeamViewerWatermark")
                        {
                            this.EnableTeamViewerWatermark = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "WinFormAlwaysOnTop")
                        {
                            this.WinFormAlwaysOnTop = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "JobListAutoReloadInterval")
                        {
                            this.JobListAutoReloadInterval = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableShareProtect")
                        {
                            this.EnableShareProtect = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableOnlineSessionLicense")
                        {
                            this.EnableOnlineSessionLicense = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DSUILauncherTimeout")
                        {
                            this.DSUILauncherTimeout = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CanCancelLoginNetworkCheck")
                        {
                            this.CanCancelLoginNetworkCheck = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableIconChangeNotify")
                        {
                            this.EnableIconChangeNotify = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnforceLoginAtNetworkBroken")
                        {
                            this.EnforceLoginAtNetworkBroken = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "KeepAuthorizeFileAttr")
                        {
                            this.KeepAuthorizeFileAttr = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableStartInVMWare")
                        {
                            this.EnableStartInVMWare = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnablePolicyProcessWithOtherAccount")
                        {
                            this.EnablePolicyProcessWithOtherAccount = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "EnableDSClientProxy")
                        {
                            this.EnableDSClientProxy = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DenyModifySystemProxy")
                        {
                            this.DenyModifySystemProxy = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AlertAndBlock")
                        {
                            this.AlertAndBlock = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "MaxUploadFileSizeMB")
                        {
                            this.MaxUploadFileSizeMB = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DontCheckMultiSession")
                        {
                            this.DontCheckMultiSession = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DetectDSUIFromService")
                        {
                            this.DetectDSUIFromService = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AlwaysSessionLogOff")
                        {
                            this.AlwaysSessionLogOff = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "CheckHostNameError")
                        {
                            this.CheckHostNameError = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "AllowConvertDefaultPrivateKey")
                        {
                            this.AllowConvertDefaultPrivateKey = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "IsSupportVault")
                        {
                            this.IsSupportVault = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "DefaultProxy")
                        {
                            // A string branch: "DefaultProxy=" leaves DefaultProxy as the value
                            // ConfigNameClass parsed, which may be empty.
                            this.DefaultProxy = configNameClass.value;
                        }
                        else if (configNameClass.name == "DefaultProxyEnable")
                        {
                            this.DefaultProxyEnable = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "OnlineNetworkBrokenWaitForUserCheck")
                        {
                            this.OnlineNetworkBrokenWaitForUserCheck = Convert.ToInt32(configNameClass.value);
                        }
                        else if (configNameClass.name == "ClientAlertNotify")
                        {
                            // A name that matches no branch sets no field but was already added to
                            // configList above, so it survives a later save.
                            this.ClientAlertNotify = Convert.ToInt32(configNameClass.value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A bad line is logged and skipped, so one broken value does not stop the rest
                    // of the file from loading.
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                }
                // The next line is read outside the try, so a line that throws still moves the
                // loop forward instead of being parsed again.
                text = fileCtrl.readLine();
            }
            // Reached only after readLine returns null, which ends the file.
            fileCtrl.close();
            // 0 even when every body line failed to convert. Such failures show only in the log.
            return 0;
        }

        /// <summary>
        /// Writes with the same kind of FileCtrl the file was read with. fileType is null when
        /// nothing has been read successfully, and plain text is used then.
        /// </summary>
        public int writeIni()
        {
            // fileType stays null when the file never opened, because readIni returns before
            // assigning it.
            if (this.fileType == null || this.fileType == ConfigCtrl.Text_Data)
            {
                return this.writeIni(new FileCtrl());
            }
            // Any fileType other than Text_Data selects DESFileCtrl.
            return this.writeIni(new DESFileCtrl());
        }

        /// <summary>
        /// Writes the header, a blank line, then configList sorted by name. Typed fields are not
        /// written: a change made only to a field is lost on save, while a change made through
        /// setConfigValue is kept.
        /// </summary>
        public int writeIni(FileCtrl fileCtrl)
        {
            // Returns -1 before the sort, so a failed open leaves the order of configList
            // unchanged.
            if (fileCtrl.initForWrite(this.iniFileName) != 0)
            {
                return -1;
            }
            // The header goes out through writeLineSource to match the readLineSource that readIni
            // uses for the first line. Lines readIni skipped, such as those starting with //, are
            // not in configList, so a save drops them.
            fileCtrl.writeLineSource(DSShared.com.lanmeno.dsclient.util.Global.ConfigList_Version);
            // This blank line is harmless on the next read, since it yields an empty name that
            // readIni ignores.
            fileCtrl.writeLine("");
            // Sorting uses ConfigNameClass.CompareTo and reorders the in-memory list too. After a
            // save, lookups still return the first match, but among duplicate names "first" now
            // means first after the sort.
            this.configList.Sort();
            // Entries with the same name are each written, so duplicates in the file survive a
            // round trip.
            foreach (ConfigNameClass current in this.configList)
            {
                // Written as name=value with nothing escaped. A value holding a newline would
                // split into several lines on the next read.
                string format = "{0}={1}";
                // An entry with name DisconnectionDuration and value 30 is written as
                // DisconnectionDuration=30, which readIni parses back into the same pair.
                fileCtrl.writeLine(string.Format(format, current.name, current.value));
            }
            fileCtrl.close();
            // 0 means the file opened for writing and every entry was passed to writeLine.
            return 0;
        }

        /// <summary>
        /// Updates only the first entry with this name, or appends a new one. The matching typed
        /// field is not changed until the file is read again.
        /// </summary>
        public void setConfigValue(string name, string value)
        {
            // Exact, case-sensitive match, so "isbackupfile" does not update an "IsBackupFile"
            // entry and is appended as a new one.
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    // Changed in place, so the entry keeps its position, and any later duplicates
                    // keep their old values.
                    current.value = value;
                    return;
                }
            }
            // Goes through the one-string parser, which splits at the first '='. A name containing
            // '=' is cut there, and the rest becomes part of the value. For example, name "a=b"
            // with value "1" is stored as name "a" and value "b=1".
            ConfigNameClass item = new ConfigNameClass(name + "=" + value);
            // Appended at the end. writeIni's sort moves it into name order on the next save.
            this.configList.Add(item);
        }

        /// <summary>
        /// Removes only the first entry with this name. Duplicates remain, and an unknown name does
        /// nothing.
        /// </summary>
        public void removeConfigValue(string name)
        {
            // Only one entry goes per call. With two AAA entries, a second call removes the other,
            // and getConfigValue_* then falls back to its default.
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    this.configList.Remove(current);
                    // Returns straight after Remove: continuing the foreach over a modified List
                    // would throw InvalidOperationException.
                    return;
                }
            }
        }

        /// <summary>
        /// Reads from configList, not from the typed fields. The default is used only when the name
        /// is absent. A present but non-numeric or out-of-range value throws from Convert.ToInt32,
        /// and nothing here catches it.
        /// </summary>
        public int getConfigValue_Int(string name, int defaultValue)
        {
            // The first match in list order wins. With AAA=1 then AAA=2 stored, this returns 1.
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    // Int32.Parse rules apply: " 7" gives 7, while "" and "7.5" throw. A null
                    // value gives 0.
                    return Convert.ToInt32(current.value);
                }
            }
            // Reached only when no entry has this exact name.
            return defaultValue;
        }

        /// <summary>
        /// Same lookup as getConfigValue_Int, but converts to long. This accepts values past the
        /// int range, such as 3000000000.
        /// </summary>
        public long getConfigValue_Long(string name, long defaultValue)
        {
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    // Convert.ToInt64 accepts the same forms as the int version but up to the long
                    // range. "5000000000" returns 5000000000 here, while getConfigValue_Int throws
                    // on it.
                    return Convert.ToInt64(current.value);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the stored text as-is. A name present with an empty value returns "" rather than
        /// defaultValue.
        /// </summary>
        public string getConfigValue_String(string name, string defaultValue)
        {
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    // A null value is returned as null, not replaced by defaultValue.
                    return current.value;
                }
            }
            // Reached only when no entry has this exact name.
            return defaultValue;
        }

        /// <summary>
        /// A present value is true only when it is exactly 1, so "2" gives false even if
        /// defaultValue is true. A non-numeric value throws.
        /// </summary>
        public bool getConfigValue_IntBool(string name, bool defaultValue)
        {
            foreach (ConfigNameClass current in this.configList)
            {
                if (current.name == name)
                {
                    // "01" and " 1" both convert to 1 and give true. "0" and "-1" give false.
                    return Convert.ToInt32(current.value) == 1;
                }
            }
            // A missing name is the only case where defaultValue decides the result.
            return defaultValue;
        }
    }
}
