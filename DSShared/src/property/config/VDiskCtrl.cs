/*
 * Loads the "Disks" section of the settings ini file into a list of Vault entries, one for each
 * "path=vhdFile" line. Each constructor builds the file path from a directory plus
 * Global.DSSettingIniFile and loads at once. loadIni reads through NativeIniCtrl and can be called
 * again to rebuild the list.
 */
using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.vault;
using DSShared.com.lanmeno.dsclient.property.ini;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class VDiskCtrl
    {
        public String iniFilename;
        public List<Vault> vdiskList = new List<Vault>();

        public VDiskCtrl()
        {
            iniFilename = Global.CurrentDirectory + "\\" + Global.DSSettingIniFile;
            loadIni();
        }

        public VDiskCtrl(String currentDir)
        {
            iniFilename = currentDir + "\\" + Global.DSSettingIniFile;
            loadIni();
        }

        public void loadIni()
        {
            // The list is replaced first, so a missing or empty section leaves it empty and not
            // stale.
            vdiskList = new List<Vault>();
            NativeIniCtrl iniCtrl = NativeIniCtrl.getInstance();
            String[] values = iniCtrl.getPrivateProfileSection("Disks", iniFilename, 327670);
            if ((values == null) || (values.Length == 0)) {
                return;
            }

            foreach (String value in values) {
                // Splits on every '='; the first part is the mount path and the second is the disk
                // file. For example, "X:\\=d.vhd" gives path "X:\\" and file "d.vhd".
                String[] vals = value.Split("=".ToCharArray());

                String path = vals[0];
                String vhdFile = vals[1];

                Vault vault = new Vault();
                vault.path = path;
                // Stores a lower-case copy of the path for comparisons that ignore case.
                vault.lowPath = path.ToLower();
                vault.vhdFile = vhdFile;

                vdiskList.Add(vault);
            }
        }
    }
}
