/*
 * Keeps the agent's local configuration files in step with the server named by dlp_ip, dlp_port
 * and webPath. For each file, an MD5 of the local copy in the working config directory is compared
 * with a signature fetched through ClientStub. The file is downloaded only when the server
 * signature differs from the local one or the local one is missing. checkMustExistConfigFile runs
 * this over a fixed sequence of files and stops at the first one that does not report 1024. Every
 * check is skipped while the setting controller is in debug mode.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.property;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode {
    public class ConfigCtrl
    {
        private DSSettingCtrl dsSettingCtrl;
        private String dlp_ip;
        private int dlp_port;
        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        private String webPath = "/DLP/servlet/SecurityFSSafeServlet";

        public ConfigCtrl(DSSettingCtrl ctrl, String ip, int port, String webPath) {
            dsSettingCtrl = ctrl;
            dlp_ip = ip;
            dlp_port = port;
            this.webPath = webPath;
        }
        public bool checkConfigExist(String filename) {
            FileInfo file = new FileInfo(filename);
            if (!file.Exists) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the remote call fails, the exception is logged and null is returned instead of
        /// throwing. Callers treat null as having no server signature.
        /// </summary>
        protected String getClientConfigFileSignature5(String filename) {
            try {
                return ClientStub.GetClientConfig5FileSignature(dlp_ip, dlp_port, webPath, filename);
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
                return null;
            }
        }

        public String getDownloadConfig5UrlPath() {
            try {
                return ClientStub.GetDownloadConfig5UrlPath(dlp_ip, dlp_port, webPath);
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns -1 when neither side has a signature. Returns 1 when the server has a signature
        /// that the local copy lacks or does not match, compared without regard to case. Returns 0
        /// otherwise, including when only the local file has one. Example: local "AB12" and server
        /// "ab12" give 0; no local file and server "ab12" give 1.
        /// </summary>
        protected int checkMustDownloadConfig5(String filename) {
            String filepath = Global.getWorkingConfigDirFile(filename);
            String localSig = null;

            try
            {
                // Any exception while hashing leaves localSig null, so an unreadable or absent
                // local file is handled the same as an empty hash.
                localSig = GUtilCtrl.getInstance().getMD5FromFile(filepath);
            }
            catch (Exception)
            {
            }
            if (localSig != null && localSig.Length == 0)
                localSig = null;

            String serverSig = getClientConfigFileSignature5(filename);
            if (serverSig != null && serverSig.Length == 0)
                serverSig = null;

            if (localSig == null && serverSig == null)
                return -1;

            if (serverSig != null)
            {
                if (localSig == null)
                    return 1;
                else if (serverSig.ToLower().CompareTo(localSig.ToLower()) != 0)
                    return 1;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }



        /// <summary>
        /// Turns the comparison into a status. A result of -1, or any exception, gives 300. Results
        /// 0 and 1 give 1024, and 1 first downloads the file into the working config directory. A
        /// download that throws also yields 300.
        /// </summary>
        public int checkConfigFile5(String filename) {
            try
            {
                int downlodeType = checkMustDownloadConfig5(filename);
                if (downlodeType == -1)
                    return 300;
                if (downlodeType == 1) {
                    BaseDownloadFileAPI bfa = new DownloadDSConfig5FileAPI(dlp_ip, dlp_port, webPath, Global.getWorkingConfigDirFile(""), filename);
                    bfa.download();                    
                } 
                return 1024;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return 300;
            }
        }

        public bool checkAllConfigExist() {
            if (!checkConfigExist(Global.getWorkingConfigDirFile(Global.AppConfig_Name))) {
                return false;
            }
            if (!checkConfigExist(Global.getWorkingConfigDirFile(Global.ConfigList_Name))) {
                return false;
            }
            if (!checkConfigExist(Global.getWorkingConfigDirFile(Global.ProcessList_Name))) {
                return false;
            }

            if (!checkConfigExist(Global.getWorkingConfigDirFile(Global.RobotConfig_Name))) {
                return false;
            }
            if (!checkConfigExist(Global.getWorkingConfigDirFile(Global.ScreenList_Name))) {
                return false;
            }
            return true;
            }
        
        public int checkMustExistConfigFile() {
            if (dsSettingCtrl.isDebug() == false) {
                int ret = checkConfigFile5(Global.AppConfig_Name);
                if (ret != 1024)
                    return ret;
                ret = checkConfigFile5(Global.ConfigList_Name);
                if (ret != 1024)
                    return ret;

                ret = checkConfigFile5(Global.ProcessList_Name);
                if (ret != 1024)
                    return ret;
                ret = checkConfigFile5(Global.RobotConfig_Name);
                if (ret != 1024)
                    return ret;
                ret = checkConfigFile5(Global.ScreenList_Name);
                if (ret != 1024)
                    return ret;

                // This file is checked last and its result is ignored, so a failure here does not
                // change the 1024 return.
                checkConfigFile5(Global.ServerIncludeListIniFile);
            }
            return 1024;
        }

        /// <summary>
        /// 檢查 Robot 的設定檔是否存在
        /// </summary>
        public void checkAppRobotConfig(String appName) {
            // The app name is lowercased and placed under "/ap/", so "Notepad" maps to
            // "/ap/notepad.ini". The returned status is discarded.
            if (!dsSettingCtrl.isDebug()) {
                checkConfigFile5("/ap/" + appName.ToLower() + ".ini");
            }
        }



    }
}
