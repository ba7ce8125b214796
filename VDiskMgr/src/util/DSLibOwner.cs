using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Drawing;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.util
{
    /// <summary>
    /// Host callbacks for the shared form library (message boxes and the waiting form); the
    /// library's strings come from the program's resources, and it has no images of its own.
    /// </summary>
    public class DSLibOwner : I_DSFormLib_Owner, I_DSLib_Owner
    {
        public event OnLanguageChange LanguageChange;

        public String getProgramConfigPath(String filename) { return Global.getWorkingConfigDirFile(filename); }
        public String getUserConfigPath(String filename) { return GUtilCtrl.getInstance().getUserPath(filename); }
        public String getResourcePath(String filename) { return Global.getWorkingConfigDirFile("res\\" + filename); }
        public void debug(string str) { Console.WriteLine(str); }
        public void writeException(Exception ex) { Console.WriteLine(ex); }
        public void logException(Exception ex) { Logger.getInstance().logException(ex); }
        public void logMsg(string msg) { Logger.getInstance().logMsg(msg); }
        public string getResString(string name) { return GUICtrl.getInstance().i18nMgr.GetString(name); }
        public Image getResImage(string name) { return null; }
        public String getProductName() { return "D-Security"; }

        public void setWorkingUI() { }
        public void setWorkedUI() { }
        public System.Globalization.CultureInfo getCurrentCultureInfo() { return System.Globalization.CultureInfo.CurrentCulture; }
        public IExceptionInfo factoryExceptionInfo(Exception ex) { return null; }
        public bool isRightToLeft() { return false; }
        public bool isNetworkAlive() { return false; }
        public void setNotifyIconBalloonTip(String msg) { }
        public int getEncryptedFileType(String filename) { return -1; }
        public bool isGodMode() { return false; }
        public bool isUIDebug() { return false; }
        public int getWorkingDialogDelaySecond() { return 0; }
        public bool isShowWorkingDialog() { return true; }
        public bool isEnableTaskbarMsg() { return false; }
        public bool isDontShowNotSelectFileMsg() { return false; }
        public void setDontShowNotSelectFileMsg(int flag) { }
        public bool isFlashWindow() { return false; }
        public bool isAlwaysOnTop() { return false; }
    }
}
