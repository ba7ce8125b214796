/*
 * Supplies zh-CN: the new static members hide the base ones, and the getLanguage override reports
 * zh-CN even through a Language_Base reference.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.language
{
    public class Language_zh_CN : Language_Base
    {
        public static new String Language = "zh-CN";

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
