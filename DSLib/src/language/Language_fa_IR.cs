/*
 * Supplies fa-IR and marks it right-to-left; the getLanguage override reports fa-IR even when
 * called through a Language_Base reference.
 */
using System;
namespace DSLib.com.lanmeno.dslib.form.language
{
    public class Language_fa_IR : Language_Base
    {
        public static new String Language = "fa-IR";

        public static new String GetLanguage()
        {
            return Language;
        }

        public override String getLanguage()
        {
            return Language;
        }

        public override bool isRightToLeft()
        {
            return true;
        }
    }
}
