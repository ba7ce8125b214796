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
        DSFormLib dsLib;
        ISystemInfoForm_Owner owner;

        public SystemInfoForm sysInfoForm;

        public List<InfoData> sysInfoList;

        public SystemInfoCtrl(DSFormLib lib, ISystemInfoForm_Owner o)
        {
            this.dsLib = lib;
            this.owner = o;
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
