using System;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property
{
    /// <summary>
    /// The user's UI settings, kept in DSUI.ini of the user setting folder: the language, the
    /// "don't show again" choices, the working dialog and the last session's cookie. The sync
    /// time stamps live only in memory.
    /// </summary>
    public class UISettingCtrl
    {
        /// <summary>
        /// Exit code of the last agent the UI started; 0 while it runs normally.
        /// </summary>
        public static int DSAgent_Exit_Code = 0;

        public string iniFileName;
        protected DSSettingCtrl dsSettingCtrl;

        public string default_language;
        public int init_DontShowDecryptMsg = 0;
        public int init_DontShowNotSelectFileMsg = 0;
        public int init_WorkingDialogDelaySecond = 1;

        public long Server_Sync_Time_Stamp = 0;
        public long UI_Sync_Time_Stamp = 0;
        public long Agent_Sync_Time_Stamp = 0;

        // SessionCookie
        public int sc_ClientStubProtocolVer = 0;
        public int sc_LoginType = 0;
        public int sc_UIMode = 0;
        public int sc_IsSlaveServer = 0;
        public string sc_DownloadViewerUrl = "";
        public int sc_CanRequestOfflineAgent = 0;
        public int sc_CanReturnOfflineAgentLicense = 0;
        public string sc_LoginName = "";

        /// <summary>
        /// The language of the settings file, already reduced by DSSettingCtrl to one the client
        /// has (the culture's when the key is empty).
        /// </summary>
        public static string GetDefaultLanguage(DSSettingCtrl dsCtrl)
        {
            return dsCtrl.init_DefaultLanguage;
        }

        public UISettingCtrl(DSSettingCtrl dsCtrl)
        {
            this.dsSettingCtrl = dsCtrl;
            this.iniFileName = GUtilCtrl.getInstance().getUserSettingPath(Global.DSUIIniFile);
            this.default_language = GetDefaultLanguage(dsCtrl);
            this.loadIni();
        }

        public void loadIni()
        {
            init_DontShowDecryptMsg = NativeMethods.getPrivateProfileInt("UISetting", "DontShowDecryptMsg", init_DontShowDecryptMsg, iniFileName);
            init_DontShowNotSelectFileMsg = NativeMethods.getPrivateProfileInt("UISetting", "DontShowNotSelectFileMsg", init_DontShowNotSelectFileMsg, iniFileName);
            init_WorkingDialogDelaySecond = NativeMethods.getPrivateProfileInt("UISetting", "WorkingDialogDelaySecond", init_WorkingDialogDelaySecond, iniFileName);

            sc_ClientStubProtocolVer = NativeMethods.getPrivateProfileInt("SessionCookie", "ClientStubProtocolVer", sc_ClientStubProtocolVer, iniFileName);
            sc_LoginType = NativeMethods.getPrivateProfileInt("SessionCookie", "LoginType", sc_LoginType, iniFileName);
            sc_UIMode = NativeMethods.getPrivateProfileInt("SessionCookie", "UIMode", sc_UIMode, iniFileName);
            sc_IsSlaveServer = NativeMethods.getPrivateProfileInt("SessionCookie", "IsSlaveServer", sc_IsSlaveServer, iniFileName);
            sc_DownloadViewerUrl = NativeMethods.getPrivateProfileString("SessionCookie", "DownloadViewerUrl", sc_DownloadViewerUrl, iniFileName);
            sc_CanRequestOfflineAgent = NativeMethods.getPrivateProfileInt("SessionCookie", "CanRequestOfflineAgent", sc_CanRequestOfflineAgent, iniFileName);
            sc_CanReturnOfflineAgentLicense = NativeMethods.getPrivateProfileInt("SessionCookie", "CanReturnOfflineAgentLicense", sc_CanReturnOfflineAgentLicense, iniFileName);
            sc_LoginName = NativeMethods.getPrivateProfileString("SessionCookie", "LoginName", sc_LoginName, iniFileName);
        }

        protected void writePrivateProfileString(string section, string key, string val, string filePath)
        {
            NativeMethods.writePrivateProfileString(section, key, val, filePath);
        }

        public bool isShowWorkingDialog()
        {
            return dsSettingCtrl.isShowWorkingDialog();
        }

        public bool isDontShowDecryptMsg()
        {
            return init_DontShowDecryptMsg == 1;
        }

        public void setDontShowDecryptMsg(int flag)
        {
            init_DontShowDecryptMsg = flag;
            writePrivateProfileString("UISetting", "DontShowDecryptMsg", "" + flag, iniFileName);
        }

        public bool isDontShowNotSelectFileMsg()
        {
            return init_DontShowNotSelectFileMsg == 1;
        }

        public void setDontShowNotSelectFileMsg(int flag)
        {
            init_DontShowNotSelectFileMsg = flag;
            writePrivateProfileString("UISetting", "DontShowNotSelectFileMsg", "" + flag, iniFileName);
        }
    }
}
