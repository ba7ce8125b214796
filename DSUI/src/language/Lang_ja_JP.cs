/*
 * Ties the UI wrapper to Language_ja_JP: its constructor replaces the base constructor's default
 * descriptor, so inherited getters forward there.
 */
using DSLib.com.lanmeno.dslib.form.language;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class Lang_ja_JP : Lang_Base
    {
        public static string GetLanguage()
        {
            return Language_ja_JP.GetLanguage();
        }

        public Lang_ja_JP()
        {
            languageBase = new Language_ja_JP();
        }

    }
}
