/*
 * Ties the UI wrapper to Language_zh_CN: its constructor replaces the base constructor's default
 * descriptor, so inherited getters forward there.
 */
using DSLib.com.lanmeno.dslib.form.language;

namespace DSUI.com.lanmeno.dsclient.ui.language
{
    public class Lang_zh_CN : Lang_Base
    {
        public static string GetLanguage() { 
            return Language_zh_CN.GetLanguage();
        }

        public Lang_zh_CN()
        {
            languageBase = new Language_zh_CN();
        }

    }
}
