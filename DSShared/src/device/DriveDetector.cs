using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.device
{
    /// <summary>
    /// Handler signature for drive detector events, following the standard sender-plus-arguments
    /// pattern.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    /// <summary>
    /// What arrived or left: the drive root ("E:\"), whether it is a network drive (then with
    /// its share) or removable media.
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
        public string Drive;
        public bool IsNet;
        public bool IsMedia;
        public string ShareName;
    }

    /// <summary>
    /// Watches the machine's drives and raises DeviceArrived for each drive that appears and
    /// DeviceRemoved for each one that goes, comparing the drive list every two seconds with the
    /// one seen before (the drives present at creation are the first list).
    /// </summary>
    public class DriveDetector
    {
        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        private Dictionary<string, DriveDetectorEventArgs> drives;
        private System.Threading.Timer timer;

        public DriveDetector()
        {
            drives = listDrives();
            timer = new System.Threading.Timer(new TimerCallback(checkDrives), null, 2000, 2000);
        }

        protected Dictionary<string, DriveDetectorEventArgs> listDrives()
        {
            Dictionary<string, DriveDetectorEventArgs> list = new Dictionary<string, DriveDetectorEventArgs>();
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                e.Drive = d.Name;
                e.IsNet = d.DriveType == DriveType.Network;
                e.IsMedia = d.DriveType == DriveType.Removable || d.DriveType == DriveType.CDRom;
                e.ShareName = "";
                if (e.IsNet)
                {
                    try
                    {
                        e.ShareName = d.VolumeLabel;
                    }
                    catch (Exception)
                    { }
                }
                list[d.Name] = e;
            }
            return list;
        }

        protected void checkDrives(object state)
        {
            Dictionary<string, DriveDetectorEventArgs> now;
            try
            {
                now = listDrives();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return;
            }
            Dictionary<string, DriveDetectorEventArgs> before = drives;
            drives = now;
            foreach (string name in now.Keys)
            {
                if (!before.ContainsKey(name) && DeviceArrived != null)
                    DeviceArrived(this, now[name]);
            }
            foreach (string name in before.Keys)
            {
                if (!now.ContainsKey(name) && DeviceRemoved != null)
                    DeviceRemoved(this, before[name]);
            }
        }
    }
}
