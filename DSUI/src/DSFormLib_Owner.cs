/*
 * Implements the owner callbacks a form library uses to reach the hosting client. It answers path,
 * logging, resource, culture, busy-state and settings queries by forwarding each call to a
 * singleton controller (GUICtrl, GUtilCtrl, NetCtrl, ConfigListCtrl, DSDebug, Logger). Apart from
 * the LanguageChange subscriber list it holds no state of its own, so every call reads the
 * controller's current value rather than a cached copy.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui
{
    public class DSFormLib_Owner : I_DSFormLib_Owner, I_DSLib_Owner
    {

        /// <summary>
        /// Raised only through fireLanguageChange; handlers receive the newly selected culture.
        /// </summary>
        public event OnLanguageChange LanguageChange;

        public DSFormLib_Owner()
        {

        }

        /// <summary>
        /// Resolved by Global against the working config directory, while getUserConfigPath
        /// resolves against the per-user setting directory.
        /// </summary>
        public String getProgramConfigPath(String filename)
        {
            return Global.getWorkingConfigDirFile(filename);
        }

        public String getUserConfigPath(String filename)
        {
            return GUtilCtrl.getInstance().getUserSettingPath(filename);
        }

        /// <summary>
        /// Resources live in a "res" subfolder of the program config directory, so "logo.png"
        /// resolves to the program config path of "res\logo.png".
        /// </summary>
        public String getResourcePath(String filename)
        {
            return getProgramConfigPath("res\\" + filename);
        }

        /// <summary>
        /// Both debug and writeException write to the debug log under the "DSFormLib_Owner" tag,
        /// whereas logException and logMsg go to Logger.
        /// </summary>
        public void debug(String str)
        {
            DSDebug.getInstance().logDebug("DSFormLib_Owner", str);
        }

        public void writeException(Exception ex)
        {
            // Exception.ToString includes the type, message, stack trace and any inner exceptions,
            // so the whole chain reaches the debug log.
            DSDebug.getInstance().logDebug("DSFormLib_Owner", ex.ToString());
        }

        public void logException(Exception ex)
        {
            Logger.getInstance().logException(ex);
        }

        public void logMsg(String msg)
        {
            Logger.getInstance().logMsg(msg);
        }

        public String getResString(String name)
        {
            return GUICtrl.getInstance().getResString(name);
        }

        public Image getResImage(String name)
        {
            return GUICtrl.getInstance().getResImage(name);
        }

        public String getProductName()
        {
            return GUICtrl.getInstance().getProductName();
        }

        public Form getMainForm()
        {
            return GUICtrl.getInstance().mainForm;
        }

        /// <summary>
        /// Busy-state toggles are silently ignored until a mode controller exists, so calls made
        /// before a mode is created do nothing.
        /// </summary>
        public void setWorkingUI()
        {
            if (GUICtrl.getInstance().modeCtrl != null)
            {
                GUICtrl.getInstance().modeCtrl.setWorkingUI();
            }
        }

        public void setWorkedUI()
        {
            if (GUICtrl.getInstance().modeCtrl != null)
            {
                GUICtrl.getInstance().modeCtrl.setWorkedUI();
            }
        }

        public CultureInfo getCurrentCultureInfo()
        {
            return GUICtrl.getInstance().currentCultureInfo;
        }

        public void fireLanguageChange(CultureInfo info)
        {
            // Subscribers run synchronously on the calling thread; with no subscribers the null
            // check turns the call into a no-op instead of a NullReferenceException.
            if (LanguageChange != null)
            {
                LanguageChange(info);
            }
        }

        public bool isRightToLeft()
        {
            // With no language selected, layout defaults to left-to-right.
            if (GUICtrl.getInstance().langCtrl.selectLang == null)
            {
                return false;
            }
            return GUICtrl.getInstance().langCtrl.selectLang.isRightToLeft();
        }

        public IExceptionInfo factoryExceptionInfo(Exception ex)
        {
            return new ExceptionInfo(ex);
        }

        public bool isNetworkAlive()
        {
            // Only State_Connected counts as alive; every other connection state reports false.
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                return false;
            }
            return true;
        }

        public void setNotifyIconBalloonTip(String msg)
        {
            GUICtrl.getInstance().setNotifyIconBalloonTip(msg);
        }

        public int getEncryptedFileType(String filename)
        {
            // Both encrypted-file queries go to the core broker, fetched again from GUICtrl on
            // each call.
            return GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(filename);
        }

        public String getFileSubIconByEncryptedFileType(String fullname)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(fullname);
        }

        public bool isGodMode()
        {
            return GUICtrl.getInstance().isGodMode;
        }

        public bool isUIDebug()
        {
            return GUICtrl.getInstance().dsSettingCtrl.isDebug();
        }

        public int getWorkingDialogDelaySecond()
        {
            // Returns the stored init value directly, whereas the neighbouring flags call accessor
            // methods on the setting controllers.
            return GUICtrl.getInstance().uiSettingCtrl.init_WorkingDialogDelaySecond;
        }

        public bool isShowWorkingDialog()
        {
            return GUICtrl.getInstance().uiSettingCtrl.isShowWorkingDialog();
        }

        public bool isEnableTaskbarMsg()
        {
            // The taskbar-message and always-on-top flags come from ConfigListCtrl; the other UI
            // flags come from GUICtrl's setting controllers.
            return ConfigListCtrl.getInstance().isEnableTaskbarMsg();
        }

        public bool isDontShowNotSelectFileMsg()
        {
            return GUICtrl.getInstance().uiSettingCtrl.isDontShowNotSelectFileMsg();
        }

        public void setDontShowNotSelectFileMsg(int flag)
        {
            // The int flag is passed through unchanged; its interpretation is left to
            // uiSettingCtrl.
            GUICtrl.getInstance().uiSettingCtrl.setDontShowNotSelectFileMsg(flag);
        }

        public bool isFlashWindow()
        {
            return GUICtrl.getInstance().dsSettingCtrl.isFlashWindow();
        }

        public bool isAlwaysOnTop()
        {
            return ConfigListCtrl.getInstance().isWinFormAlowaysOnTop();
        }

    }
}
