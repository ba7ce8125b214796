/*
 * Wraps a Language_Base descriptor for the UI. Subclasses swap in a locale-specific descriptor in
 * their constructors, and the virtual getters forward to it. changeToLanguage pushes that language
 * code and a localized balloon-tip string to the GUICtrl singleton. The menuItem field links an
 * instance to its menu entry.
 */
using DSLib.com.lanmeno.dslib.form.language;
using DSUI.com.lanmeno.dsclient.ui.form;
using System;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class Lang_Base
    {
        protected Language_Base languageBase;
        public DSToolStripMenuItem menuItem;

        public static string GetLanguage()
        {
            return Language_Base.GetLanguage();
        }

        public Lang_Base()
        {
            languageBase = new Language_Base();
        }

        public virtual String getLanguage()
        {
            return languageBase.getLanguage();
        }

        public virtual bool isRightToLeft()
        {
            return languageBase.isRightToLeft();
        }

        public virtual String getNotifyIconBalloonTip()
        {
            return GUICtrl.getInstance().getResString("InfoMsg_GUICtrl_Msg8");
        }

        public void changeToLanguage()
        {
            GUICtrl.getInstance().changeLang(getLanguage());
            GUICtrl.getInstance().setNotifyIconBalloonTip(getNotifyIconBalloonTip());
        }

    }
}
