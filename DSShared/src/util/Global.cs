/*
 * Holds process-wide constants and static helpers shared by the client programs: file and
 * executable names, mode, return and event codes, ACL bit flags, and the folder layout under the
 * assembly directory. checkAndMakeDefaultDirectory must run before the path helpers, because it
 * sets the static CurrentDirectory from the assembly location and every getWorking*, getWMTemplate
 * and getAutoSync helper concatenates onto that field. The same call creates the user and .config
 * subfolders and, when asked, purges temporary files. The .config\temp purge keys on the
 * session-id prefix that getWorkingTempFilename writes, so the two must agree. Detection of a
 * running agent in the same session goes through SessionMutexUtil, and the debug and name helpers
 * turn the int and long codes into readable strings.
 */
using System;
using System.Diagnostics;
using System.IO;
using DSShared.com.lanmeno.dsclient.sessionfile;
using System.Reflection;
using System.Windows.Forms;
using System.Management;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// All members are static. The string fields are plain public statics rather than const or
    /// readonly, so assigning one changes it for every caller in the process.
    /// </summary>
    public class Global
    {
        /// <summary>
        /// Each registry file name has a .tmp twin formed by appending .tmp to the full name, for
        /// example DSFixReg.reg and DSFixReg.reg.tmp. Keep the pairs in step when renaming.
        /// </summary>
        public static string DSFixReg = "DSFixReg.reg";
        public static string DSFixRegTmp = "DSFixReg.reg.tmp";
        public static string DSFixReg_Admin = "DSFixReg_Admin.reg";
        public static string DSFixReg_AdminTmp = "DSFixReg_Admin.reg.tmp";
        public static string FileVersionInfo_Company = "Lanmeno";
        public static string HMAC_HashKey = "<HMAC_HASH_KEY>";

        /// <summary>
        /// Executable names carry the .exe suffix, while the matching *Name fields below omit it.
        /// The two forms are not interchangeable.
        /// </summary>
        public static string DSRegExe = "DSReg.exe";
        public static string DSAgentExe = "DSAgent.exe";
        /// <summary>
        /// This suffix-less form is what Process.GetProcessesByName expects, which is why
        /// checkHaveSessionDSAgent searches with DSAgentName rather than DSAgentExe.
        /// </summary>
        public static string DSAgentName = "DSAgent";
        public static string DSMicExe = "DSMic.exe";
        public static string DSMicName = "DSMic";
        public static string DSSettingIniFile = "DSSetting.ini";
        public static string DSUIIniFile = "DSUI.ini";
        public static string DSMenuIniFile = "DSMenu.ini";
        public static string DSVDiskIniFile = "VDisk.ini";
        public static string AgentDebugConfigIniFile = "AgentDebugConfig.ini";

        /// <summary>
        /// Each admin logon and logout script has a _Tmp twin named by appending .tmp, the same
        /// pattern used for the registry files above.
        /// </summary>
        public static string DSLogonScript = "LogonScript.do";
        public static string DSLogonScript_Admin = "LogonScript_Admin.do";
        public static string DSLogonScript_Admin_Tmp = "LogonScript_Admin.do.tmp";
        public static string DSLogoutScript = "LogoutScript.do";
        public static string DSLogoutScript_Admin = "LogoutScript_Admin.do";
        public static string DSLogoutScript_Admin_Tmp = "LogoutScript_Admin.do.tmp";
        public static string DSMessageExe = "DSMessage.exe";
        public static string DSMessageName = "DSMessage";
        public static string ServerIncludeListIniFile = "ServerIncludeList.ini";
        public static string ServerExcludeListIniFile = "ServerExcludeList.ini";
        public static string BelroVioPolicyFile = "PolicyLicenseFile.plf";
        public static string SessionPolicyFile = "SessionLicenseFile.plf";
        public static string DSLogFile = "DS.log";
        /// <summary>
        /// This is a composite format string for String.Format with a DateTime argument. It yields
        /// "DS." followed by a four-digit year and two-digit month and day separated by dots, then
        /// ".log".
        /// </summary>
        public static string DSLogFile_DateFormat = "DS.{0:yyyy.MM.dd}.log";
        /// <summary>
        /// This uses the same date-stamped pattern as DSLogFile_DateFormat, giving one dump file
        /// name per calendar day.
        /// </summary>
        public static string DSAgentDumpFile = "Dump.DSAgent.{0:yyyy.MM.dd}.txt";
        /// <summary>
        /// Each logging stream in this block uses one stem with the extensions .tmp, .dat and .cut,
        /// and the DSIOLog group adds a .marge name. Adding a stream means adding all three names
        /// together.
        /// </summary>
        public static string DSIOLogTmpFile = "DSClient.tmp";
        public static string DSIOLogSendFile = "DSClient.dat";
        public static string DSIOLogCutFile = "DSClient.cut";
        public static string DSIOLogMargeFile = "DSClient.marge";
        public static string LogClientSetFileRoleToken_TmpFile = "LCSFRT.tmp";
        public static string LogClientSetFileRoleToken_SendFile = "LCSFRT.dat";
        public static string LogClientSetFileRoleToken_CutFile = "LCSFRT.cut";
        public static string LogClientDecryptFiles_TmpFile = "LCDF.tmp";
        public static string LogClientDecryptFiles_SendFile = "LCDF.dat";
        public static string LogClientDecryptFiles_CutFile = "LCDF.cut";
        public static string LogClientEncryptFiles_TmpFile = "LCEF.tmp";
        public static string LogClientEncryptFiles_SendFile = "LCEF.dat";
        public static string LogClientEncryptFiles_CutFile = "LCEF.cut";
        public static string LogInfoForFreeViewer_TmpFile = "LIFFV.tmp";
        public static string LogInfoForFreeViewer_SendFile = "LIFFV.dat";
        public static string LogInfoForFreeViewer_CutFile = "LIFFV.cut";
        public static string LogClientCustomize_TmpFile = "LCC.tmp";
        public static string LogClientCustomize_SendFile = "LCC.dat";
        public static string LogClientCustomize_CutFile = "LCC.cut";
        public static string EventAlertLockEvent_TmpFile = "EALE.tmp";
        public static string EventAlertLockEvent_SendFile = "EALE.dat";
        public static string EventAlertLockEvent_CutFile = "EALE.cut";
        public static string LogClientOutOfVault_TmpFile = "LCOOV.tmp";
        public static string LogClientOutOfVault_SendFile = "LCOOV.dat";
        public static string LogClientOutOfVault_CutFile = "LCOOV.cut";
        public static string DSMagicCMD = "<MAGIC_CMD>";

        /// <summary>
        /// These are culture names in the standard language-region form that CultureInfo accepts.
        /// </summary>
        public static string Language_ZH_TW = "zh-TW";
        public static string Language_ZH_CN = "zh-CN";
        public static string Language_EN_US = "en-US";
        public static string Language_JA_JP = "ja-JP";
        public static string Language_FA_IR = "fa-IR";

        /// <summary>
        /// The readonly modifier fixes only the array reference. Its two elements can still be
        /// overwritten by any caller.
        /// </summary>
        public static readonly char[] WildCharAry = new char[] { '*', '?' };

        /// <summary>
        /// The entries are executable file names including the .exe suffix.
        /// </summary>
        public static string[] DontBackupList = new string[] { "xtop.exe", "eclipse.exe", "Revit.exe" };
        
        /// <summary>
        /// Every entry is an executable file name with its .exe suffix. The numbered comments
        /// between entries are catalogue labels, not array indices: some labels cover several
        /// names, some numbers are skipped, and the first and last few names sit on shared lines.
        /// </summary>
        public static string[] KillProcessNameList = new string[] { "Capture.exe",
					// 0  Lead Technologies Screen Capture Professional
					// 2  Lead Technologies Screen Capture Prox Professional
					// 3  Imagination Systems HyperSnap-DX
					// 4  aCapture http://www.ashampoo.com
					// 5  Adobe Acrobat
					// 6  Adobe Photoshop
					// 7  Casio ImageSurfer Print Screen
					// 8  Casio ImageSurfer Print Window
                                        "qsr.exe", "ScreenshotMaker.exe",  // QuickScreenReader
					// 9  Ace Produnts Software Development Iber S.L. CAP Doc Creator
                                        "acacam.exe", "AceCapture.exe", 
					// 10 IGL ActivePen Try 
                                        "ActivePen.exe",
					// 11 UniDraw Images BeaniCAM
                                        "AniCamInterface.exe",
					// 12 Isotope Software Development Group AnyCapture
                                        "AnyCapture.exe",
					// 13 Synactis Ltd ScreenTheif
                                        "screenthief.exe",
					// 14 Hors Serie AutoScreenRecorder
                                        "AutoScreenRecorder.exe",
					// 15 The Vagus Group Limited Recorder
                                        "Recorder.exe",
					// 16 TechSmith Corporation CamtasiaStudio
                                        "CamtasiaStudio.exe",
					// 17 Virtual SD Capture Express
                                        "capexp.exe",
					// 18 Capture Fusion 
                                        "CaptureFree.exe",
					// 19 Conceiva CapturePro v5 
                                        "CAPPRO5.exe",
					// 20 Brekeke 
                                        "cs.exe",
					// 22 Dinox Capture-It
                                        "Capture-It.exe",
					// 23 Data Dimensions
                                        "CaptureWiz.exe",
					// 24 UAB Dev
                                        "capturex.exe",
					// 25 Game Capture
                                        "GameCapture.exe",
					// 26 ESC2 
                                        "esc2.exe",
					// 27 AST Screen Capture
                                        "ScreenCapture.exe",
					// 28 Web Site Interactive EasyScreenShot
                                        "EasyScreenShot.exe",
					// 29 Triosys EPSnap
					"EPSnap.exe",
					// 30 EZ screen recod 
                                        "screenrecord.exe",
					// 31 Bright Hand EZScreenCapture
                                        "EZScreenCapture.exe",
					// 32 FSCapture
                                        "FSCapture.exe",
					// 33 FSRecorder
                                        "FSRecorder.exe",
					// 34 FULLSHOT 
                                        "FULLSHOT.exe",
					// 35 Kalserler Software PrintScreenPro
                                        "PrintScreenPro.exe",
					// 36 Heet Productions GrabClipSave
                                        "GrabClipSave.exe",
					// 37 CTX Company GP6
                                        "GP6.exe",
					// 38 Jan Hardenbergh Hardcopy
                                        "HardCopy Pro.exe",
					// 39 Norme Software HoverSnap
                                        "HoverSnap.exe",
					// 40 Hyperionics HyperCam
                                        "HyperCam.exe",
					// 42 HyCam2 
                                        "HyCam2.exe",
					// 43 HSdx
                                        "hsdx.exe",
					// 44 Hypersnap 
                                        "HprSnap.exe",
					// 45 HprSnap5 
                                        "HprSnap5.exe",
					// 46 Hypersnap 
                                        "HprSnap6.exe",
					// 47 ImageWare Systems CopyWhat
                                        "iHCOPY.exe",
					// 48 ImageWare Systems CaptureWhat
                                        "iCaptureSE.exe",
					// 49 PSP
                                        "psp.exe",
					// 51 ScreenShot Labs Captivate
                                        "Captivate.exe",
					// 52 LinkSys Corporation mediaCamAV
                                        "mediaCamAV.exe",
					// 53 MW-Software MWSnap
                                        "MWSnap.exe",
					// 54 WinniSoftLab My Screen Recorder
                                        "My Screen Recorder.exe",
					// 55 Bull Island Interactive Print Screen Deluxe
                                        "PrintScreenDeluxe.exe",
					// 56 Pinpoint PSWorks
                                        "PSWorks.exe",
					// 57 siControl
                                        "scm.exe",
					// 58 screen media ScreenGrab
                                        "ScreenGrab.exe",
					// 59 Loupe Utilities
                                        "Loupe.exe",
					// 60 Murrie Software Information Delivery Systems ScreenNotes
                                        "ScreenNotes.exe",
					// 61 siControl ScreenSnap 
                                        "ssm.exe",
					// 62 SolveigSoft Screen Shot Pro
                                        "Screen Shot Pro.exe",
					// 63 Wisdom-soft ScreenHunter
                                        "ScreenHunter.exe",
					// 64 Corporation 4.9 QSR
                                        "platinum.exe",
					// 65 ScreenShotCaptor
                                        "ScreenshotCaptor.exe",
					// 66 toporg QLScreenCapture
                                        "ScreenVirtuosoProTryout.exe","ScreenVirtuosoPro.exe","ScreenVirtuosoTryout.exe","ScreenVirtuoso.exe",
					// 67 NIS Software SDCapture
                                        "SDCapture.exe",
					// 68 Softdreams Software SmartCapture
                                        "SmartCapture.exe",
					// 69 TechSmith Snagit
                                        "Snagit32.exe",
					// 70 Science Dynamics
                                        "SnagPriv.exe",
					// 71 TechSmith SnagitEditor
                                        "SnagitEditor.exe",
					// 72 WinStep FrameShots 2003
                                        "FrameShots.exe",
					// 73 Webstergen Software Snippy
                                        "Snippy.exe",
					// 74 Sputnik Capture Pro
                                        "SCapPro.exe",
					// 75 Screen Shot Pro
                                        "SSCapture.exe",
					// 76 LinkSys Corp.
                                        "superclip.exe",
					// 77 Goldbeck USnap
                                        "UsnapPRO.exe",
					// 78 Lang Software Wincopy
                                        "Wincopy.exe",
					// 79 Blaze Software WinSnap
                                        "WinSnap.exe",
					// 80 BataBat Wink
                                        "Wink.exe",
					// 81 wondershare ScnRec
                                        "ScnRec.exe",
					// 82 XnSoft SnapShot
                                        "Snapshot.exe",
					// 83 FastStone FSViewer
                                        "FSViewer.exe",
					// 84 XnView XnView
                                        "xnview.exe",
					// 85 Microsoft Corporation Snipping Tool 
                                        "SnippingTool.exe",
					// 86 FastStone Capture
                                        "FSCapture_v53.exe", "FSCapture.exe",
                                        "picpick.exe", "i_view32.exe", "mspaint.exe"    // 87 picpick // 88 IrfanView // 89 windows畫圖
                                        
                                    };

        /// <summary>
        /// This is a lazily filled cache of the current Process. getCurrentProcessPID and
        /// getCurrentProcessName set it on first use and reuse it afterwards.
        /// </summary>
        public static Process currentProcess = null;

        /// <summary>
        /// The field stays empty until checkAndMakeDefaultDirectory runs. Before that,
        /// getWorkingConfigDirFile("x") yields "\.config\x", which resolves at the root of the
        /// current drive rather than under the install folder.
        /// </summary>
        public static string CurrentDirectory = "";

        /// <summary>
        /// No version resource is read here. The result is exactly the
        /// SessionMutexUtil.checkProcessMutex verdict for proc.
        /// </summary>
        public static Boolean checkCysatoFileVersionInfo(Process proc)
        {
            if (SessionMutexUtil.getInstance().checkProcessMutex(proc))
                return true;
            return false;
        }

        /// <summary>
        /// This returns true when an agent process belonging to the caller's Windows session
        /// answers the mutex check. Any failure yields false.
        /// </summary>
        public static bool checkHaveSessionDSAgent()
        {
            try
            {
                // Under Mono other processes show as mono-sgen and named mutexes don't cross
                // processes: the agent's session mutex (its lock file, MonoSessionMutex) answers,
                // as it does for DSUI.
                if (MonoSessionMutex.IsMono)
                    return SessionMutexUtil.getInstance().checkProcessSessionMutex(DSAgentExe, SessionMutexUtil.sid);
                // GetProcessesByName returns an empty array when nothing matches, and the length
                // test sends that case straight to false.
                Process[] processes = Process.GetProcessesByName(Global.DSAgentName);
                if (processes == null || processes.Length == 0)
                    return false;

                Process currentProc = Process.GetCurrentProcess();

                foreach(Process proc in processes)
                {
                    // The session filter keeps an agent running for another logged-on user from
                    // counting. The mutex check then excludes a same-named process that fails
                    // SessionMutexUtil's test. The loop returns on the first process passing both
                    // tests.
                    if ( (proc.SessionId == currentProc.SessionId)
                        && checkCysatoFileVersionInfo(proc) )
                        return true;
                }
            }
            catch
            { }

            // This is reached when no process qualifies or when anything in the try throws, for
            // example reading SessionId of a process that has already exited.
            return false;
        }

        public static string AppConfig_Name = "AppConfig.ini";
        /// <summary>
        /// These *_Path values are relative, so they resolve against the process working directory.
        /// getWorkingConfigDirFile instead builds from Global.CurrentDirectory, and the two agree
        /// only when the process runs with the assembly folder as its working directory.
        /// </summary>
        public static string AppConfig_Path = @".\.config\AppConfig.ini";
        public static string AppConfig_Version = "Lanmeno_AppConfig_1.0";
        
        public static string ProcessList_Name = "ProcessList.ini";
        public static string ProcessList_Path = @".\.config\ProcessList.ini";
        public static string ProcessList_Version = "Lanmeno_ProcessList_1.0";

        public static string PrinterList_Name = "PrinterList.ini";
        public static string PrinterList_Path = @".\.config\PrinterList.ini";
        public static string PrinterList_Version = "Lanmeno_PrinterList_1.0";

        public static string PrinterWMList_Name = "PrinterWMList.ini";
        public static string PrinterWMList_Path = @".\.config\PrinterWMList.ini";
        public static string PrinterWMList_Version = "Lanmeno_PrinterWMList_1.0";

        public static string ConfigList_Name = "ConfigList.ini";
        public static string ConfigList_Path = @".\.config\ConfigList.ini";
        public static string ConfigList_Version = "Lanmeno_ConfigList_1.0";

        public static string ScreenList_Name = "ScreenListEx.ini";
        public static string ScreenList_Path = @".\.config\ScreenListEx.ini";
        public static string ScreenList_Version = "Lanmeno_ScreenList_1.0";

        public static string PolicyExt_Name = "PolicyExt.ini";
        public static string PolicyExt_Path = @".\.config\PolicyExt.ini";
        public static string PolicyExt_Version = "Lanmeno_PolicyExt_1.0";

        public static string AppSignature_Name = "AppSignature.ini";
        public static string AppSignature_Path = @".\.config\AppSignature.ini";
        public static string AppSignature_Version = "Lanmeno_AppSignature_1.0";

        public static string ReturnList_Name = "ReturnList.ini";
        public static string ReturnList_Path = @".\.config\ReturnList.ini";
        public static string ReturnList_Version = "Lanmeno_ReturnList_1.0";

        public static string RouteSetting_Name = "RouteSetting.ini";
        public static string RouteSettng_Path = @".\.config\RouteSetting.ini";
        public static string RouteSettng_Version = "Lanmeno_RouteSetting_1.0";
        
        public static string AlertConfig_Name = "AlertConfig.ini";
        public static string AlertConfig_Path = @".\.config\AlertConfig.ini";
        public static string AlertConfig_Version = "Lanmeno_AlertConfig_1.0";
        
        public static string FileServerVaultList_Name = "FileServerVaultList.ini";
        public static string FileServerVaultList_Path = @".\.config\FileServerVaultList.ini";
        public static string FileServerVaultList_Version = "Lanmeno_FileServerVaultList_1.0";

        public static string VaultList_Name = "VaultList.ini";
        public static string VaultList_Path = @".\.config\VaultList.ini";
        public static string VaultList_Version = "Lanmeno_VaultList_1.0";

        public static string BackupServer_Name = "BackupServer.ini";
        public static string BackupServer_Path = @".\.config\BackupServer.ini";
        public static string BackupServer_Version = "Lanmeno_BackupServer_1.0";

        public static string WJIP_Name = "WJIP.ini";
        public static string WJIP_Path = @".\.config\WJIP.ini";
        public static string WJIP_Version = "Lanmeno_WJIP_1.0";

        public static string EnvList_Name = "EnvList.ini";
        public static string EnvList_Path = @".\.config\EnvList.ini";
        public static string EnvList_Version = "Lanmeno_EnvList_1.0";

        public static string Envs_Name = "Envs.ini";
        public static string Envs_Path = @".\.config\Envs.ini";
        public static string Envs_Version = "Lanmeno_Envs_1.0";

        public static string DnsMapping_Name = "DnsMapping.ini";
        public static string DnsMapping_Path = @".\.config\DnsMapping.ini";
        public static string DnsMapping_Version = "Lanmeno_DnsMapping_1.0";

        public static string DenyUrl_Name = "DenyUrl.ini";
        public static string DenyUrl_Path = @".\.config\DenyUrl.ini";
        public static string DenyUrl_Version = "Lanmeno_DenyUrl_1.0";
        public static string RobotConfig_Name = "RobotConfig.ini";

        public static string PLF_SimulateTestLicense = "[Simulate-Testing-License]";
        public static string PLF_TestingLicenseTemplate = "[Testing-License-Template]";
        public static string PLF_TestingLicense = "[Testing-License]";

        /// <summary>
        /// This renders an ACL word as its lowercase hex value plus comma-joined abbreviations for
        /// the recognised bits, in the fixed order D, I, K, CP, CPA, P, PS, SW, PW, PSW, PPW, DC.
        /// For example, 0x300 has CP (0x100) and P (0x200) set and gives "acl:(0x300, CP,P)".
        /// </summary>
        public static string getACLDebugStr(long acl)
        {
            String outS = "";
            // The -1 test comes first so the all-ones value prints as "acl:(-1)" instead of
            // listing every flag with a sixteen-digit hex string.
            if (acl == -1)
            {
                return "acl:(-1)";
            }

            // Each block appends a comma only when something is already in outS, so the list never
            // starts with a separator.
            if ((acl & ACL_DECRYPT_ONLY) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "D";
            }

            if ((acl & ACTION_INHERITED_CHILD_PROCESS) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "I";
            }

            if ((acl & ACTION_KERNEL_ENCRYPT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "K";
            }

            if ((acl & ACTION_COPY_PASTE) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "CP";
            }

            if ((acl & ACTION_COPY_PASTE_ALL) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "CPA";
            }

            if ((acl & ACTION_PRINT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "P";
            }

            if ((acl & ACTION_SNAPSHOT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PS";
            }

            if ((acl & ACTION_DISPLAY_SCREEN_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "SW";
            }

            if ((acl & ACTION_PRINT_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PW";
            }

            if ((acl & ACTION_PLAINTEXT_SCREEN_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PSW";
            }

            if ((acl & ACTION_PLAINTEXT_PRINT_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PPW";
            }

            if ((acl & ACTION_DISABLE_CIPHER) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "DC";
            }

            // With no recognised bit set, only the hex value is shown. For example, 0x80 gives
            // "acl:(0x80)" and 0 gives "acl:(0x0)". Convert.ToString(long, 16) prints negatives in
            // two's complement, so -2 becomes "fffffffffffffffe".
            if (outS.Length == 0)
            {
                return "acl:(0x" + Convert.ToString(acl, 16) + ")";
            }
            else
            {
                return "acl:(0x" + Convert.ToString(acl, 16) + ", " + outS + ")";
            }
        }

        /// <summary>
        /// This matches getACLDebugStr except that it adds "RO" when the user-mode save bit is
        /// clear. For example, 0x100 gives "acl:(0x100, RO,CP)" while 0x4100 gives "acl:(0x4100,
        /// CP)".
        /// </summary>
        public static string getACLDebugStr_Full(long acl)
        {
            String outS = "";
            if (acl == -1)
            {
                return "acl:(-1)";
            }

            if ((acl & ACL_DECRYPT_ONLY) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "D";
            }

            if ((acl & ACTION_INHERITED_CHILD_PROCESS) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "I";
            }

            if ((acl & ACTION_KERNEL_ENCRYPT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "K";
            }

            // Unlike the other tests this one is inverted: RO is reported when ACTION_UM_SAVE
            // (0x4000) is absent. It is placed after K so RO always precedes the copy and print
            // flags.
            if ((acl & ACTION_UM_SAVE) == 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "RO";
            }

            if ((acl & ACTION_COPY_PASTE) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "CP";
            }

            if ((acl & ACTION_COPY_PASTE_ALL) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "CPA";
            }

            if ((acl & ACTION_PRINT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "P";
            }

            if ((acl & ACTION_SNAPSHOT) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PS";
            }

            if ((acl & ACTION_DISPLAY_SCREEN_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "SW";
            }

            if ((acl & ACTION_PRINT_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PW";
            }

            if ((acl & ACTION_PLAINTEXT_SCREEN_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PSW";
            }

            if ((acl & ACTION_PLAINTEXT_PRINT_WATERMARK) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "PPW";
            }

            if ((acl & ACTION_DISABLE_CIPHER) != 0)
            {
                if (outS.Length != 0) outS += ",";
                outS += "DC";
            }

            // Because RO appears whenever 0x4000 is clear, this hex-only branch is reached only
            // when 0x4000 is set and no other listed bit is. For example, 0x4000 gives
            // "acl:(0x4000)" and 0 gives "acl:(0x0, RO)".
            if (outS.Length == 0)
            {
                return "acl:(0x" + Convert.ToString(acl, 16) + ")";
            }
            else
            {
                return "acl:(0x" + Convert.ToString(acl, 16) + ", " + outS + ")";
            }
        }
        
        /// <summary>
        /// Any value other than 1 is reported as "Server-Policy", so an out-of-range mode reads the
        /// same as PolicyMode_ServerPolicy (0).
        /// </summary>
        public static string getPolicyModeDebugStr(int mode)
        {
             switch (mode)
             {
                case Global.PolicyMode_ServerPolicy:
                    return "Server-Policy";
                case Global.PolicyMode_FreeView:
                    return "FreeViewer-Policy";
                 default:
                    return "Server-Policy";
             }
        }

        /// <summary>
        /// This returns a Traditional Chinese display label for the client modes 0 to 5. Any other
        /// value gives "Unknown(n)", for example "Unknown(9)".
        /// </summary>
        public static string getClientModeName(int mode)
        {
            switch (mode)
            {
                case Global.ClientMode_Online:
                    return ("連線模式");
                case Global.ClientMode_Current:
                    return ("流通模式");
                case Global.ClientMode_Offline:
                    return ("離線模式");
                case Global.ClientMode_Ceo:
                    return ("CEO 模式");
                case Global.ClientMode_Adp:
                    return ("ADP 模式");
                case Global.ClientMode_OnlineLicense:
                    return ("連線斷線模式");
                default:
                    return "Unknown("+mode+")";
            }
        }

        /// <summary>
        /// This returns process-oriented Traditional Chinese labels for UI modes -1 to 9. Values
        /// outside that range fall back to "Unknown(n)".
        /// </summary>
        public static string getUIModeName(int mode)
        {
            switch (mode)
            {
                case Global.UIMode_DontCare:
                    return ("非保護行程");
                case Global.UIMode_Normal:
                    return ("保護行程");
                case Global.UIMode_Current:
                    return ("流通行程");
                case Global.UIMode_ReadOnly:
                    return ("唯讀行程");
                case Global.UIMode_Advance:
                    return ("進階行程");
                case Global.UIMode_Ceo:
                    return ("CEO 行程");
                case Global.UIMode_Adp:
                    return ("Adp 行程");
                case Global.UIMode_LogOnly:
                    return ("Log Only 行程");
                case Global.UIMode_ScreenWatermark:
                    return ("SW 行程");
                case Global.UIMode_Vault:
                    return ("Vault 行程");
                case Global.UIMode_ProtectOnly:
                    return ("Protect Only 行程");
                default:
                    return "Unknown(" + mode + ")";
            }
        }

        /// <summary>
        /// This uses the same keys as getUIModeName but returns mode-oriented labels for the same
        /// values. Unlisted values also give "Unknown(n)".
        /// </summary>
        public static string getUIModeName2(int mode)
        {
            switch (mode)
            {
                case Global.UIMode_DontCare:
                    return ("未設定");
                case Global.UIMode_Normal:
                    return ("一般模式");
                case Global.UIMode_Current:
                    return ("流通模式");
                case Global.UIMode_ReadOnly:
                    return ("唯讀模式");
                case Global.UIMode_Advance:
                    return ("進階模式");
                case Global.UIMode_Ceo:
                    return ("CEO 模式");
                case Global.UIMode_Adp:
                    return ("Adp 模式");
                case Global.UIMode_LogOnly:
                    return ("Log Only 模式");
                case Global.UIMode_ScreenWatermark:
                    return ("SW 行程");
                case Global.UIMode_Vault:
                    return ("Vault 行程");
                case Global.UIMode_ProtectOnly:
                    return ("Protect Only 模式");
                default:
                    return "Unknown(" + mode + ")";
            }
        }

        /// <summary>
        /// Only UIMode_Current (1) and UIMode_Adp (5) return false. Every other value, including
        /// UIMode_DontCare (-1) and numbers with no constant, returns true.
        /// </summary>
        public static bool IsNeedDSUpdateServiceUIMode(int mode)
        {
            if (mode == Global.UIMode_Current || mode == Global.UIMode_Adp)
                return false;
            return true;
        }

        /// <summary>
        /// READ (2), READWRITE (3), LOGONLY (6), VAULT (8) and PROTECT_ONLY (9) map to UI modes
        /// with the same number, but WRITE (1) maps to UIMode_Normal (0). Always convert through
        /// here rather than reusing the agent-type number. Agent types with no constant, such as 4,
        /// 5 or 7, give UIMode_DontCare (-1).
        /// </summary>
        public static int AgentTypeToUIMode(int agentType)
        {
            switch (agentType)
            {
                case Global.AGENTTYPE_WRITE:
                    return Global.UIMode_Normal;
                case Global.AGENTTYPE_READ:
                    return Global.UIMode_ReadOnly;
                case Global.AGENTTYPE_READWRITE:
                    return Global.UIMode_Advance;
                case Global.AGENTTYPE_LOGONLY:
                    return Global.UIMode_LogOnly;
                case Global.AGENTTYPE_VAULT:
                    return Global.UIMode_Vault;
                case Global.AGENTTYPE_PROTECT_ONLY:
                    return Global.UIMode_ProtectOnly;
                default:
                    return Global.UIMode_DontCare;
            }
        }

        /// <summary>
        /// This is plain string concatenation with no normalisation. A CurrentDirectory ending in a
        /// backslash would produce a doubled separator.
        /// </summary>
        public static string getDSAgentExe()
        {
            return CurrentDirectory + "\\" + Global.DSAgentExe;
        }

        /// <summary>
        /// Passing an empty name returns the directory itself with a trailing backslash.
        /// getWorkingTempFilename relies on this to get the temp folder.
        /// </summary>
        public static string getWorkingDirFile(String filename)
        {
            return CurrentDirectory + "\\" + filename;
        }

        /// <summary>
        /// The .config folder and its session, agent, temp, batch-end, wmTemplate and autoSync
        /// subfolders used by the helpers below are all created by checkAndMakeDefaultDirectory.
        /// </summary>
        public static String getWorkingConfigDirFile(String filename)
        {
            return CurrentDirectory + "\\.config\\" + filename;
        }

        public static String getWorkingSessionFile(String fileName)
        {
            return CurrentDirectory + "\\.config\\session\\" + fileName;
        }

        public static String getWorkingAgentFile(String fileName)
        {
            return CurrentDirectory + "\\.config\\agent\\" + fileName;
        }

        public static String getWorkingTempFile(String fileName)
        {
            return CurrentDirectory + "\\.config\\temp\\" + fileName;
        }

        public static String getWorkingBatchEndFile(String fileName)
        {
            return CurrentDirectory + "\\.config\\batch-end\\" + fileName;
        }

        public static String getWMTemplate(String fileName)
        {
            return CurrentDirectory + "\\.config\\wmTemplate\\" + fileName;
        }
        public static String getAutoSync(String fileName)
        {
            return CurrentDirectory + "\\.config\\autoSync\\" + fileName;
        }
        /// <summary>
        /// This builds a unique-looking name under .config\temp without creating the file.
        /// Path.GetRandomFileName returns an 8.3 name such as "k3d9x2qa.p1z", so with session id
        /// "2" the result ends in "2_k3d9x2qa.tmp".
        /// </summary>
        public static String getWorkingTempFilename()
        {
            String tmpDir = Global.getWorkingTempFile("");
            // The session-id prefix lets checkAndMakeDefaultDirectory purge only this session's
            // files with the pattern sid + "_*", leaving other sessions' temp files alone.
            String tmpFilename = SessionMutexUtil.sid + "_" + System.IO.Path.GetRandomFileName();
            // ChangeExtension swaps the random three-letter extension for .tmp rather than
            // appending, so exactly one extension remains.
            tmpFilename = System.IO.Path.ChangeExtension(tmpFilename, ".tmp");
            tmpFilename = System.IO.Path.Combine(tmpDir, tmpFilename);

            return tmpFilename;
        }

        /// <summary>
        /// This returns the existing .wnjbk subfolder, or creates it and marks it hidden. If
        /// creation or the attribute change throws, it returns null, so callers must handle a null
        /// result.
        /// </summary>
        public static DirectoryInfo getWnjbkDir(DirectoryInfo parent)
        {
            DirectoryInfo rtn = new DirectoryInfo(parent.FullName + @"\.wnjbk");
            if (rtn.Exists)
                return rtn;

            DirectoryInfo dir = null;
            try
            {
                dir = parent.CreateSubdirectory(".wnjbk");
                // The assignment replaces the whole attribute set with Hidden alone rather than
                // OR-ing it into the existing attributes.
                dir.Attributes = FileAttributes.Hidden;
            }
            catch
            { }
            return dir;
        }

        /// <summary>
        /// This resolves the file's containing folder and delegates, so the backup folder sits
        /// beside the file.
        /// </summary>
        public static DirectoryInfo getWnjbkDir(FileInfo file)
        {
            return getWnjbkDir(file.Directory);
        }
        
        /// <summary>
        /// This deletes the contents of dir but keeps dir itself. The single try wraps the whole
        /// loop, so the first exception silently ends the pass and leaves the remaining entries in
        /// place.
        /// </summary>
        public static void CleanDirectory(String dir)
        {
            try
            {
                String[] entities = Directory.GetFileSystemEntries(dir);
                for (int i = 0; i < entities.Length; i++)
                {
                    String entity = entities[i];

                    if (File.Exists(entity))
                    {
                        FileInfo fi = new FileInfo(entity);
                        // File.Delete throws on a read-only file, so the read-only flag is cleared
                        // first. The test inspects the flags enum's text rather than masking the
                        // bit.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;

                        File.Delete(entity);
                    }
                    else
                    {
                        DirectoryInfo subDir = new DirectoryInfo(entity);
                        FileInfo[] files = subDir.GetFiles();
                        if (files.Length != 0)
                            CleanDirectory(subDir.FullName);

                        Directory.Delete(entity);
                    }
                }
            }
            catch (Exception )
            { 
            }  
        }

        /// <summary>
        /// GetFiles matches only files at the top level of dir, not subfolders. A failure on one
        /// delete stops the loop and leaves later matches behind.
        /// </summary>
        public static void CleanDirectoryByPattern(String dir, String pattern)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir);
                 
                FileInfo[] files = dirInfo.GetFiles(pattern);

                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fi = files[i];
                    fi.Delete();
                }
            }
            catch (Exception )
            {
            }            
        }

        /// <summary>
        /// This defaults to purging temp files and leaving integrity labels unchanged.
        /// </summary>
        public static void checkAndMakeDefaultDirectory()
        {
            checkAndMakeDefaultDirectory(true);
        }

        public static void checkAndMakeDefaultDirectory(bool isClean)
        {
            checkAndMakeDefaultDirectory(isClean, false);
        }

        /// <summary>
        /// CurrentDirectory is assigned before anything else because every getWorkingConfigDirFile
        /// call below concatenates onto it. Each folder is created only if missing, and creation
        /// errors are swallowed, so a folder can still be absent afterwards.
        /// </summary>
        public static void checkAndMakeDefaultDirectory(bool isClean, bool setLowIntegrity)
        {
            //Double DS folders will cause DNServer's JNI wrong. 
            CurrentDirectory = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Global)).Location);

            String path = GUtilCtrl.getInstance().getUserPath("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }

            // The low-integrity label is applied only to the user path, and it is reapplied on
            // every call when requested, not just when the folder is first created.
            if (setLowIntegrity)
                allowLowIntegrityProcessAccess(path);
            

            path = GUtilCtrl.getInstance().getUserSettingPath("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = GUtilCtrl.getInstance().getUserLogPath("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = GUtilCtrl.getInstance().getUserCmdPath("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            // The hidden attribute and the everyone-full-control grant are applied only when
            // .config is newly created. An existing .config keeps whatever attributes and ACL it
            // already has.
            path = getWorkingConfigDirFile("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }

                try
                {
                    // OR-ing with the current attributes adds Hidden while keeping the Directory
                    // flag and any others already set.
                    File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
                }
                catch (Exception)
                { }

                try
                {
                    GUtilCtrl.getInstance().addEveryOneFullControlToDir(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("ap");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("appxml");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("agent");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("session");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("batch-end");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            

            path = getWorkingConfigDirFile("wmTemplate");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }

            path = getWorkingConfigDirFile("autoSync");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }

            // The user temp folder is wiped entirely when isClean is true, but only if it already
            // existed. A freshly created folder has nothing to purge.
            path = GUtilCtrl.getInstance().getUserTmpPath("");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            else if (isClean)
            {
                CleanDirectory(path);
            }

            path = Global.getWorkingConfigDirFile("temp");
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                { }
            }
            else if (isClean)
                CleanDirectoryByPattern(path, SessionMutexUtil.sid + "_*");

            if (isClean)
            {
                // The pattern tmp*.tmp matches the names Path.GetTempFileName creates, so any such
                // file in the user's temp folder is deleted, whichever program created it.
                CleanDirectoryByPattern(Path.GetTempPath(), "tmp*.tmp");
            }

            if (isClean)
            {
                // These purges run on the system temp path, not the .config folders, and are
                // skipped entirely when isClean is false.
                CleanDirectoryByPattern(Path.GetTempPath(), "*.wnjrdr");
            }
        }

        /// <summary>
        /// This runs icacls to give the folder a Low mandatory label inherited by files (oi) and
        /// subfolders (ci). Low-integrity processes can then write there.
        /// </summary>
        public static void allowLowIntegrityProcessAccess(String path)
        {
            // A path ending in a backslash would put \" before the closing quote, which Windows
            // argument parsing reads as an escaped quote. Stripping one trailing separator keeps
            // the quoting intact.
            if (path.EndsWith(@"\"))
                path = path.Substring(0, path.Length - 1);

            try
            {
                // The call does not wait for icacls or check its exit code, so the label may not
                // be in place yet when this method returns. Only a failure to start the process
                // reaches the catch and is logged.
                Process.Start(new ProcessStartInfo() { FileName = "icacls", Arguments = @"""" + path + @""" /setintegritylevel (oi)(ci)Low", WindowStyle = ProcessWindowStyle.Hidden, UseShellExecute = false, CreateNoWindow = true });
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
        
        /// <summary>
        /// The search order is: the assembly folder, then getBelroVioPath, then adp\bin, then ds.
        /// The first existing DSSetting.ini wins, and null means none was found.
        /// </summary>
        public static string autoCheckDSSettingFilename()
        {
            String settingFilename = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Global)).Location) + "\\" + Global.DSSettingIniFile;
            if (File.Exists(settingFilename))
                return settingFilename;

            settingFilename = GUtilCtrl.getInstance().getBelroVioPath(Global.DSSettingIniFile);
            if (File.Exists(settingFilename))
                return settingFilename;

            settingFilename = GUtilCtrl.getInstance().getLanmenoPath("adp\\bin\\" + Global.DSSettingIniFile);
            if (File.Exists(settingFilename))
                return settingFilename;

            settingFilename = GUtilCtrl.getInstance().getLanmenoPath("ds\\" + Global.DSSettingIniFile);
            if (File.Exists(settingFilename))
                return settingFilename;

            return null;
        }

        /// <summary>
        /// This follows the same search order as autoCheckDSSettingFilename but returns the
        /// containing folder instead of the file. It returns null when no DSSetting.ini exists in
        /// any location.
        /// </summary>
        public static string autoCheckDSSettingPath()
        {
            String settingPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Global)).Location);
            if (File.Exists(settingPath + "\\" + Global.DSSettingIniFile))
                return settingPath;

            if (File.Exists(GUtilCtrl.getInstance().getBelroVioPath(Global.DSSettingIniFile)))
                return GUtilCtrl.getInstance().getBelroVioPath("");

            if (File.Exists(GUtilCtrl.getInstance().getLanmenoPath("adp\\bin\\" + Global.DSSettingIniFile)))
                return GUtilCtrl.getInstance().getLanmenoPath(@"adp\bin\");

            if (File.Exists(GUtilCtrl.getInstance().getLanmenoPath("ds\\" + Global.DSSettingIniFile)))
                return GUtilCtrl.getInstance().getLanmenoPath(@"ds\");

            return null;
        }

        /// <summary>
        /// This creates an empty marker file in .config\session named from the helper's process
        /// name, the session id and the PID. For session 1 and PID 4321 the name ends in "_1_4321".
        /// </summary>
        public static void createSelfProcessNameToSession()
        {
            Process pc = Process.GetCurrentProcess();
            String pname = GUtilCtrl.getInstance().getProcessNameExe(pc.ProcessName) + @"_" + pc.SessionId + @"_" + pc.Id;
            pname = Global.getWorkingSessionFile(pname);

            try
            {
                // Close releases the handle at once, so the marker exists without being held open.
                // Failures are ignored and leave no marker.
                System.IO.File.Create(pname).Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The PID comes from the cached currentProcess, which is filled on first use here or in
        /// getCurrentProcessName.
        /// </summary>
        public static int getCurrentProcessPID()
        {
            if (Global.currentProcess == null)
                Global.currentProcess = Process.GetCurrentProcess();

            return Global.currentProcess.Id;
        }

        public static String getCurrentProcessName()
        {
            if (Global.currentProcess == null)
                Global.currentProcess = Process.GetCurrentProcess();

            // Process.ProcessName excludes the extension, so ".exe" is appended to match the
            // executable-name style of the lists above.
            return (Global.currentProcess.ProcessName + ".exe");
        }

        /// <summary>
        /// Each entry pairs a window class name with a window title. isClipboardClassName compares
        /// only the class, while isClipboardWindowName requires both the class and the title to
        /// match.
        /// </summary>
        public static ClassName[] ClipboardWindowClassNames = {  new ClassName("bosa_sdm_Microsoft Office Word 12.0" ,"收集與貼上 2.0"), new ClassName("bosa_sdm_Microsoft Office Word 12.0" ,"Collect and Paste 2.0")
                                                                     , new ClassName("bosa_sdm_Mso96" ,"收集與貼上 2.0"), new ClassName("bosa_sdm_XL9" ,"收集與貼上 2.0")
                                                                     , new ClassName("bosa_sdm_msword" ,"收集與貼上 2.0"), new ClassName("bosa_sdm_Microsoft Office Word 11.0" ,"收集與貼上 2.0")
                                                                     , new ClassName("MsoCommandBar" ,"剪貼簿"), new ClassName("MsoCommandBarPopup" ,"剪貼簿貼上功能表")
                                                                     , new ClassName("bosa_sdm_Mso96" ,"Collect and Paste 2.0"), new ClassName("bosa_sdm_msword" ,"Collect and Paste 2.0")
                                                                     , new ClassName("bosa_sdm_XL9", "Collect and Paste 2.0"), new ClassName("bosa_sdm_Microsoft Word 10.0", "收集與貼上 2.0")
                                                                     };

        /// <summary>
        /// A null or empty class name returns false. Otherwise the match is case-insensitive via
        /// ToLower on both sides, and any title is accepted.
        /// </summary>
        public static Boolean isClipboardClassName(String className)
        {
            if (className == null || className.Length == 0 )
                return false;

            foreach (ClassName cName in Global.ClipboardWindowClassNames)
            {
                if (cName.className.ToLower() == className.ToLower())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Both arguments must be non-empty, and both must match the same entry,
        /// case-insensitively. A known class with an unlisted title returns false.
        /// </summary>
        public static Boolean isClipboardWindowName(String className, String textName)
        {
            if (className == null || className.Length == 0 )
                return false;
            
            if (textName == null || textName.Length == 0)
                return false;

            foreach (ClassName cName in Global.ClipboardWindowClassNames)
            {
                if (cName.className.ToLower() == className.ToLower() && cName.textName.ToLower() == textName.ToLower())
                    return true;
            }

            return false;
        }

        public static String[] O365ClipboardName = { "Office 剪貼簿"
                                                        ,"Office 剪贴板"
                                                        ,"Office 剪?板"
                                                        ,"Office Clipboard"
                                                    };

        /// <summary>
        /// Unlike the class-name checks, this comparison is exact and case-sensitive, so "office
        /// clipboard" does not match "Office Clipboard".
        /// </summary>
        public static Boolean isO365ClipboardWindowName(String textName)
        {
            if (textName == null || textName.Length == 0)
                return false;

            foreach (String str in Global.O365ClipboardName)
            {
                if( textName == str)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each ACL flag is a single bit so flags combine with | and are tested with &amp;. The
        /// values leave gaps, so new flags must pick an unused bit, and the two debug-string
        /// methods need a new test to show it.
        /// </summary>
        public const int ACL_DECRYPT_ONLY = 0x8; //decrypt only acl, remain for V4.7
        public const int ACTION_INHERITED_CHILD_PROCESS = 0x20;
        public const int ACTION_KERNEL_ENCRYPT = 0x40;
        public const int ACTION_COPY_PASTE = 0x100;         //(ACL_COPY_PASTE_WO_SOURCE | ACL_COPY_PASTE_FROM_SOURCE) 
        public const int ACTION_PRINT = 0x200;
        public const int ACTION_SNAPSHOT = 0x400;
        public const int ACTION_COPY_PASTE_ALL = 0x800;    // 是否允許不限制方向的複製貼上(複製貼上除去複製出CE外)
        public const int ACTION_DISPLAY_SCREEN_WATERMARK = 0x1000;
        public const int ACTION_UM_SAVE = 0x4000;   //whether allow user-mode SaveFile, remain for V4.7
        
        public const int ACTION_PRINT_WATERMARK = 0x8000;
        public const int ACTION_PLAINTEXT_SCREEN_WATERMARK = 0x10000;
        public const int ACTION_PLAINTEXT_PRINT_WATERMARK = 0x20000;
        public const int ACTION_DISABLE_CIPHER = 0x40000; //disable cipher (only IMECHO Pattern)

        /// <summary>
        /// This top bit does not fit in a positive int, so it is declared uint. Neither
        /// debug-string method reports it.
        /// </summary>
        public const uint ACTION_FILE_ACL = 0x80000000; //use file_acl when doing access control

        /// <summary>
        /// AND-ing with this mask clears only the kernel-encrypt bit. For example, 0x340 &amp;
        /// MASK_32_ACTION_KERNEL_ENCRYPT gives 0x300.
        /// </summary>
        public const int MASK_32_ACTION_KERNEL_ENCRYPT = ~ACTION_KERNEL_ENCRYPT;

        public const string InitIcon = "InitIcon";

        #region session type
        public const int SessionType_Single = 0;
        public const int SessionType_Multi = 1;

        /// <summary>
        /// Policy Mode
        /// </summary>
        public const int PolicyMode_ServerPolicy = 0;
        public const int PolicyMode_FreeView = 1;

        /// <summary>
        /// client mode
        /// </summary>
        public const int ClientMode_Online = 0;
        public const int ClientMode_Current = 1;
        public const int ClientMode_Offline = 2;
        public const int ClientMode_Ceo = 3;
        public const int ClientMode_Adp = 4;
        public const int ClientMode_OnlineLicense = 5;

        /// <summary>
        /// ui mode
        /// </summary>
        public const int UIMode_DontCare = -1;
        /// <summary>
        /// UI modes run from -1 to 9 without gaps. getUIModeName and getUIModeName2 each need a new
        /// case when a mode is added, or they report it as Unknown.
        /// </summary>
        public const int UIMode_Normal = 0;
        public const int UIMode_Current = 1;
        public const int UIMode_ReadOnly = 2;
        public const int UIMode_Advance = 3;
        public const int UIMode_Ceo = 4;
        public const int UIMode_Adp = 5;
        public const int UIMode_LogOnly = 6;
        public const int UIMode_ScreenWatermark = 7;
        public const int UIMode_Vault = 8;
        public const int UIMode_ProtectOnly = 9;
        #endregion


        #region windows service 
        /// <summary>
        /// The service names and process names here are string consts, while the command codes are
        /// plain ints. A new command needs a value not already used in its group.
        /// </summary>
        public const String DSDeployServiceName = "DSDeployService";
        public const String DSDeployServiceProcessName = "DSDeployService.exe";
        public const int DSDeployService_ServiceCmd_Register = 200;
        public const int DSDeployService_ServiceCmd_DoLogonScript = 201;
        public const int DSDeployService_ServiceCmd_DoLogoutScript = 202;
        public const String DSUpdateServiceName = "DS Update Service 1.0";
        public const String DSUpdateServiceProcessName = "DSUpdateService.exe";
        public const int PS_CMD_InstallPatchFile = 134;
        public const int PS_CMD_InstallPatchFile_NoGUI = 135;
        public const int PS_CMD_CheckCreateProcessFile = 150;
        public const int PS_CMD_LoadInjectDriver = 160;
        public const int PS_CMD_StopInjectDriver = 161;
        #endregion
     

        #region DSEvent info for DSAgent -> DSClient 
        /// <summary>
        /// Event codes run from 0 to 13 without gaps.
        /// </summary>
        public const int DSEvent_Broadcast_Msg = 0;
        public const int DSEvent_Reload_Policy = 1;
        public const int DSEvent_OfflineAgent_Reviewed = 2;  //offline agent done
        public const int DSEvent_OfflineAgent_Relay_Reviewed = 3; //relay offline agent done
        public const int DSEvent_DecryptFiles_AutoDecrypt = 4; //decrypted some file automatically
        public const int DSEvent_DecryptFiles_Reviewed = 5;  //decrypt file done
        public const int DSEvent_Freeviewer_Reviewed = 6;  //freeviewer finished decrypt
        public const int DSEvent_OfflineAgent_Review = 7; // client go to review mode for offline agent
        public const int DSEvent_DecryptFiles_Review = 8; // client go to review mode for decrypt 
        public const int DSEvent_Freeviewer_Review = 9; // client go to review mode for Freeviewer
        public const int DSEvent_Account_Delete = 10; // user delete usb account
        public const int DSEvent_Enforce_Reload_Policy = 11; // Force to Reload Policy
        public const int DSEvent_Enforce_Logout = 12; // Force to Logout
        public const int DSEvent_Enforce_Logout_License_Overflow = 13; // Force to Logout for License Overflow
        #endregion

        #region agent type
        /// <summary>
        /// These values feed AgentTypeToUIMode, which returns UIMode_DontCare for any number not
        /// listed here.
        /// </summary>
        public const int AGENTTYPE_WRITE = 1;
        public const int AGENTTYPE_READ = 2;
        public const int AGENTTYPE_READWRITE = 3;
        public const int AGENTTYPE_LOGONLY = 6;
        public const int AGENTTYPE_VAULT = 8;
        public const int AGENTTYPE_PROTECT_ONLY = 9;
        #endregion

        #region return code
        /// <summary>
        /// Success is 0, while errors use both positive values and large negative values. Test for
        /// equality with RET_OK rather than for a sign.
        /// </summary>
        public const int RET_OK = 0;
        public const int RET_General_Error = 1;
        public const int RET_Network_Error = -1024;
        public const int RET_AutoLogin_General_Error = 2;
        public const int RET_Exception_Error = -2048;
        public const int RET_DonotUseOfflineLicense = 3;

        // Status of the UI's log and event files, and results of starting the agent; each name
        // carries its value.
        public const int DSClientStatus_Normal = 0;
        /// <summary>
        /// SUCCESS_0 shares the value 0 with RET_OK and DSClientStatus_Normal, so code alone cannot
        /// tell which group a 0 came from.
        /// </summary>
        public const int SUCCESS_0 = 0;
        public const int FAIL_ERROR_CREATE_OPER_6 = 6;
        public const int FAIL_ERROR_CREATE_OBJ_1000 = 1000;
        #endregion

        #region DSAgent Exit Code
        //program init, because Dskernel's register maybe ok. so we init this code to normal
        public const int DSAgent_Exit_Code_Init = 0;
        /// <summary>
        /// All agent exit codes are negative except the init value 0, and they are grouped by
        /// thousands by cause.
        /// </summary>
        public const int DSAgent_Exit_Code_UnhandledException = -1000;
        public const int DSAgent_Exit_Code_Parameter_Error = -1001;
        public const int DSAgent_Exit_Code_Exception = -1002;
        public const int DSAgent_Exit_Code_Already_Started = -1003;
        public const int DSAgent_Exit_Code_Start_DS_x86_x64_Failed = -1004;
        public const int DSAgent_Exit_Code_Auto_Exit = -1005;
        public const int DSAgent_Exit_Code_Illegal_Time = -1006;
        public const int DSAgent_Exit_Code_Expire_Offline_Time = -1007;
        public const int DSAgent_Exit_Code_Expire_Network_Brokern_Time = -1008;
        public const int DSAgent_Exit_Code_FileCmd_Handle_Error = -1009;
        public const int DSAgent_Exit_Code_Ipc_Channel_Start_Failed = -1010;
        public const int DSAgent_Exit_Code_Tcp_Channel_Start_Failed = -1011;
        public const int DSAgent_Exit_Code_Stop_Agent = -1012;
        public const int DSAgent_Exit_Code_Socket_Server_Start_Failed = -1013;
        public const int DSAgent_Exit_Code_SessionData_Receive_Failed = -1014;
        public const int DSAgent_Exit_Code_Policy_Receive_Failed = -1015;

        //user logout
        public const int DSAgent_Exit_Code_User_Logout = -2000;

        //vault kernel is not alive, actually ,it's no use now 
        public const int DSAgent_Exit_Code_Vault_Kernal_Not_Alive = -3000;

        //inside virtual environment
        public const int DSAgent_Exit_Code_Inside_VMWare_VPC_XEN_HyperV = -4000;
        #endregion

        #region login code
        /// <summary>
        /// Successful login is 1024, not 0 or 1, so results must be compared with LOGIN_OK. The
        /// value 1 means LOGIN_NO_LICENSE.
        /// </summary>
        public const int LOGIN_OK = 1024;
        public const int LOGIN_NO_LICENSE = 1;
        public const int LOGIN_AUTHENTICATION_FAIL = 2;
        public const int LOGIN_DISABLED = 3;
        public const int LOGIN_ConfigNotExist = 4;
        public const int LOGIN_ConfigNotExist_Current = 5;
        public const int LOGIN_StartDSAgent_Failed = 6;
        public const int LOGIN_Exception = 7;
         
        //login error because of online 
        public const int LOGIN_BelroVio_CurrentMode_ClientIDNotFound = 100;
        public const int LOGIN_BelroVio_OfflineMC_OfflinePolicyFileCantRead = 200;
        public const int LOGIN_BelroVio_OnlineMC_ConfigCantFind = 300;
        public const int LOGIN_BelroVio_OnlineMC_DSSettingUpdate = 301;
  
        //password need change 
        public const int LOGIN_BelroVio_Password_Expire = 400;

        public const int LOGIN_InitAgentInfo_Error = 1000;
        public const int LOGIN_ImplementError = 1001;     

        /// <summary>
        /// These login-method values reuse 1 to 3, which overlap LOGIN_NO_LICENSE,
        /// LOGIN_AUTHENTICATION_FAIL and LOGIN_DISABLED. The two sets belong to different fields
        /// and must not be mixed.
        /// </summary>
        public const int LOGIN_BY_USER = 1;
        public const int LOGIN_BY_HOST = 2;
        public const int LOGIN_BY_USER_NTDOMAIN = 3;

        #endregion

        #region offline agent state
        //For offlien agent

        //初始化時狀態：可進行線上申請(類型：檔案解密, 檔案關聯, 軟體授權延長)
        public const int OFFLINEAGENT_STATE_AVAILABLE = 1;
        //送線上申請中
        public const int OFFLINEAGENT_STATE_REVIEWING = 2;
        //系統回應核准，等待傳送交換檔. 
        public const int OFFLINEAGENT_STATE_ACCEPT_NOTACQUIRED = 3;
        //申請被拒絕
        public const int OFFLINEAGENT_STATE_REJECT = 4;
        //被核准，且使用者把交換檔存回resources目錄(等待UI通知DSAgent-->傳給DSServer&傳給管理者)
        //注意: 檔案解密時，連上DSAgent立即解密交換檔。 離線啟用軟體時，由管理者在DSServer動態產生。
        public const int OFFLINEAGENT_STATE_ACCEPT_ACQUIRED = 5;
        //accept的文件，解密中。 (檔案解密， 軟體啟用啟用者可不需進入この狀態)
        public const int OFFLINEAGENT_STATE_ACCEPT_INUSE = 6;
        //解密完成 (檔案解密)
        public const int OFFLINEAGENT_STATE_ACCEPT_RETURNED = 7;
        //收到被拒絕的通知，按下了OK
        public const int OFFLINEAGENT_STATE_REJECT_ACKED = 8;
        //收到使用期間用完的通知
        public const int OFFLINEAGENT_STATE_TIMESUP = 9;
        //使用期間用完的通知已經處理完畢(按下OK)
        public const int OFFLINEAGENT_STATE_TIMESUP_ACKED = 10;

        #endregion

        #region FreeViewer Log Code
        /// <summary>
        /// The FreeViewer log codes use 1 for success and 2 for failure.
        /// </summary>
        public const int LOG_FREEVIEWER_SUCCESS = 1;
        public const int LOG_FREEVIEWER_FAIL = 2;
        #endregion

        #region Decrypt/Encrypt File Log Code
        public const int LOG_DECRYPT_SUCCESS = 1;
        public const int LOG_DECRYPT_FAIL = 2;
        public const int LOG_DECRYPT_CLIENT_ALERT = 3;
        /// <summary>
        /// The encrypt codes reuse 1 and 2 from the decrypt codes, so the value alone does not say
        /// which operation was logged.
        /// </summary>
        public const int LOG_ENCRYPT_SUCCESS = 1;
        public const int LOG_ENCRYPT_FAIL = 2;

        /// <summary>
        /// The out-of-vault codes form one zero-based sequence covering both directions: 0 and 1
        /// for encrypt, 2 and 3 for decrypt.
        /// </summary>
        public const int LOG_OUTOFVAULT_ENCRYPT_SUCCESS = 0;
        public const int LOG_OUTOFVAULT_ENCRYPT_FAIL = 1;
        public const int LOG_OUTOFVAULT_DECRYPT_SUCCESS = 2;
        public const int LOG_OUTOFVAULT_DECRYPT_FAIL = 3;


        #endregion

        #region Decrypt File ACCEPTACKED Ret Code
        /// <summary>
        /// The ACCEPTACKED results run from 1 to 5, and 6 is used for the rejected-and-acknowledged
        /// case.
        /// </summary>
        public const int DECRYPTION_ACCEPTACKED_DECSUCCESS = 1;
        public const int DECRYPTION_ACCEPTACKED_DECFAIL = 2;
        public const int DECRYPTION_ACCEPTACKED_PATHNOTMATCH = 3;
        public const int DECRYPTION_ACCEPTACKED_FILENOTMATCH = 4;
        public const int DECRYPTION_ACCEPTACKED_CANCEL = 5;
        public const int DECRYPTION_REJECTACKED = 6;
        #endregion

        #region File Format
        /// <summary>
        /// DS_FORMAT_UNKNOWN is set to 255, well apart from the small format ids, so new formats
        /// can take the free small values.
        /// </summary>
        public const int DS_FORMAT_NONE = 0;
        public const int DS_FORMAT_DS = 1;
        public const int DS_FORMAT_FV = 2;
        public const int DS_FORMAT_OLD = 3;
        public const int DS_FORMAT_DS55 = 5;
        public const int DS_FORMAT_MOSS = 6;
        public const int DS_FORMAT_UNKNOWN = 255;

        #endregion

        #region DateLmt_Unit
        /// <summary>
        /// The date-limit units are 0 for day, 1 for month and 2 for year.
        /// </summary>
        public const int DateLmt_Unit_Day = 0;
        public const int DateLmt_Unit_Month = 1;
        public const int DateLmt_Unit_Year = 2;
        #endregion

        #region Message Type
        /// <summary>
        /// Message types run from 0 to 2.
        /// </summary>
        public const int MsgType_Normal = 0;
        public const int MsgType_Marge = 1;
        public const int MsgType_TaskbarNotify = 2;
        #endregion

        public const int TriggerType_EncFile = 0;
        public const int TriggerType_BackupFile = 1;

        #region WaterMark
        /// <summary>
        /// The three masks split a uint into non-overlapping ranges: the low 4 bits (15 = 0xF), the
        /// next 4 bits (0xF0), and the upper 24 bits (0xFFFFFF00).
        /// </summary>
        public const uint Watermark_Algin_Mark = 15;
        public const uint Watermark_RepaintFlag_Mask = 0xF0;
        public const uint Watermark_Grid_Mask = 0xFFFFFF00;

        /*RepaintFlag*/
        public const uint Watermark_RepaintFlag_FullPage = 0; //0000 0000
        public const uint Watermark_RepaingFlag_A4 = 1; //0000 0001
        #endregion

        #region AD Domain Type
        /// <summary>
        /// 0 denotes a single AD domain and 1 denotes multiple domains.
        /// </summary>
        public const int ADDomainType_SingleDomain = 0;
        public const int ADDomainType_MultiDomain = 1;
        #endregion
    }
}
