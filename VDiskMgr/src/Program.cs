using System;
using System.IO;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using GUICtrl = VDiskMgr.com.lanmeno.vault.vdiskmgr.util.GUICtrl;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr
{
    static class Program
    {
        /// <summary>
        /// VDiskMgr.exe: the window of the virtual disks listed in DSSetting.ini [Disks].
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The installation folder, where DSSetting.ini is.
            Global.CurrentDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            GUICtrl ctrl = GUICtrl.getInstance();
            ctrl.dataModel.loadFromDSSetting(ctrl.dsSettingCtrl);
            ctrl.mainForm = new form.VDiskMgrForm();
            Application.Run(ctrl.mainForm);
        }
    }
}
