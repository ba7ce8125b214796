/*
 * Extends I_DSLib_Owner with what the form library asks of its host application: busy-UI
 * switching, culture and right-to-left queries with a LanguageChange event, wrapping exceptions
 * into IExceptionInfo, network and tray balloon access, and UI preference flags.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Globalization;

namespace DSLib.com.lanmeno.dslib
{
    public delegate void OnLanguageChange(CultureInfo info);

    public interface I_DSFormLib_Owner:I_DSLib_Owner
    {

        void setWorkingUI();
        void setWorkedUI();
        CultureInfo getCurrentCultureInfo();
        event OnLanguageChange LanguageChange;

        IExceptionInfo factoryExceptionInfo(Exception ex);
        Boolean isRightToLeft();
        Boolean isNetworkAlive();

        void setNotifyIconBalloonTip(String msg);
        int getEncryptedFileType(string filename);

        bool isGodMode();
        bool isUIDebug();

        int getWorkingDialogDelaySecond();
        bool isShowWorkingDialog();
        bool isEnableTaskbarMsg();
        bool isDontShowNotSelectFileMsg();
        /// <summary>
        /// The setter takes an int flag, while isDontShowNotSelectFileMsg returns a bool.
        /// </summary>
        void setDontShowNotSelectFileMsg(int flag);
        Boolean isFlashWindow();
        Boolean isAlwaysOnTop();
    }
}
