using System;
using Microsoft.Win32;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// The client's values in the registry: the last server time seen (C time, kept so that a
    /// clock set back can be noticed) and the ID of the last offline licence returned.
    /// </summary>
    public class RegCtrl
    {
        public const String ClientKeyPath = @"SOFTWARE\Lanmeno\DSClient";

        public RegCtrl()
        {
        }

        protected void setValue(String name, Object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClientKeyPath))
            {
                key.SetValue(name, value, kind);
            }
        }

        protected Object queryValue(String name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ClientKeyPath))
            {
                if (key == null)
                    return null;
                return key.GetValue(name);
            }
        }

        public void setCurrentTime(long cTime)
        {
            setValue("CurrentTime", cTime, RegistryValueKind.QWord);
        }

        /// <summary>
        /// The server time last recorded, 0 when none was.
        /// </summary>
        public long queryCurrentTime()
        {
            Object value = queryValue("CurrentTime");
            if (value == null)
                return 0;
            return Convert.ToInt64(value);
        }

        public void setLastReturnID(String licenseID)
        {
            setValue("LastReturnID", licenseID, RegistryValueKind.String);
        }

        /// <summary>
        /// The ID of the last offline licence returned, null when none was.
        /// </summary>
        public String queryLastReturnID()
        {
            return (String)queryValue("LastReturnID");
        }
    }
}
