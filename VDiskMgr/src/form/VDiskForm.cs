/*
 * Collects a backing file path, a size in megabytes and a free drive letter, then creates or
 * attaches a virtual disk on a worker thread. Callers choose the mode with initForm or
 * initForm_Attach before showing the form. That choice sets which thread method okJB_Click starts,
 * whether the size box is editable, and whether the file dialog needs an existing file. okJB_Click
 * checks the inputs, disables its button and starts the thread. The thread reads the controls back
 * through createVDiskItem and runs the VDiskItem operation behind a waiting form; a zero result
 * records the item, saves the settings, reloads the list and closes the form.
 */
using DSLib;
using DSLib.com.lanmeno.dslib.form;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.data;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.util;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.form
{
    public partial class VDiskForm : Form
    {
        /// <summary>
        /// Set true only after a successful create or attach, just before the form closes, so
        /// callers can read it once the dialog ends.
        /// </summary>
        public bool isOK = false;
        /// <summary>
        /// Candidate letters scanned by listAvailableDriver in this order, so the first free one
        /// becomes the default selection.
        /// </summary>
        private String drivers = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Holds the thread method picked by the last init call; okJB_Click starts a new Thread on
        /// it, so an init method must run before OK is clicked.
        /// </summary>
        public ThreadStart threadStrat; 
        public VDiskForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Create mode: size is editable and defaults to 15000 MB, and the dialog accepts a path
        /// that does not exist yet.
        /// </summary>
        public void initForm()
        {
            this.sizeJT.Enabled = true;

            this.listAvailableDriver();
            this.sizeJT.Text = "15000";

            this.threadStrat = new ThreadStart(this.thread_CreateVDiskItem);

            this.okJB.Text = "Create";
            this.openFileDialog.CheckFileExists = false;
        }

        /// <summary>
        /// Attach mode: size is disabled and blank until browseJB_Click fills it from the chosen
        /// file's length, and the dialog needs an existing file.
        /// </summary>
        public void initForm_Attach()
        {
            this.sizeJT.Enabled = false;

            this.listAvailableDriver();
            this.sizeJT.Text = "";

            this.threadStrat = new ThreadStart(this.thread_AttachVDiskItem);

            this.okJB.Text = "Attach";
            this.openFileDialog.CheckFileExists = true;
        }

        /// <summary>
        /// When called off the UI thread, it re-enters itself through Invoke so the controls are
        /// read on the UI thread, then returns the captured item. Size is megabytes times
        /// 1024*1024, so 15000 gives 15,728,640,000 bytes.
        /// </summary>
        public VDiskItem createVDiskItem()
        {
            if (this.InvokeRequired)
            {
                VDiskItem created = null;
                this.Invoke(new MethodInvoker(delegate { created = this.createVDiskItem(); }));
                return created;
            }
            VDiskItem newItem = new VDiskItem();
            newItem.label = this.driveCB.Text.Trim();
            newItem.size = Convert.ToInt64( this.sizeJT.Text.Trim() ) * 1024 * 1024;
            newItem.path = this.pathJT.Text.Trim();

            return newItem;
        }

        /// <summary>
        /// Offers a letter only if no system drive name starts with it and DataModel holds no
        /// stored VDisk for it; entries look like "E:".
        /// </summary>
        public void listAvailableDriver()
        {
            DriveInfo[] drv = DriveInfo.GetDrives();
            List<String> avails = new List<string>();

            foreach (char ch in this.drivers.ToCharArray())
            {
                bool isExists = false;
                foreach (DriveInfo info in drv)
                {
                    // System drive names such as "C:\" begin with their letter, so a prefix match
                    // finds the drive.
                    if (info.Name.StartsWith(ch + ""))
                    {
                        isExists = true;
                        break;
                    }
                }

                if (isExists == false)
                {
                    VDiskItem checkVDisk = DataModel.getInstance().getVDiskByChar(ch);

                    if (checkVDisk != null)
                    { 
                        // we have stored in file, but not in system
                        isExists = true;
                    }
                }

                if (isExists == false)
                {
                    avails.Add(ch + ":");
                }
            }

            foreach (String str in avails)
            {
                driveCB.Items.Add(str);
            }
            // Picks the first free letter from A upward; if none is free the box stays empty and
            // okJB_Click reports the drive as empty.
            if (driveCB.Items.Count > 0)
            {
                driveCB.SelectedIndex = 0;
            }
        }

        private void browseJB_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                pathJT.Text = openFileDialog.FileName;

                if (this.sizeJT.Enabled == false)
                {
                    FileInfo info = new System.IO.FileInfo(pathJT.Text);
                    if (info.Exists)
                    {
                        // Integer division truncates, so a 1.5 MB file shows as 1.
                        this.sizeJT.Text = "" + (info.Length / (1024 * 1024));
                    }
                }
            }
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            // Checks run in order: path, size, size parses as a long, then drive. The first
            // failure shows a message and returns with the button still enabled.
            if (this.pathJT.Text == null || this.pathJT.Text.Length == 0)
            {
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(this, "The Path is empty.");
                return;
            }

            if ( this.sizeJT.Text == null || this.sizeJT.Text.Length == 0)
            {
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(this, "The Size is empty.");
                return;
            }

            long sizeValue;
            if (!long.TryParse(this.sizeJT.Text.Trim(), out sizeValue))
            {
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(this, "The Size is invalid.");
                return;
            }

            if (this.driveCB.Text == null || this.driveCB.Text.Length == 0)
            {
                GUICtrl.getInstance().dsFormLib.showSystemMsgBox(this, "The Drive is empty.");
                return;
            }

            // Disabled while the thread runs so a second click cannot start another operation; the
            // thread re-enables it on failure.
            this.okJB.Enabled = false;
            Thread t = new Thread(this.threadStrat);
            t.Start();
        }

        /// <summary>
        /// An exception is logged, closes the waiting form, is shown on the UI thread and counts as
        /// result -1. A zero result adds the item, saves the settings and reloads the list, then
        /// sets isOK before closing.
        /// </summary>
        public void thread_CreateVDiskItem()
        {
            VDiskItem newItem = this.createVDiskItem();
            WaitingForm form = GUICtrl.getInstance().dsFormLib.showWaitingForm(this, "Create the VDisk (" + newItem.path + ") on Drive(" + newItem.label + ") ...");
            int res = 0;

            try
            {
                res = newItem.createVDisk(this, form);
            }
            catch (Exception exp)
            {
                Logger.getInstance().logException(exp);
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(form);
                this.Invoke(new MethodInvoker(delegate { GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(this, exp); }));
                res = -1;
            }

            if ( res == 0 )
            {
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(form);

                DataModel.getInstance().addVDiskItem(newItem);
                DataModel.getInstance().saveToDSSetting(GUICtrl.getInstance().dsSettingCtrl);

                GUICtrl.getInstance().event_reloadVDiskList();

                this.isOK = true;
                // Close must run on the UI thread, so it goes through Invoke.
                this.Invoke(new MethodInvoker(delegate { this.Close(); }));
            }
            else
            {
                this.Invoke(new MethodInvoker(delegate { this.okJB.Enabled = true; }));
            }
        }

        /// <summary>
        /// Follows the same flow as thread_CreateVDiskItem but calls attachVDisk.
        /// </summary>
        public void thread_AttachVDiskItem()
        {
            VDiskItem newItem = this.createVDiskItem();

            WaitingForm form = GUICtrl.getInstance().dsFormLib.showWaitingForm(this, "Attach the VDisk (" + newItem.path + ") on Drive(" + newItem.label + ") ...");

            int res = 0;

            try
            {
                res = newItem.attachVDisk(this, form);
            }
            catch (Exception exp)
            {
                Logger.getInstance().logException(exp);
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(form);
                this.Invoke(new MethodInvoker(delegate { GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(this, exp); }));
                res = -1;
            }

            if (res == 0)
            {
                GUICtrl.getInstance().dsFormLib.closeWaitingForm(form);

                DataModel.getInstance().addVDiskItem(newItem);
                DataModel.getInstance().saveToDSSetting(GUICtrl.getInstance().dsSettingCtrl);

                GUICtrl.getInstance().event_reloadVDiskList();

                this.isOK = true;
                this.Invoke(new MethodInvoker(delegate { this.Close(); }));
            }
            else
            {
                // Re-enables OK on the UI thread so the user can correct the input and retry.
                this.Invoke(new MethodInvoker(delegate { this.okJB.Enabled = true; }));
            }
        }
    }
}
