/*
 * Ties the UI wrapper to Language_fa_IR: its constructor replaces the base constructor's default
 * descriptor, so inherited getters forward there.
 */
using DSLib.com.lanmeno.dslib.form.language;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class Lang_fa_IR : Lang_Base
    {
        public static string GetLanguage()
        {
            return Language_fa_IR.GetLanguage();
        }

        public Lang_fa_IR()
        {
            languageBase = new Language_fa_IR();
        }

    }
}
