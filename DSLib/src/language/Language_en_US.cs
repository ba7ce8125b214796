/*
 * Supplies en-US: the new static members hide the base ones, and the getLanguage override reports
 * en-US even through a Language_Base reference.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.language
{
    public class Language_en_US : Language_Base
    {
        public static new String Language = "en-US";

        public static new String GetLanguage()
        {
            return Language;
        }

        public override String getLanguage()
        {
            return Language;
        }
    }
}
