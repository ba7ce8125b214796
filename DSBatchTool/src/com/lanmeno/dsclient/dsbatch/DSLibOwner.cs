/*
 * Adapts the batch tool to DSFormLib's owner interface: GUICtrl hands an instance to DSFormLib,
 * which calls back for paths, logging, culture and UI preferences. File paths resolve against
 * BatchGlobal's working directory, and logging goes to the batch Logger or the console. Most UI
 * hooks are empty or return fixed values.
 */
using System;


using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using System.Globalization;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch
{
    public class DSLibOwner : I_DSFormLib_Owner
    {

        private GUICtrl guiCtrl;

        public DSLibOwner(GUICtrl ctrl)
        {
            guiCtrl = ctrl;
        }

        /// <summary>
        /// Program and user configuration share one location: both map a name onto BatchGlobal's
        /// current directory.
        /// </summary>
        public String getProgramConfigPath(String filename)
        {
            return BatchGlobal.getInstance().getFile(filename);
        }
        public String getUserConfigPath(String filename)
        {
            return BatchGlobal.getInstance().getFile(filename);
        }
        /// <summary>
        /// Resources sit under a res subfolder, so "icon.png" becomes &lt;current
        /// dir&gt;\res\icon.png.
        /// </summary>
        public String getResourcePath(String filename)
        {
            return BatchGlobal.getInstance().getFile("res\\" + filename);
        }

        /// <summary>
        /// Debug output and writeException go only to the console, not to the log file.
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

        /// <summary>
        /// No lookup is done: the key comes back as the text, and getResImage returns null.
        /// </summary>
        public string getResString(string name)
        {
            return name;
        }

        public System.Drawing.Image getResImage(string name)
        {
            return null;
        }





        public String getProductName()
        {
            return ("D-Security");
        }

        public void setWorkingUI()
        {

        }

        public void setWorkedUI()
        {

        }


        /// <summary>
        /// A new CultureInfo is built from the configured language on each call. An unknown culture
        /// name makes the constructor throw.
        /// </summary>
        public CultureInfo getCurrentCultureInfo()
        {
            return new CultureInfo(guiCtrl.uiSettingCtrl.default_language);
        }

        /// <summary>
        /// Nothing in this class raises this event.
        /// </summary>
        public event OnLanguageChange LanguageChange;

        public IExceptionInfo factoryExceptionInfo(Exception ex)
        {
            return null;
        }


        /// <summary>
        /// Only "fa-IR" is laid out right to left; every other language returns false.
        /// </summary>
        public bool isRightToLeft()
        {
            if (guiCtrl.uiSettingCtrl.default_language == "fa-IR")
                return true;
            return false;
        }
        public bool isNetworkAlive()
        {
            return false;
        }

        public void setNotifyIconBalloonTip(String msg)
        {
         
        }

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

        public int getWorkingDialogDelaySecond()
        {
            return 1;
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


        public void setDontShowNotSelectFileMsg(int flag)
        {
           
        }

        public bool isFlashWindow()
        {
            return false;
        }
        public bool isAlwaysOnTop()
        {
            return false;
        }


    }
}
