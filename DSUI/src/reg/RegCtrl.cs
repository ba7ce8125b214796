using System;
using Microsoft.Win32;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.reg
{
    /// <summary>
    /// The client's registry values (DSShared's RegCtrl) and the user settings that the login sets
    /// so that protected files open in the client's own view: Office's and Adobe Reader's
    /// sandboxed views are turned off (a sandboxed reader can't reach the client), and Explorer
    /// runs its windows in the one process the client watches.
    /// </summary>
    public class RegCtrl : DSShared.com.lanmeno.dsclient.util.RegCtrl
    {
        protected void setUserDWord(String keyPath, String name, int value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    key.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        protected void setDenyOfficeProtectView(String version)
        {
            foreach (String app in new String[] { "Word", "Excel", "PowerPoint" })
            {
                String path = @"Software\Microsoft\Office\" + version + @"\" + app + @"\Security\ProtectedView";
                setUserDWord(path, "DisableInternetFilesInPV", 1);
                setUserDWord(path, "DisableAttachementsInPV", 1);
                setUserDWord(path, "DisableUnsafeLocationsInPV", 1);
            }
        }

        public void setDenyOffice2010_ProtectView()
        {
            setDenyOfficeProtectView("14.0");
        }

        public void setDenyOffice2013_ProtectView()
        {
            setDenyOfficeProtectView("15.0");
        }

        public void setDenyOffice2016_ProtectView()
        {
            setDenyOfficeProtectView("16.0");
        }

        /// <summary>
        /// Adobe Reader XI: protected mode off.
        /// </summary>
        public void setAdobeReaderXI()
        {
            setUserDWord(@"Software\Adobe\Acrobat Reader\11.0\Privileged", "bProtectedMode", 0);
        }

        /// <summary>
        /// Explorer: folder windows in the same process.
        /// </summary>
        public void setExplorer()
        {
            setUserDWord(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "SeparateProcess", 0);
        }
    }
}
