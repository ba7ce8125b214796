/*
 * Adapts this utility to the owner interfaces that the shared form library calls back into. It
 * supplies config and resource paths, logging, localized strings and images, and a fixed set of UI
 * feature flags. Path, log and resource requests are forwarded to Global, GUtilCtrl, Logger and
 * GUICtrl. The remaining members return constants, such as false for network status, god mode and
 * taskbar messages, or do nothing.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Drawing;

namespace DSBackupUtil.com.lanmeno.deploy.backup
{
    public class DSLibOwner : I_DSFormLib_Owner, I_DSLib_Owner
    {
        public String getProgramConfigPath(String filename)
        {
            return Global.getWorkingConfigDirFile(filename);
        }

        public String getUserConfigPath(String filename)
        {
            return GUtilCtrl.getInstance().getUserPath(filename);
        }

        public String getResourcePath(String filename)
        {
            // Resource files are looked up in a "res" subfolder of the working config directory,
            // e.g. "a.png" is passed to Global as "res\a.png".
            return Global.getWorkingConfigDirFile("res\\"+filename);
        }

        /// <summary>
        /// debug and writeException write only to the console, while logException and logMsg go
        /// through Logger.
        /// </summary>
        public void debug(string str)
        {
            Console.WriteLine(str);
        }

        public void writeException(Exception ex)
        {
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.StackTrace);
        }

        public void logException(Exception ex)
        {
            Logger.getInstance().logException(ex);
        }
        public void logMsg(string msg)
        {
            Logger.getInstance().logMsg(msg);
        }

        public string getResString(string name)
        {
            return GUICtrl.getInstance().getResString(name);
        }

        public Image getResImage(string name)
        {
            return GUICtrl.getInstance().getResImage(name);
        }

        public String getProductName()
        {
            return "D-Security";
        }

        public bool isAlwaysOnTop()
        {
            return false;
        }

        public void setWorkingUI()
        {
            // DO NOTHING
        }

        public void setWorkedUI()
        {
            // DO NOTHING
        }

        public System.Globalization.CultureInfo getCurrentCultureInfo()
        {
            // Follows the thread's current culture rather than a stored language setting.
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        public event OnLanguageChange LanguageChange;

        public bool isRightToLeft()
        {
            return false;
        }

        /// <summary>
        /// Supplies no exception info object; callers always receive null.
        /// </summary>
        public IExceptionInfo factoryExceptionInfo(Exception ex)
        {
            return null;
        }

        public bool isNetworkAlive()
        {
            return false;
        }

        public void setNotifyIconBalloonTip(String msg)
        {
            // DO NOTHING
        }

        /// <summary>
        /// Returns -1 for every filename without looking at the file.
        /// </summary>
        public int getEncryptedFileType(String filename)
        {
            return -1;
        }


        public bool isGodMode()
        {
            return false;
        }

        public bool isUIDebug()
        {
            return false;
        }

        /// <summary>
        /// Reports a zero-second delay, and isShowWorkingDialog below reports that working dialogs
        /// are shown.
        /// </summary>
        public int getWorkingDialogDelaySecond()
        {
            return 0;
        }

        public bool isShowWorkingDialog()
        {
            return true;
        }

        public bool isEnableTaskbarMsg()
        {
            return false;
        }
               
        public bool isDontShowNotSelectFileMsg()
        {
            return false;
        }

        /// <summary>
        /// The flag is ignored, so isDontShowNotSelectFileMsg keeps returning false.
        /// </summary>
        public void setDontShowNotSelectFileMsg(int flag)
        {
            
        }

        public bool isFlashWindow()
        {
            return false;
        }
    }
}
