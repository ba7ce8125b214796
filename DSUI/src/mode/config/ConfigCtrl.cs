/*
 * Keeps the client's working configuration directory in step with the server before login. Each
 * file is compared by MD5 against the signature the server reports, and is downloaded only when it
 * is missing or different. checkMustExistConfigFile first tries the bundled clientconfig5.zip.
 * Only if that fails does it sync a fixed list of files one by one, mirror three server folders
 * and apply ConfigDownloadList.ini. It then checks the required files on disk, reloads shared
 * config singletons, may hand DSSetting.ini to the updater, expands AppConfig.ini and EnvList.ini
 * into the user setting path and raises the load-complete event. checkAllConfigExist runs a
 * shorter tail of existence check, expansion and event, with no download.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.property;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Security.Policy;

namespace DSUI.com.lanmeno.dsclient.ui.mode.config
{
    /// <summary>
    /// Holds no state of its own; each method reads paths from Global and the server address from
    /// the NetCtrl singleton on every call.
    /// </summary>
    public class ConfigCtrl
    {
        /// <summary>
        /// Status codes returned by checkConfigFile5 and checkMustExistConfigFile; callers compare
        /// against these exact values, so changing one changes what they see.
        /// </summary>
        private const int RETCODE_OK = 1024;
        private const int RETCODE_SERVICEERR = 300;
        /// <summary>
        /// Returned only by checkMustExistConfigFile, right after DSSetting.ini was handed to
        /// updateByUpdator.
        /// </summary>
        private const int RETCODE_AGENTRESTART = 301;

        /// <summary>
        /// True when the path names an existing file; a directory of that name gives false, because
        /// FileInfo.Exists covers files only.
        /// </summary>
        public bool checkConfigExist(string filename)
        {
            FileInfo file = new FileInfo(filename);
            if (file.Exists == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether a working-directory file needs downloading: -1 when neither the local
        /// file nor the server yields a signature, 1 when the server has one and the local copy is
        /// missing or differs, 0 otherwise. The server signature decides; with no server signature
        /// an existing local file is kept (0).
        /// </summary>
        protected int checkMustDownloadConfig5(string filename)
        {
            string workingFile = Global.getWorkingConfigDirFile(filename);
            string workMD5 = null;
            // A missing or unreadable local file must not abort the check, so any failure leaves
            // workMD5 null and counts as no local copy.
            try
            {
                workMD5 = GUtilCtrl.getInstance().getMD5FromFile(workingFile);
            }
            catch (Exception )
            {
            }
            // An empty hash is treated like null on both sides, so an empty string never matches
            // anything.
            if (workMD5 != null && workMD5.Length == 0)
            {
                workMD5 = null;
            }
            // The server is asked for the signature of the same relative name that is looked up
            // locally.
            string serverMD5 = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().getClientConfig5FileSignature(filename);
            if (serverMD5 != null && serverMD5.Length == 0)
            {
                serverMD5 = null;
            }
            if (workMD5 == null && serverMD5 == null)
            {
                return -1;
            }
            if (serverMD5 != null)
            {
                // A server signature with no local hash, or a different one, means download; the
                // compare ignores case, so server 'AB12' and local 'ab12' count as equal and give
                // 0.
                if (workMD5 == null)
                {
                    return 1;
                }
                else if (serverMD5.ToLower().CompareTo(workMD5.ToLower()) != 0)
                {
                    return 1;
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Maps checkMustDownloadConfig5 to a status code. -1 becomes RETCODE_SERVICEERR, and 1
        /// triggers a download into the working directory. Both 0 and a download that returns
        /// without throwing give RETCODE_OK. Exceptions from the signature lookup or the download
        /// are logged and turned into RETCODE_SERVICEERR, so callers never see them.
        /// </summary>
        public int checkConfigFile5(string filename)
        {
            try
            {
                int ret = checkMustDownloadConfig5(filename);
                if (ret == -1)
                {
                    return RETCODE_SERVICEERR;
                }
                else if (ret == 1)
                {
                    // filename is passed through unchanged, including a prefix such as the '/ap/'
                    // used by checkAppRobotConfig, and resolved under the working config
                    // directory.
                    BaseDownloadFileAPI api = new DownloadDSConfig5FileAPI(
                        DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverIP,
                        DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverPort,
                        DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().webPath,
                        Global.getWorkingConfigDirFile(""),
                        filename
                    );
                    api.download();
                }
                return RETCODE_OK;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return RETCODE_SERVICEERR;
            }
        }

        /// <summary>
        /// Offline form of the login check: verifies the five required files already in the working
        /// directory, then expands AppConfig.ini, writes EnvList.ini and raises the load-complete
        /// event. Returns false at the first missing file or if the expansion throws; nothing is
        /// downloaded.
        /// </summary>
        public bool checkAllConfigExist()
        {
            if (checkConfigExist(Global.getWorkingConfigDirFile(Global.AppConfig_Name)) == false)
            {
                return false;
            }
            if (checkConfigExist(Global.getWorkingConfigDirFile(Global.ConfigList_Name)) == false)
            {
                return false;
            }
            if (checkConfigExist(Global.getWorkingConfigDirFile(Global.ProcessList_Name)) == false)
            {
                return false;
            }
            if (checkConfigExist(Global.getWorkingConfigDirFile(Global.RobotConfig_Name)) == false)
            {
                return false;
            }
            if (checkConfigExist(Global.getWorkingConfigDirFile(Global.ScreenList_Name)) == false)
            {
                return false;
            }

            // The expanded copy goes to the per-user settings path, not the working config
            // directory; the elapsed milliseconds are logged.
            String filepath = GUtilCtrl.getInstance().getUserSettingPath("AppConfig.ini");
            try
            {
                DateTime ts = DateTime.Now;
                DSShared.com.lanmeno.dsclient.property.config.AppConfigCtrl.getInstance().writeExpendIni(
                    new DSShared.com.lanmeno.dsclient.property.config.FileCtrl(),
                    filepath
                );
                TimeSpan diff = DateTime.Now - ts;
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[EventCtrl] (ui_loadConfigFromDLP_complete) - Expend AppConfig.ini (" + diff.TotalMilliseconds + " ms)");
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[錯誤] 無法展開 AppConfig.ini 至 " + filepath);
                Logger.getInstance().logException(ex);
                return false;
            }

            // EnvList.ini is best-effort: a failure here is only logged, and the method still
            // raises the event and returns true.
            try
            {
                DSShared.com.lanmeno.dsclient.property.config.EnvsCtrl envsCtrl = new DSShared.com.lanmeno.dsclient.property.config.EnvsCtrl();
                DSShared.com.lanmeno.dsclient.property.config.EnvListCtrl envListCtrl = new DSShared.com.lanmeno.dsclient.property.config.EnvListCtrl(
                    GUtilCtrl.getInstance().getUserSettingPath("EnvList.ini")
                );
                envListCtrl.loadEnvironments(envsCtrl);
                envListCtrl.saveIni();
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[錯誤] 無法將環境變數記錄到 EnvList.ini");
                Logger.getInstance().logException(ex);
            }

            // Reached only when all five files exist and the expansion succeeded.
            GUICtrl.getInstance().eventCtrl.ui_loadConfigFromDLP_complete();

            return true;
        }
        
        /// <summary>
        /// Full pre-login sync. Returns RETCODE_OK when the required files are present and
        /// expanded. Returns RETCODE_SERVICEERR, or the code from a failed required download, when
        /// one is missing. Returns RETCODE_AGENTRESTART when DSSetting.ini was just applied by the
        /// updater, in which case expansion and the event are skipped.
        /// </summary>
        public int checkMustExistConfigFile()
        {
            {
                // Runs in every mode and before the zip check; its status is ignored.
                checkConfigFile5(Global.AgentDebugConfigIniFile);
                UIDebugConfig.loadDefaultConfig();
            }

            // A matching or freshly unpacked clientconfig5.zip replaces the whole per-file branch
            // below; only a false result falls through to it.
            if (checkClientConfig5Zip() == false)
            {
                if (DSSettingCtrl.getInstance().isDebug())
                {
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.SecureLevelXML.SecureLevelXML_Name);
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.OrgTreeXML.OrgTreeJson_Name);
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.TokenXML.TokenXML_Name);
                }
                else
                {
                    DateTime ts = DateTime.Now;
                    int downloadRet;

                    // The five required files are synced in this order. The first non-OK status is
                    // returned at once, so files later in the sequence are not touched on that
                    // run.
                    downloadRet = this.checkConfigFile5(Global.AppConfig_Name);
                    if (downloadRet != RETCODE_OK)
                    {
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.AppConfig_Name + "), 無法繼續執行登入動作。");
                        return downloadRet;
                    }

                    downloadRet = this.checkConfigFile5(Global.ConfigList_Name);
                    if (downloadRet != RETCODE_OK)
                    {
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ConfigList_Name + "), 無法繼續執行登入動作。");
                        return downloadRet;
                    }

                    downloadRet = this.checkConfigFile5(Global.ProcessList_Name);
                    if (downloadRet != RETCODE_OK)
                    {
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ProcessList_Name + "), 無法繼續執行登入動作。");
                        return downloadRet;
                    }

                    downloadRet = this.checkConfigFile5(Global.RobotConfig_Name);
                    if (downloadRet != RETCODE_OK)
                    {
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.RobotConfig_Name + "), 無法繼續執行登入動作。");
                        return downloadRet;
                    }

                    downloadRet = this.checkConfigFile5(Global.ScreenList_Name);
                    if (downloadRet != RETCODE_OK)
                    {
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ScreenList_Name + "), 無法繼續執行登入動作。");
                        return downloadRet;
                    }

                    // Optional files from here on: their statuses are ignored, so a server error
                    // on one stops neither the rest nor the login.
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.SecureLevelXML.SecureLevelXML_Name);
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.OrgTreeXML.OrgTreeJson_Name);
                    this.checkConfigFile5(DSLib.com.lanmeno.dslib.config.TokenXML.TokenXML_Name);
                    this.checkConfigFile5(Global.PrinterList_Name);
                    this.checkConfigFile5(Global.PolicyExt_Name);
                    this.checkConfigFile5(Global.RouteSetting_Name);
                    this.checkConfigFile5(Global.AlertConfig_Name);
                    this.checkConfigFile5(Global.ServerIncludeListIniFile);
                    this.checkConfigFile5(Global.ServerExcludeListIniFile);
                    this.checkConfigFile5(Global.DSMenuIniFile);
                    this.checkConfigFile5(Global.DSFixReg);
                    this.checkConfigFile5(Global.DSFixReg_Admin);
                    this.checkConfigFile5(Global.DSLogonScript);
                    this.checkConfigFile5(Global.DSLogonScript_Admin);
                    this.checkConfigFile5(Global.DSLogoutScript);
                    this.checkConfigFile5(Global.DSLogoutScript_Admin);
                    this.checkConfigFile5(Global.FileServerVaultList_Name);
                    this.checkConfigFile5(Global.VaultList_Name);
                    this.checkConfigFile5(Global.BackupServer_Name);
                    this.checkConfigFile5(Global.PrinterWMList_Name);
                    this.checkConfigFile5(Global.Envs_Name);
                    this.checkConfigFile5(Global.DnsMapping_Name);
                    this.checkConfigFile5(Global.DenyUrl_Name);
                    this.checkConfigFile5(Global.AppSignature_Name);
                    this.checkConfigFile5("DSClientProxy-root.cer");
                    this.checkConfigFile5("DSClientProxy.cert");
                    this.checkConfigFile5("/ap/explorer.exe.prop");
                    this.checkConfigFile5("WebDavPrefixList.ini");
                    this.checkConfigFile5("DefaultPolicy.ini");
                    this.checkConfigFile5("BackgroundWM.ini");
                    this.checkConfigFile5("WJIP.ini");
                    // Mirrors three server folders into local directories; syncDir logs and
                    // swallows its own failures, so these calls never abort the method.
                    new ConfigDirCtrl().syncDir("${WMTemplate}", Global.getWorkingConfigDirFile("wmTemplate"));
                    new ConfigDirCtrl().syncDir("${DLPClientConfig5}/autoSync", Global.getAutoSync(""));
                    new ConfigDirCtrl().syncDir("${DLPClientConfig5}/watermark", Global.getWorkingConfigDirFile("watermark"));
                    
                    
                    // The list file is synced before it is read, so the items applied below come
                    // from the server's copy when one exists; an absent local file just skips the
                    // step.
                    this.checkConfigFile5("ConfigDownloadList.ini");
                    {
                        string listFilePath = Global.getWorkingConfigDirFile("ConfigDownloadList.ini");
                        if (File.Exists(listFilePath))
                        {
                            try
                            {
                                // Reading and applying share one try: an exception from either is
                                // logged and ends the list early, while the sync carries on.
                                ConfigDownloadListFile file = new ConfigDownloadListFile(this);
                                file.readFile(listFilePath);
                                file.doConfigItem();
                            }
                            catch (Exception ex)
                            {
                                Logger.getInstance().logException(ex);
                            }
                        }
                    }


                    // DSSetting.ini is synced last; it is inspected only further down, after the
                    // required files have been checked.
                    this.checkConfigFile5("DSSetting.ini");
                    

                    // This timing covers the per-file branch only; the zip path logs its own.
                    TimeSpan diff = DateTime.Now - ts;
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("Sync Client Config Time: " + diff.TotalMilliseconds + " ms");
                }
            }

            // Both branches meet here, and each required file must now exist on disk whichever way
            // it arrived. The first three are also reloaded into their shared singletons so later
            // readers see the synced content; RobotConfig and ScreenList are only checked.
            String filepath;
            filepath = Global.getWorkingConfigDirFile(Global.AppConfig_Name);
            if (System.IO.File.Exists(filepath) == false)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.AppConfig_Name + "), 無法繼續執行登入動作。");
                return RETCODE_SERVICEERR;
            }
            DSShared.com.lanmeno.dsclient.property.config.AppConfigCtrl.reloadInstance();

            filepath = Global.getWorkingConfigDirFile(Global.ConfigList_Name);
            if (System.IO.File.Exists(filepath) == false)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ConfigList_Name + "), 無法繼續執行登入動作。");
                return RETCODE_SERVICEERR;
            }
            DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.reloadInstance();

            filepath = Global.getWorkingConfigDirFile(Global.ProcessList_Name);
            if (System.IO.File.Exists(filepath) == false)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ProcessList_Name + "), 無法繼續執行登入動作。");
                return RETCODE_SERVICEERR;
            }
            DSShared.com.lanmeno.dsclient.property.config.ProcessListCtrl.reloadInstance();

            filepath = Global.getWorkingConfigDirFile(Global.RobotConfig_Name);
            if (System.IO.File.Exists(filepath) == false)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.RobotConfig_Name + "), 無法繼續執行登入動作。");
                return RETCODE_SERVICEERR;
            }

            filepath = Global.getWorkingConfigDirFile(Global.ScreenList_Name);
            if (System.IO.File.Exists(filepath) == false)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("找不到 (" + Global.ScreenList_Name + "), 無法繼續執行登入動作。");
                return RETCODE_SERVICEERR;
            }

            filepath = Global.getWorkingConfigDirFile("DSSetting.ini");
            // When the updater reports that DSSetting.ini needs applying, it is applied and the
            // method returns before AppConfig.ini is expanded or the load-complete event is
            // raised.
            if (System.IO.File.Exists(filepath) && GUICtrl.getInstance().dsSettingCtrl.isNeedUpdateByUpdator(filepath))
            {
                GUICtrl.getInstance().dsSettingCtrl.updateByUpdator(filepath);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[注意] 透過 DSSettingUpdator 更新 DSSetting.ini 完成, DSUI 將自動結束.");
                return RETCODE_AGENTRESTART;
            }

            // Reloaded without an existence check, unlike the required files above.
            DSShared.com.lanmeno.dsclient.property.config.BackupServerCtrl.reloadInstance();

            
            // Same expansion as in checkAllConfigExist, but a failure here yields
            // RETCODE_SERVICEERR instead of false; EnvList.ini stays best-effort.
            filepath = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getUserSettingPath("AppConfig.ini");
            try
            {

                DateTime ts = DateTime.Now;

                DSShared.com.lanmeno.dsclient.property.config.AppConfigCtrl.getInstance().writeExpendIni(
                    new DSShared.com.lanmeno.dsclient.property.config.FileCtrl(),
                    filepath
                );

                TimeSpan diff = DateTime.Now - ts;
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[EventCtrl] (ui_loadConfigFromDLP_complete) - Expend AppConfig.ini (" + diff.TotalMilliseconds + " ms)");
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[錯誤] 無法展開 AppConfig.ini 至 " + filepath);
                Logger.getInstance().logException(ex);
                return RETCODE_SERVICEERR;
            }


            try
            {
                DSShared.com.lanmeno.dsclient.property.config.EnvsCtrl envsCtrl = new DSShared.com.lanmeno.dsclient.property.config.EnvsCtrl();
                DSShared.com.lanmeno.dsclient.property.config.EnvListCtrl envListCtrl = new DSShared.com.lanmeno.dsclient.property.config.EnvListCtrl(
                    GUtilCtrl.getInstance().getUserSettingPath("EnvList.ini")
                );
                envListCtrl.loadEnvironments(envsCtrl);
                envListCtrl.saveIni();
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[錯誤] 無法將環境變數記錄到 EnvList.ini");
                Logger.getInstance().logException(ex);
            }

            // Raised only on the path that returns RETCODE_OK.
            GUICtrl.getInstance().eventCtrl.ui_loadConfigFromDLP_complete();
            return RETCODE_OK;
        }

        /// <summary>
        /// Syncs the per-application pair under '/ap/', lowercasing the name: 'Notepad' gives
        /// '/ap/notepad.ini' and '/ap/notepad.prop'. Statuses are ignored, and nothing is done in
        /// debug mode.
        /// </summary>
        public void checkAppRobotConfig(string appName)
        {
            if (DSSettingCtrl.getInstance().isDebug())
            {
                return;
            }

            checkConfigFile5("/ap/" + appName.ToLower() + ".ini");
            checkConfigFile5("/ap/" + appName.ToLower() + ".prop");
        }

        /// <summary>
        /// Syncs the bundled clientconfig5.zip. Returns true in debug mode without contacting the
        /// server, and true when the local zip's MD5 matches the server signature. Returns false
        /// when the server gives no signature or the download leaves no file. Otherwise it returns
        /// the result of unpacking the zip into the working directory.
        /// </summary>
        public Boolean checkClientConfig5Zip()
        {
            if (DSSettingCtrl.getInstance().isDebug())
            {
                return true;
            }

            string filename = "clientconfig5.zip";

            DateTime ts = DateTime.Now;

            // Unlike checkMustDownloadConfig5, the server is asked first, and a missing signature
            // returns before the local file is hashed.
            string serverMD5 = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().getClientConfig5FileSignature(filename);
            if (serverMD5 != null && serverMD5.Length == 0)
            {
                serverMD5 = null;
            }
            // No server signature means no bundle to use; false sends checkMustExistConfigFile to
            // its per-file sync.
            if (serverMD5 == null)
            {
                return false;
            }

            string workingFile = Global.getWorkingConfigDirFile(filename);
            string workMD5 = null;
            // An unreadable or missing local zip leaves workMD5 null, which forces a download.
            try
            {
                workMD5 = GUtilCtrl.getInstance().getMD5FromFile(workingFile);
            }
            catch (Exception)
            {
            }
            if (workMD5 != null && workMD5.Length == 0)
            {
                workMD5 = null;
            }

            // The match compares hashes of the zip itself, not of the unpacked files; a matching
            // zip is not unpacked again.
            if (workMD5 != null && serverMD5 != null && serverMD5.ToLower().Equals(workMD5.ToLower()))
            {
                TimeSpan diff = DateTime.Now - ts;
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("Sync clientconfig5.zip Time: " + diff.TotalMilliseconds + " ms, 和 D-Security 一致, 不做同步.");
                return true;
            }

            BaseDownloadFileAPI api = new DownloadDSConfig5FileAPI(
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverIP,
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverPort,
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().webPath,
                 Global.getWorkingConfigDirFile(""),
                    filename
                 );
            api.download();

            // download() reports no status here, so the presence of the file is the success test.
            if (File.Exists(Global.getWorkingConfigDirFile(filename)) == false)
            {
                return false;
            }

            bool unzipret = unZipFile(
                    Global.getWorkingConfigDirFile(filename),
                    Global.getWorkingConfigDirFile("")
                );

            // Deleting a zip that failed to unpack means the next run finds no local hash and
            // downloads it again, instead of treating it as matching.
            if (unzipret == false)
            {
                File.Delete(Global.getWorkingConfigDirFile(filename));
            }

            TimeSpan diff2 = DateTime.Now - ts;
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("Sync clientconfig5.zip Time: " + diff2.TotalMilliseconds + " ms, unzip ret:" + unzipret.ToString() + (unzipret ? "" : ", 解壓失敗, 清除 clientconfig5.zip."));

            return unzipret;
        }

        /// <summary>
        /// Same flow as checkClientConfig5Zip for ap.zip, unpacked into the working directory root;
        /// only the file name and log text differ.
        /// </summary>
        public Boolean checkAppRobotZip()
        {
            if (DSSettingCtrl.getInstance().isDebug())
            {
                return true;
            }

            string filename = "ap.zip";

            DateTime ts = DateTime.Now;

            string serverMD5 = DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().getClientConfig5FileSignature(filename);
            if (serverMD5 != null && serverMD5.Length == 0)
            {
                serverMD5 = null;
            }
            if (serverMD5 == null)
            {
                return false;
            }

            string workingFile = Global.getWorkingConfigDirFile(filename);
            string workMD5 = null;
            try
            {
                workMD5 = GUtilCtrl.getInstance().getMD5FromFile(workingFile);
            }
            catch (Exception)
            {
            }
            if (workMD5 != null && workMD5.Length == 0)
            {
                workMD5 = null;
            }

            if (workMD5 != null && serverMD5 != null && serverMD5.ToLower().Equals(workMD5.ToLower()))
            {
                TimeSpan diff = DateTime.Now - ts;
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("Sync " + filename + " Time: " + diff.TotalMilliseconds + " ms, 和 D-Security 一致, 不做同步.");
                return true;
            }

            BaseDownloadFileAPI api = new DownloadDSConfig5FileAPI(
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverIP,
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().serverPort,
                 DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().webPath,
                 Global.getWorkingConfigDirFile(""),
                    filename
                 );
            api.download();

            if (File.Exists(Global.getWorkingConfigDirFile(filename)) == false)
            {
                return false;
            }

            bool unzipret = unZipFile(
                    Global.getWorkingConfigDirFile(filename),
                    Global.getWorkingConfigDirFile("")
                );

            // As with clientconfig5.zip, a failed unpack deletes ap.zip so the next call fetches
            // it again.
            if (unzipret == false)
            {
                File.Delete(Global.getWorkingConfigDirFile(filename));
            }

            TimeSpan diff2 = DateTime.Now - ts;
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("Sync "+ filename + " Time: " + diff2.TotalMilliseconds + " ms, unzip ret:" + unzipret.ToString() + (unzipret ? "" : ", 解壓失敗, 清除 " + filename + "."));

            return unzipret;
        }

        /// <summary>
        /// Extracts every entry of zipFile under unZipPath and returns true, or logs the error and
        /// returns false. Entries extracted before a failure stay on disk.
        /// </summary>
        public Boolean unZipFile(string zipFile, string unZipPath)
        {
            ZipInputStream inputStream = null;
            try
            {
                inputStream = new ZipInputStream(File.OpenRead(zipFile));

                // The trailing separator keeps a sibling such as 'C:\cfg2\x' from passing as
                // inside 'C:\cfg'.
                string baseFullPath = Path.GetFullPath(unZipPath + "\\");
                ZipEntry entry;

                while ((entry = inputStream.GetNextEntry()) != null)
                {
                    // Zip names use '/', so the path mixes separators: base 'C:\cfg' and entry
                    // 'ap/x.ini' give 'C:\cfg\ap/x.ini', which Path.GetFullPath normalises for the
                    // check.
                    string filePath = unZipPath + "\\" + entry.Name;

                    if (entry.Name != "")
                    {
                        string entryFullPath = Path.GetFullPath(filePath);
                        if (!entryFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            // An entry that resolves outside the base, for example '../x.ini'
                            // becoming 'C:\x.ini', aborts the whole extraction through the catch
                            // below.
                            throw new IOException("Zip entry (" + entry.Name + ") is outside of " + baseFullPath);
                        }

                        //判斷檔案結構是否存在 
                        //如果資料夾的後層目錄不存在,.net 無法直接建立資料夾.所以要獨立判斷
                        if (filePath.LastIndexOf('/') != -1)
                        {
                            // For 'C:\cfg\ap/x.ini' this is 'C:\cfg\ap'; a name without '/' lands
                            // directly in unZipPath and needs no folder.
                            string BasefilePath = filePath.Substring(0, filePath.LastIndexOf('/'));
                            if (!Directory.Exists(BasefilePath))
                                Directory.CreateDirectory(BasefilePath);
                        }

                        //因為在壓縮檔裡。無法得到檔案基本資訊與結構。只能透過一層一層檔案名判斷
                        if (!filePath.EndsWith("/") && !filePath.EndsWith("\\"))
                        {
                            // Reached only for file entries; a name like 'ap/' stops after the
                            // folder step above. File.Create truncates any existing file of that
                            // name.
                            FileStream tmpFileStream = File.Create(filePath);
                            int sz = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns the current entry's bytes in chunks of up to 2048
                                // and 0 at its end, so this loop copies exactly one entry.
                                sz = inputStream.Read(data, 0, data.Length);
                                if (sz > 0)
                                {
                                    tmpFileStream.Write(data, 0, sz);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            tmpFileStream.Close();
                            tmpFileStream.Dispose();
                        }
                    }
                }
                // Reached only after every entry has passed the path check and been written.
                return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return false;
            }
            finally
            {
                if (inputStream != null)
                {
                    inputStream.Close();
                    inputStream.Dispose();
                }
            }
        }

        
    }
}
