/*
 * Keeps the list of shortcut role IDs and stores it in OrgSetting.ini under the user config path,
 * one role ID per line. addRoleID, removeRoleID and cleanRoleID change only memory, so
 * saveOrgSetting must run to persist them. loadOrgSetting replaces the list with the file's
 * contents.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class OrgSettingCtrl
    {
        private DSFormLib dsLib;

        public List<String> groupNodeList;

        public static String OrgSetting_Filename = "OrgSetting.ini";

        public OrgSettingCtrl(DSFormLib lib)
        {
            dsLib = lib;
            groupNodeList = new List<string>();
        }

        /// <summary>
        /// A role ID that is already listed is ignored, so adds made through this method never
        /// create duplicates.
        /// </summary>
        public void addRoleID(String roleID)
        {
            foreach (String gNode in groupNodeList)
            {
                if (gNode == roleID)
                {
                    return;
                }
            }
            groupNodeList.Add(roleID);
        }

        public void removeRoleID(String roleID)
        {
            groupNodeList.Remove(roleID);
        }

        public void cleanRoleID()
        {
            groupNodeList.Clear();
        }

        public void loadOrgSetting()
        {
            // The list is cleared first so that a missing file leaves it empty. Lines are trimmed
            // but not deduplicated, and blank lines become empty entries.
            groupNodeList.Clear();

            String var = dsLib.getOwner().getUserConfigPath(OrgSetting_Filename);
            if (!File.Exists(var))
            {
                return;
            }
            FileStream fis = File.OpenRead(var);
            StreamReader sr = new StreamReader(fis);
            String line = sr.ReadLine();
            while (line != null)
            {
                groupNodeList.Add(line.Trim());
                line = sr.ReadLine();
            }
            sr.Close();
            fis.Close();
        }

        public void saveOrgSetting()
        {
            String var = dsLib.getOwner().getUserConfigPath(OrgSetting_Filename);
            FileStream fos = null;
            // An existing file is truncated and rewritten; otherwise a new one is created. Either
            // way the file ends up holding exactly the current list.
            if (File.Exists(var))
            {
                fos = File.Open(var, FileMode.Truncate);
            }
            else
            {
                fos = File.Open(var, FileMode.CreateNew);
            }
            StreamWriter sw = new StreamWriter(fos);
            foreach (String gNode in groupNodeList)
            {
                sw.WriteLine(gNode);
            }
            sw.Flush();
            sw.Close();
            fos.Close();
        }

    }
}
