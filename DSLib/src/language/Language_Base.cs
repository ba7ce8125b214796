/*
 * Maps a language code string to a language object that reports that code through getLanguage and
 * its text direction through isRightToLeft. Each subclass hides the static Language field and
 * GetLanguage with its own code, and GetLanguageByLanguage compares its input against those codes.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.language
{
   public class Language_Base
   {
       public static String Language = "";

       public static String GetLanguage()
       {
           return Language;
       }

       public virtual String getLanguage()
       {
           return Language;
       }

       public virtual bool isRightToLeft()
       {
           return false;
       }

       public static Language_Base GetLanguageByLanguage(String language)
       {
           // Any string matching none of the four codes checked below, null included, yields
           // zh-TW.
           Language_Base retLanguage = new Language_zh_TW();
           if (language == Language_zh_CN.GetLanguage())
           {
               retLanguage = new Language_zh_CN();
           }
           else if (language == Language_en_US.GetLanguage())
           {
               retLanguage = new Language_en_US();
           }
           else if (language == Language_ja_JP.GetLanguage())
           {
               retLanguage = new Language_ja_JP();
           }
           else if (language == Language_fa_IR.GetLanguage())
           {
               retLanguage = new Language_fa_IR();
           }
           return retLanguage;
       }
   }
}
