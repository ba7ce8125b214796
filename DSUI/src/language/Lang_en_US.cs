/*
 * Ties the UI wrapper to Language_en_US: its constructor replaces the base constructor's default
 * descriptor, so inherited getters forward there.
 */
using DSLib.com.lanmeno.dslib.form.language;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class Lang_en_US : Lang_Base
    {
        public static string GetLanguage()
        {
            return Language_en_US.GetLanguage();
        }

        public Lang_en_US()
        {
            languageBase = new Language_en_US();
        }

    }
}
