/*
 * Keeps the in-memory list of virtual disk entries and loads and saves it in the "Disks" section
 * of the INI file named by the settings controller. Each entry pairs a label, whose first
 * character is used as the drive letter, with a backing file path. The shared instance comes from
 * GUICtrl rather than being created here. Each VDiskItem operation logs, calls the matching
 * DSAux.VDisk routine with that letter, then registers or unregisters the drive icon, logging any
 * failure there instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

using DSLib.com.lanmeno.dslib.form;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.util;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.ini;

using DSAux;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.data {
    public class DataModel {
        public List<VDiskItem> vdiskList;

        //-SINGLETON------------------------------------------------------
        public static DataModel getInstance() {
			// Callers reach the model GUICtrl owns, so any list built by a separate constructor
			// call is not shared.
			return GUICtrl.getInstance().dataModel;
		}

        //-VALUES---------------------------------------------------------
        public DataModel() {
            vdiskList = new List<VDiskItem>();
        }

        public VDiskItem getVDiskByChar(char a) {
            foreach(VDiskItem item in vdiskList) {
                // Compares the label's first character case-sensitively. The first match in list
                // order wins, and null is returned when none matches.
                if (item.label.StartsWith(a+"")) {
                    return item;
                }
            }
            return null;
        }

        public VDiskItem getVDiskByPath(String path) {
            foreach (VDiskItem item in vdiskList) {
                // The third argument makes the comparison ignore case, so "C:\Disk.img" matches
                // "c:\disk.img".
                if (String.Compare(item.path, path, true) == 0) {
                    return item;
                }
            }
            return null;
        }

        public void loadFromDSSetting(DSSettingCtrl ctrl) {
            // The list is cleared before reading, so when the section yields null the model ends
            // up empty.
            vdiskList.Clear();
            String[] keys = NativeIniCtrl.getInstance().getPrivateProfileSection("Disks", ctrl.iniFilename, 327670);

            if (keys != null) {
                foreach (String k in keys) {
                    // An entry without '=' makes temp[1] throw. Only the text between the first
                    // and second '=' becomes the path.
                    String[] temp = k.Split("=".ToCharArray());
                    String key = temp[0];
                    String path = temp[1];

                    VDiskItem vitem = new VDiskItem();
                    vitem.label = key;
                    vitem.path = path;
                    vdiskList.Add(vitem);
                }
            }
        }

        public void saveToDSSetting(DSSettingCtrl ctrl) {
            try {
                // In the Win32 profile API, a null key and value remove the whole section. The
                // items are then written back one by one as label=path.
                NativeIniCtrl.getInstance().writePrivateProfileString("Disks", null, null, ctrl.iniFilename);
                foreach (VDiskItem vitem in vdiskList) {
                    NativeIniCtrl.getInstance().writePrivateProfileString("Disks", vitem.label, vitem.path, ctrl.iniFilename);
                }
            } catch (Exception e) {
                // A failure partway through is logged and swallowed, so the section may be left
                // partly written.
                Logger.getInstance().logException(e);
            }
        }

        public void addVDiskItem(VDiskItem item) {
            vdiskList.Add(item);
        }

        public void removeVDiskItems(List<VDiskItem> rlist) {
            foreach (VDiskItem vitem in rlist) {
                // VDiskItem does not override Equals, so removal is by reference and drops only
                // the first occurrence of each item.
                vdiskList.Remove(vitem);
            }
        }
    }

    public class VDiskItem {
        public String label;
        public String path;
        /// <summary>
        /// -1 means not yet measured. getSize replaces it on first call.
        /// </summary>
        public long size = -1;

        public String getLabel() { return label; }
        public long getSize() {
            // A missing file or any exception caches 0, so later calls never re-read the file even
            // if it appears afterwards.
            if (size == -1) {
                try
                {
                    FileInfo fi = new FileInfo(path);
                    if (fi.Exists)
                    {
                        size = fi.Length;
                    }
                    else
                    {
                        size = 0;
                    }
                }
                catch (Exception)
                {
                    size = 0;
                }
            }
            return size; 
        }
        public String getPath() { return path; }

        public int createVDisk(Form owner,WaitingForm wForm) {
            FileInfo fi = new FileInfo(path);
            if (fi.Exists) {
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(wForm);
                // The waiting form is closed first. Invoke then shows the message on the owner's
                // UI thread before -1 is returned.
                owner.Invoke(new MethodInvoker(delegate { GUICtrl.getInstance().dsFormLib.showSystemMsgBox(owner, "The file is exist. (" + path + ")"); }));
                return -1;
            }
            VDiskItem vo = DataModel.getInstance().getVDiskByPath(path);
            if (vo != null) {
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(wForm);
                owner.Invoke(new MethodInvoker(delegate { GUICtrl.getInstance().dsFormLib.showSystemMsgBox(owner, "該路徑("+path+") 已經被指派到 (" + vo.label + ")"); }));
                return -1;
            }

            Logger.getInstance().logMsg("[VDiskItem] (createVDisk) drive: " + label + ", path:" + path + ", size:" + size);
            // size is in bytes and integer division turns it into megabytes, e.g. 104857600 gives
            // "100". Anything under 1048576, including the unmeasured -1, gives "0".
            DSAux.VDisk.CreateDisk(path, label.Substring(0,1), ""+(size / 1048576));
            try
            {
                // Icon registration failure is only logged, and the method still returns 0.
                RegCtrl.RegDirveDefaultIcon(label.Substring(0, 1));
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return 0;
        }

        public int attachVDisk(Form owner, WaitingForm wForm)
        {
            Logger.getInstance().logMsg("[VDiskItem] (attachVDisk) drive: " + label + ", path:" + path + ", size:" + size);
            // No existence or duplicate checks are made here, unlike createVDisk.
            DSAux.VDisk.MountDisk(path, label.Substring(0,1));
            try
            {
                RegCtrl.RegDirveDefaultIcon(label.Substring(0, 1));
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return 0;
        }

        public int detachVDisk(Form owner, WaitingForm wForm)
        {
            Logger.getInstance().logMsg("[VDiskItem] (detachVDisk) drive: " + label + ", path:" + path + ", size:" + size);
            // Unmounting uses only the drive letter; the path is logged but not passed.
            DSAux.VDisk.UnmountDisk(label.Substring(0,1));
            try
            {
                RegCtrl.UnregDriveDefaultIcon(label.Substring(0, 1));
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return 0;
        }

        public int deleteVDisk(Form owner, WaitingForm wForm)
        {
            Logger.getInstance().logMsg("[VDiskItem] (deleteVDisk) drive: " + label + ", path:" + path + ", size:" + size);
            DSAux.VDisk.DeleteDisk(path, label.Substring(0, 1));
            try
            {
                RegCtrl.UnregDriveDefaultIcon(label.Substring(0, 1));
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return 0;
        }
    }
}
