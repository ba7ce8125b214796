/*
 * Holds the config file path and the format label that writeIni compares with Text_Data.
 */
using System;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class ConfigCtrl
    {
        public static String Text_Data = "(Text)";
        public static String Encode_Data = "(Encode)";

        public String fileType;

        public String iniFileName;

        public ConfigCtrl()
        {
        }
    }
}
