/*
 * Connects the shared form library to this agent through the library's owner interfaces. Requests
 * for paths, logging, localized text and images, the main form and the taskbar-message switch are
 * passed on to the agent's singletons (Global, GUtilCtrl, DebugConsole, Logger, GUICtrl,
 * ConfigListCtrl). Several other members return fixed values or do nothing. GUICtrl creates one
 * instance and hands it to DSFormLib. Language changes reach subscribers only when
 * fireLanguageChange is called.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using System.Globalization;
using DSAgent.com.lanmeno.dsclient.debug;
using System.Drawing;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using System.Threading;
using DSLib.com.lanmeno.dslib.form.language;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.form
{
    public class DSFormLib_Owner : I_DSFormLib_Owner, I_DSLib_Owner
    {
        public String getProgramConfigPath(String filename)    //識別經由程式路徑所存放的檔案絕對路徑。
        {
            return Global.getWorkingConfigDirFile(filename);
        }

        public String getUserConfigPath(String filename)      //識別經由個人設定資料夾路徑所存放的檔案絕對路徑。
        {
            return GUtilCtrl.getInstance().getUserSettingPath(filename);
        }

        /// <summary>
        /// Adds a "res\" prefix and resolves the result through the program config path, so
        /// "logo.png" becomes res\logo.png there; GUICtrl reads Taskbar_BG.bmp from the same
        /// folder.
        /// </summary>
        public String getResourcePath(String filename)
        {
            return getProgramConfigPath("res\\" + filename);
        }

        public void debug(String str)        //除錯時的輸出字串。
        {
            DebugConsole.debug(str);
        }

        public void writeException(Exception ex)    //除錯時的錯誤輸出。
        {
            DebugConsole.writeException(ex);
        }

        public void logException(Exception ex)      //將錯誤將輸出到log系統中。
        {
            Logger.getInstance().logException(ex);
        }

        public void logMsg(String msg)              //將訊息輸出到log系統中。
        {
            Logger.getInstance().logMsg(msg);
        }

        public String getResString(String name)     //取得依照語系改變的文字。
        {
            return GUICtrl.getInstance().getResString(name);
        }

        /// <summary>
        /// Unlike getResString, the GUICtrl call behind this does not set the thread culture first,
        /// so the image follows whatever UI culture the thread already has.
        /// </summary>
        public Image getResImage(String name)       //取得依照語系改變的圖片。
        {
            return GUICtrl.getInstance().getResImage(name);
        }

        public String getProductName()              //產品名稱。
        {
            return GUICtrl.getInstance().getProductName();
        }

        public Form getMainForm()                   //取得此程式的主介面。
        {
            return GUICtrl.getInstance().mainForm;
        }

        public void setWorkingUI()                  //工作時的動畫模式。
        {
        }

        public void setWorkedUI()                   //工作結束時的動畫模式。
        {
        }

        /// <summary>
        /// GUICtrl.getResString and showSystemMsgBox overwrite this thread culture with the
        /// configured language, so after either call it reflects the setting.
        /// </summary>
        public CultureInfo getCurrentCultureInfo()  //取得目前使用地文化資訊。
        {
            return Thread.CurrentThread.CurrentCulture;
        }

        public event OnLanguageChange LanguageChange;      //當語言改變時觸發
        /// <summary>
        /// The null check skips the call when nobody has subscribed; nothing in this class raises
        /// the event by itself.
        /// </summary>
        public void fireLanguageChange(CultureInfo info)
        {
            if (LanguageChange != null)
                LanguageChange(info);
        }

        /// <summary>
        /// Reads the default language from AgentMgr's setting control and asks the matching
        /// language object for its direction, so the answer follows the configuration, not the
        /// thread culture.
        /// </summary>
        public Boolean isRightToLeft()
        {
            return Language_Base.GetLanguageByLanguage(UISettingCtrl.GetDefaultLanguage(AgentMgr.getInstance().dsSettingCtrl)).isRightToLeft();
        }

        public IExceptionInfo factoryExceptionInfo(Exception ex)
        {
            return null;
        }

        public Boolean isNetworkAlive()                //目前網路是否存在可用。
        {
            return true;
        }

        public void setNotifyIconBalloonTip(String msg)    //設定個人設定系統列圖示的提示訊息。
        {
        }

        public Int32 getEncryptedFileType(String filename)  //取得此檔案的加密格式代號。
        {
            return 0;
        }

        public String getFileSubIconByEncryptedFileType(String fullname) //依照檔案所屬加密格式，取得該加密格式打包時所使用的原始檔案格式檔名。
        {
            return "";
        }

        public Boolean isGodMode()                 //目前是否為上帝模式。
        {
            return false;
        }

        public Boolean isUIDebug()                 //是否在除錯模式下啟動。
        {
            return false;
        }

        public Int32 getWorkingDialogDelaySecond()  //自動隱藏進度條的等待時間(秒)。
        {
            return 0;
        }

        public Boolean isShowWorkingDialog()       //操作時顯示進度條
        {
            return true;
        }

        /// <summary>
        /// This is the same ConfigListCtrl flag that GUICtrl checks before building or showing the
        /// taskbar notifier.
        /// </summary>
        public Boolean isEnableTaskbarMsg()         //是否顯示桌面右下角的提示訊息。
        {
            return ConfigListCtrl.getInstance().isEnableTaskbarMsg();
        }

        public Boolean isDontShowNotSelectFileMsg() //如果檢查沒有選取加密格式的檔案時，是否顯示一次。
        {
            return false;
        }

        public void setDontShowNotSelectFileMsg(Int32 flag)    //如果檢查沒有選取加密格式的檔案時，是否顯示一次。
        {
        }

        public Boolean isFlashWindow()                         //開啟主視窗時並沒有取得控制權時是否閃爍影響。
        {
            return true;
        }

        public Boolean isAlwaysOnTop()                         //開啟此視窗時永遠保持在最上層。
        {
            return false;
        }
    }
}
