using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.data;
using VDiskMgr.com.lanmeno.vault.vdiskmgr.util;

namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.form
{
    /// <summary>
    /// The main window: the virtual disks of DSSetting.ini [Disks] (drive, file, size), and
    /// creating, attaching, detaching and deleting them. Create and Attach open VDiskForm, which
    /// saves the list; Delete removes the disk's file and its entry.
    /// </summary>
    public class VDiskMgrForm : Form
    {
        private ListView vdiskLV = new ListView();
        private Button createJB = new Button();
        private Button attachJB = new Button();
        private Button detachJB = new Button();
        private Button deleteJB = new Button();
        private Button closeJB = new Button();

        public VDiskMgrForm()
        {
            Text = "VDisk Manager";
            ClientSize = new Size(560, 280);
            StartPosition = FormStartPosition.CenterScreen;

            vdiskLV.View = View.Details;
            vdiskLV.FullRowSelect = true;
            vdiskLV.MultiSelect = false;
            vdiskLV.HideSelection = false;
            vdiskLV.Location = new Point(8, 8);
            vdiskLV.Size = new Size(448, 264);
            vdiskLV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            vdiskLV.Columns.Add("Drive", 60);
            vdiskLV.Columns.Add("Path", 280);
            vdiskLV.Columns.Add("Size (MB)", 90, HorizontalAlignment.Right);
            Controls.Add(vdiskLV);

            AddButton(createJB, "&Create", 8, createJB_Click);
            AddButton(attachJB, "&Attach", 40, attachJB_Click);
            AddButton(detachJB, "De&tach", 72, detachJB_Click);
            AddButton(deleteJB, "&Delete", 104, deleteJB_Click);
            AddButton(closeJB, "Close", 248, delegate { Close(); });
            CancelButton = closeJB;

            reloadList();
        }

        private void AddButton(Button button, string text, int top, EventHandler click)
        {
            button.Text = text;
            button.Location = new Point(464, top);
            button.Size = new Size(88, 24);
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.Click += click;
            Controls.Add(button);
        }

        public void reloadList()
        {
            vdiskLV.Items.Clear();
            foreach (VDiskItem item in DataModel.getInstance().vdiskList)
            {
                ListViewItem row = new ListViewItem(item.getLabel());
                row.SubItems.Add(item.getPath());
                row.SubItems.Add("" + (item.getSize() / (1024 * 1024)));
                row.Tag = item;
                vdiskLV.Items.Add(row);
            }
            if (vdiskLV.Items.Count > 0)
            {
                vdiskLV.Items[0].Selected = true;
                vdiskLV.Items[0].Focused = true;
            }
        }

        private VDiskItem selectedItem()
        {
            return (vdiskLV.SelectedItems.Count == 0) ? null : (VDiskItem)vdiskLV.SelectedItems[0].Tag;
        }

        private void createJB_Click(object sender, EventArgs e)
        {
            VDiskForm form = new VDiskForm();
            form.initForm();
            form.ShowDialog(this);
        }

        private void attachJB_Click(object sender, EventArgs e)
        {
            VDiskForm form = new VDiskForm();
            form.initForm_Attach();
            form.ShowDialog(this);
        }

        private void detachJB_Click(object sender, EventArgs e)
        {
            VDiskItem item = selectedItem();
            if (item == null)
                return;
            try
            {
                item.detachVDisk(this, null);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(this, ex);
            }
        }

        private void deleteJB_Click(object sender, EventArgs e)
        {
            VDiskItem item = selectedItem();
            if (item == null)
                return;
            try
            {
                item.deleteVDisk(this, null);
                DataModel.getInstance().removeVDiskItems(new List<VDiskItem> { item });
                DataModel.getInstance().saveToDSSetting(GUICtrl.getInstance().dsSettingCtrl);
                GUICtrl.getInstance().event_reloadVDiskList();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(this, ex);
            }
        }
    }
}
