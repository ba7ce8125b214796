/*
 * Supplies the shared DSLib library with what it asks of its host: config and user-setting paths,
 * logging, resource strings and a set of feature switches. Paths go to Global and GUtilCtrl,
 * logging to this program's Logger and strings to GUICtrl. Most switches return fixed values, such
 * as no network, left-to-right layout, and a working dialog shown with a delay value of 1. Images
 * and exception info come back null.
 */
using System;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using System.Windows.Forms;



namespace DSZip.com.lanmeno.dszip
{
    public class DSLibOwner : I_DSFormLib_Owner, I_DSLib_Owner
    {



        public string getProgramConfigPath(string filename)
        {
            return Global.getWorkingConfigDirFile(filename);
        }

        public string getUserConfigPath(string filename)
        {
            return GUtilCtrl.getInstance().getUserSettingPath(filename);
        }

        public string getResourcePath(string filename)
        {
            // Resources sit in a res subfolder of the program config directory: logo.png resolves
            // through getWorkingConfigDirFile("res\\logo.png").
            return getProgramConfigPath("res\\" + filename);
        }

        /// <summary>
        /// debug and writeException print to the console only, while logException and logMsg below
        /// write to the program's log file through Logger.
        /// </summary>
        public void debug(string str)
        {
            System.Console.WriteLine(str);
        }

        public void writeException(Exception ex)
        {
            System.Console.WriteLine(ex.Message);
            System.Console.WriteLine(ex.StackTrace);
        }

        public void logException(Exception ex)
        {
            com.lanmeno.dszip.util.Logger.getInstance().logException(ex);
        }

        public void logMsg(string msg)
        {
            com.lanmeno.dszip.util.Logger.getInstance().logMsg(msg);
        }

        /// <summary>
        /// The library's own strings (the message boxes' title) come from the program's resources.
        /// </summary>
        public string getResString(string name)
        {
            return GUICtrl.getInstance().getResString(name);
        }

        public System.Drawing.Image getResImage(string name)
        {
            return null;
        }

        public string getProductName()
        {
            return "D-Security";
        }

        public void setWorkingUI()
        {
            
        }

        public void setWorkedUI()
        {
            
        }




        // IDSLib_Owner 介面中，補足由 DSLib 往上索取的方法。  2013年10月11日 新增。



        public event OnLanguageChange LanguageChange;

        public IExceptionInfo factoryExceptionInfo(Exception ex)
        {

            return null;

        }

        public System.Globalization.CultureInfo getCurrentCultureInfo()
        {
            // Returns the current thread's culture, which Main sets from the language setting
            // before GUICtrl creates this owner.
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        public bool isRightToLeft()
        {
            return false;
        }



        public bool isNetworkAlive()
        {

            return false;

        }

        public void setNotifyIconBalloonTip(string msg)
        {

        }


        public int getEncryptedFileType(string filename)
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
