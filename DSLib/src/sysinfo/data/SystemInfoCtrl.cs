using System;
using System.Collections.Generic;

namespace DSLib.com.lanmeno.dslib.form.sysinfo.data
{
    [Serializable()]
    public class InfoData
    {
        public int index;
        public String typeStr;
        public String nameStr;
        public String valueStr;

        public InfoData()
        {

        }
        public InfoData(String t, String n, String v)
        {
            this.typeStr = t;
            this.nameStr = n;
            this.valueStr = v;
        }

        /// <summary>
        /// Returns the numeric index as text, not typeStr; ToString is what yields typeStr.
        /// </summary>
        public String getType()
        {
            return "" + index;
        }
        
        public String getName()
        {
            return nameStr;
        }

        public String getValue()
        {
            return valueStr;
        }

        public override String ToString()
        {
            return this.typeStr;
        }
    }

    public class SystemInfoCtrl
    {
        /// <summary>
        /// Group numbers of the rows: the mode's own rows are group 1, the rest follow in this
        /// order. The number leads the group key, so it decides the order of the groups.
        /// </summary>
        public const int TYPE_ID_1 = 1;

        public enum INFO_TYPE
        {
            SessionData = 2,
            OrgTree,
            ACL,
            Watermark,
            ScreenWatermark,
            AppPackIDInfo
        }

        /// <summary>
        /// Row numbers inside a group; the number leads the name, so it decides the row order.
        /// </summary>
        public enum SESSION_DATA_SN
        {
            USER_TOKENS_WRITE = 1,
            USER_TOKENS_READ,
            USER_TOKEN_SECURE_LEVEL
        }

        public enum ORG_TREE_SN
        {
            USER = 1,
            GROUP,
            UNKNOW
        }

        public enum WATERMARK_SN
        {
            COLOR = 1,
            ANGLE,
            HALIGN,
            VALIGN,
            REPAINT,
            OPACITY,
            FONT_SIZE,
            FONT_NAME,
            TEXT
        }

        public enum SCREEN_WATERMARK_SN
        {
            COLOR = 1,
            ANGLE,
            REPAINT,
            OPACITY,
            FONT_SIZE,
            FONT_NAME,
            TEXT
        }

        public enum APP_PACK_INFO_SN
        {
            ID = 1
        }

        DSFormLib dsLib;
        ISystemInfoForm_Owner owner;

        public SystemInfoForm sysInfoForm;

        public List<InfoData> sysInfoList;

        public SystemInfoCtrl(DSFormLib lib, ISystemInfoForm_Owner o)
        {
            this.dsLib = lib;
            this.owner = o;
        }

        /// <summary>
        /// The group key of a row: "2.Session" shows as "Session" and sorts by its number.
        /// </summary>
        public String getTypeStr(int type, String name)
        {
            return type + "." + name;
        }

        /// <summary>
        /// The name of a row, numbered the same way inside its group.
        /// </summary>
        public String getNameStr(int sn, String name)
        {
            return sn + "." + name;
        }

        public void setLogoutSuccessUI()
        {
            if (this.sysInfoForm != null)
            {
                this.sysInfoForm.Close();
                // Cleared after Close so the next ui_Do builds a fresh window rather than
                // activating a closed one.
                this.sysInfoForm = null;
            }
            if (this.sysInfoList != null)
            {
                this.sysInfoList = null;
            }
        }

        public bool ui_hasJob()
        {
            // A null list (before loading or after logout) and an empty list both count as no job.
            if (this.sysInfoList == null || this.sysInfoList.Count == 0)
            {
                return false;
            }
            return true;
        }

        public void ui_Do()
        {
            // A second request reuses the open window and brings it to the front instead of
            // creating another.
            if (this.sysInfoForm != null)
            {
                this.sysInfoForm.Activate();
                return;
            }

            // The list is reloaded only when no window is open; while one exists, the shown
            // entries are not refreshed.
            this.sysInfoList = this.owner.loadSysInfo();
            
            this.sysInfoForm = new SystemInfoForm();
            this.sysInfoForm.initSystemInfoForm(this.dsLib);
            this.sysInfoForm.setSystemInfoCtrl(this);

            this.sysInfoForm.fileListView.SetObjects(this.sysInfoList);
            this.sysInfoForm.fileListView.BuildList(true);


            this.dsLib.showForm(this.sysInfoForm, null);
        }
    }
}
