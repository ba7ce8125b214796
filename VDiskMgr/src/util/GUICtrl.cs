using System;
using System.Resources;
using DSLib.com.lanmeno.dslib;
using DSShared.com.lanmeno.dsclient.property;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.data;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.form;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.util
{
    /// <summary>
    /// Single holder of the disk list, the settings file, the strings, the form library and the main
    /// window.
    /// </summary>
    public class GUICtrl
    {
        private static GUICtrl thisInstance = new GUICtrl();

        public DataModel dataModel = new DataModel();
        public DSSettingCtrl dsSettingCtrl = new DSSettingCtrl();
        public ResourceManager i18nMgr = new ResourceManager("VDiskMgr.com.lanmeno.vault.vdiskmgr.res.VDiskMgr", typeof(GUICtrl).Assembly);
        public DSFormLib dsFormLib = new DSFormLib(new DSLibOwner());
        public VDiskMgrForm mainForm;

        public static GUICtrl getInstance() { return thisInstance; }

        /// <summary>
        /// Reads the disk list from the settings file again and shows it (from any thread).
        /// </summary>
        public void event_reloadVDiskList()
        {
            dataModel.loadFromDSSetting(dsSettingCtrl);
            if (mainForm != null)
                mainForm.BeginInvoke(new Action(mainForm.reloadList));
        }
    }
}
