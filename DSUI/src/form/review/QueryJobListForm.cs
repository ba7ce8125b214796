/*
 * Lists review jobs in an ObjectListView and sends the user's actions on the selected rows to a
 * ReviewCtrl, which setReviewCtrl must supply before the form is shown. Reloads run on worker
 * threads, started once when the form is shown, by the reload button, or by a background loop.
 * That loop repeats while isWork is set and the auto-reload box is checked, and it waits on
 * notifyEvent between passes so stopAutoReload can wake it at once. The list's columns, sort order
 * and grouping are restored from a per-user state file when the form is built. They are saved back
 * to that file when it closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

using BrightIdeasSoftware;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;

using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.form.review {
    public class QueryJobListForm : Form, ILanguageForm {
        private Thread ownerThread = null;

        private ReviewCtrl oaCtrl = null;

        /// <summary>
        /// The background reload thread, its wake-up event and its run flag; startAutoReload sets
        /// them up and stopAutoReload tears them down.
        /// </summary>
        private Thread autoReloadThread = null;
        private AutoResetEvent notifyEvent = new AutoResetEvent(false);
        private Boolean isWork = false;

        /// <summary>
        /// Read in FormClosing to decide whether the auto-reload loop is stopped; the two Close
        /// overloads set it before closing.
        /// </summary>
        private bool isConfirmClose = true;

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.FolderBrowserDialog outputFolderDialog;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem SelectAllMI;
        private BrightIdeasSoftware.OLVColumn becauseCol;
        private BrightIdeasSoftware.OLVColumn requesterCol;
        private BrightIdeasSoftware.OLVColumn startGroupCol;
        private BrightIdeasSoftware.OLVColumn requestTimeCol;
        public System.Windows.Forms.Button reloadJB;
        public System.Windows.Forms.CheckBox isGroupJC;
        public System.Windows.Forms.Button cleanJB;
        public System.Windows.Forms.Button decryptJB;
        public BrightIdeasSoftware.ObjectListView fileListView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button button1;
        private BrightIdeasSoftware.OLVColumn jobTypeCol;
        private System.Windows.Forms.CheckBox isAutoReloadJC;

        /// <summary>
        /// The default sort is set before the saved state is restored, so a saved state file can
        /// replace it. The sort is job type first, then newest request time within each type.
        /// </summary>
        public QueryJobListForm() {
            InitializeComponent();

            
            //设置初始排序
            fileListView.PrimarySortColumn = jobTypeCol;
            fileListView.SecondarySortOrder = SortOrder.Descending;
            fileListView.SecondarySortColumn = requestTimeCol;
            fileListView.LastSortColumn = jobTypeCol;
            try {
                //load setting
                string settingFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                // When no state file exists, the designer defaults stay. A read or restore failure
                // is only logged, so the form still opens.
                if (System.IO.File.Exists(settingFile)) {
                    FileStream fs = System.IO.File.OpenRead(settingFile);
                    byte[] settings = new byte[fs.Length];
                    fs.Read(settings, 0, (int)fs.Length);
                    fs.Close();
                    fileListView.RestoreState(settings);
                    // Keeps the checkbox in step with the restored grouping. Changing it also
                    // fires isGroupJC_CheckedChanged, which rebuilds the list.
                    isGroupJC.Checked = fileListView.ShowGroups;
                }
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
            }

            GUICtrl.getInstance().RTLComponent(this);
        }

        /// <summary>
        /// Column headers get their resources applied one by one. The list is then rebuilt so the
        /// rows are shown again under the new culture.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {
            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryJobListForm));
            resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);
            GUICtrl.getInstance().ApplyResouce(components, resources);
            resources.ApplyResources(this.jobTypeCol, "jobTypeCol");
            resources.ApplyResources(this.requestTimeCol, "requestTimeCol");
            resources.ApplyResources(this.requesterCol, "requesterCol");
            resources.ApplyResources(this.startGroupCol, "startGroupCol");
            resources.ApplyResources(this.becauseCol, "becauseCol");
            fileListView.BuildList(true);
            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(Boolean isVisible) {
            this.Visible = isVisible;
        }

        /// <summary>
        /// Turning decryptJB off also makes autoReload do nothing, because that method checks this
        /// button before starting a reload.
        /// </summary>
        public void enableForm(Boolean enable) {
            decryptJB.Enabled = enable;
            reloadJB.Enabled = enable;
            button1.Enabled = enable;
            button3.Enabled = enable;
            cleanJB.Enabled = enable;
        }

        public void setReviewCtrl(ReviewCtrl dc) {
            this.oaCtrl = dc;
        }

        private void isGroupJC_CheckedChanged(object sender, EventArgs e) {
            fileListView.ShowGroups = isGroupJC.Checked;
            fileListView.BuildList(true);
        }

        /// <summary>
        /// The reload button is disabled before the first load starts; within this form only
        /// enableForm(true) turns it back on. The background loop is started once here, when the
        /// form is first shown.
        /// </summary>
        private void QueryDecryptForm_Shown(object sender, EventArgs e) {
            GUICtrl.getInstance().dsFormLib.formShown(this);
            
            reloadJB.Enabled = false;
            GUICtrl.getInstance().newThread(new ThreadStart(oaCtrl.online_jobListQuery_reloadList)).Start();
            
            startAutoReload();
        }

        private void reloadJB_Click(object sender, EventArgs e) {
            reloadJB.Enabled = false;
            GUICtrl.getInstance().newThread(new ThreadStart(oaCtrl.online_jobListQuery_reloadList)).Start();
        }

        /// <summary>
        /// Used as a guard: no reload is started while decryptJB is disabled, for example after
        /// enableForm(false).
        /// </summary>
        public void autoReload() {
            if (!decryptJB.Enabled) {
                return;
            }
            GUICtrl.getInstance().newThread(new ThreadStart(oaCtrl.online_jobListQuery_autoReloadList)).Start();
         }
  
        private void fileListView_FormatRow(object sender, FormatRowEventArgs e) {
        }

        private void fileListView_FormatCell(object sender, FormatCellEventArgs e) {
        }

        private void button3_Click(object sender, EventArgs e) {
            this.Close(true);
        }

        /// <summary>
        /// Three checks in order: the connection is up, at least one row is selected, and the user
        /// confirms. Only then is the multi-form review called, with true here and false from
        /// cleanJB.
        /// </summary>
        private void decryptJB_Click(object sender, EventArgs e) {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected) {
                GUICtrl.getInstance().showSystemMsgBox(this,GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg1"));
                return;
            }
            if (fileListView.SelectedObjects.Count == 0) {
                GUICtrl.getInstance().showSystemMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg2"));
                return; 
            }
            if (GUICtrl.getInstance().dsFormLib.showSystemCheckMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg3"))) {
                oaCtrl.online_jobListQuery_ReviewMultiForm(true);
            }
        }

        private void cleanJB_Click(object sender, EventArgs e) {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected) {
                GUICtrl.getInstance().showSystemMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg1"));
                return;
            }
            if (fileListView.SelectedObjects.Count == 0) {
                GUICtrl.getInstance().showSystemMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg2"));
                return;
            }
            if (GUICtrl.getInstance().dsFormLib.showSystemCheckMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_QueryJobListForm_Msg4"))) {
                oaCtrl.online_jobListQuery_ReviewMultiForm(false);
            }
        }

        private void QueryDecryptForm_Load(object sender, EventArgs e) {
            this.ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        /// <summary>
        /// Clears the controller's reference to this form and writes the list state (columns, sort
        /// and groups) as raw bytes. A write failure is logged and does not stop the close.
        /// </summary>
        private void QueryDecryptForm_FormClosed(object sender, FormClosedEventArgs e) {
            GUICtrl.getInstance().removeFromLangUIList(this);
            GUICtrl.getInstance().queryJobListForm = null;
            try {
                //save setting
                byte[] settings = fileListView.SaveState();
                String settingFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                FileStream fs = null;
                // An existing file is truncated so an older, longer state leaves no trailing
                // bytes. Otherwise the file is created new.
                if (File.Exists(settingFile)) {
                    fs = new FileStream(settingFile, FileMode.Truncate);
                } else {
                    fs = new FileStream(settingFile, FileMode.CreateNew);
                }
                fs.Write(settings, 0, settings.Length);
                fs.Flush();
                fs.Close();
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
            }
        }

        private void QueryDecryptForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                this.Close(true);
            } 
        }

        /// <summary>
        /// This hides Form.Close, so a call made through a Form-typed reference goes to the base
        /// method instead. This version closes without stopping the auto-reload loop, while
        /// Close(true) from button3 or Escape stops it.
        /// </summary>
        public new void Close() {
            isConfirmClose = false;
            base.Close();
        }

        public void Close(Boolean iscc) {
            isConfirmClose = iscc;
            base.Close();
        }

        /// <summary>
        /// Also runs for a close from the window frame; that uses whatever isConfirmClose holds,
        /// which starts as true.
        /// </summary>
        private void QueryDecryptForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (isConfirmClose) {
                stopAutoReload();
            }
        }

        private void SelectAllMI_Click(object sender, EventArgs e) {
            fileListView.SelectAll();
        }

        /// <summary>
        /// Each row object is taken to be a JobData, and its m_Tooltip becomes the cell's tooltip
        /// text.
        /// </summary>
        private void fileListView_CellToolTipShowing(object sender, ToolTipShowingEventArgs e) {
            e.Text = (e.Item.RowObject as JobData).m_Tooltip;
        }

        private void fileListView_DoubleClick(object sender, EventArgs e) {
            
        }

        private void fileListView_MouseDoubleClick(object sender, MouseEventArgs e) {
            // The hit test at the mouse point returns null for a double-click on empty space, so
            // nothing is sent to the controller then.
            OLVListItem item = fileListView.GetItemAt(e.X, e.Y) as OLVListItem;
            if (item != null) {
                oaCtrl.online_jobListQuery_double_click(item.RowObject as JobData);
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            oaCtrl.online_jobListQuery_web();
        }

        private void isAutoReloadJC_CheckedChanged(object sender, EventArgs e) {

        }

        #region 自动重载列表
        public void startAutoReload() {
            isWork = true;
            autoReloadThread = GUICtrl.getInstance().newThread(new ThreadStart(autoReload_Run));
            autoReloadThread.Start();
        }

        /// <summary>
        /// Clearing isWork first and then signalling the event wakes the loop out of its wait, so
        /// it exits without sleeping a full interval.
        /// </summary>
        public void stopAutoReload() {
            isWork = false;
            if (autoReloadThread != null) {
                notifyEvent.Set();
                autoReloadThread = null;
            }
        }

        /// <summary>
        /// isWork is checked again before each reload, so a stop during the wait does not trigger
        /// one last reload.
        /// </summary>
        public void autoReload_Run() {
            while (isWork) {
                if (isWork && isAutoReloadJC.Checked) {
                    oaCtrl.online_jobListQuery_autoReloadList();
                }
                notifyEvent.WaitOne(ConfigListCtrl.getInstance().JobListAutoReloadInterval);
            }
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each column's AspectName names the getter that ObjectListView calls on a row object to
        /// fill that column. Grouping starts checked and auto-reload starts unchecked.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryJobListForm));
            this.outputFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SelectAllMI = new System.Windows.Forms.ToolStripMenuItem();
            this.becauseCol = new BrightIdeasSoftware.OLVColumn();
            this.requesterCol = new BrightIdeasSoftware.OLVColumn();
            this.startGroupCol = new BrightIdeasSoftware.OLVColumn();
            this.requestTimeCol = new BrightIdeasSoftware.OLVColumn();
            this.reloadJB = new System.Windows.Forms.Button();
            this.isGroupJC = new System.Windows.Forms.CheckBox();
            this.cleanJB = new System.Windows.Forms.Button();
            this.decryptJB = new System.Windows.Forms.Button();
            this.fileListView = new BrightIdeasSoftware.ObjectListView();
            this.jobTypeCol = new BrightIdeasSoftware.OLVColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.isAutoReloadJC = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // outputFolderDialog
            // 
            resources.ApplyResources(this.outputFolderDialog, "outputFolderDialog");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SelectAllMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // SelectAllMI
            // 
            resources.ApplyResources(this.SelectAllMI, "SelectAllMI");
            this.SelectAllMI.Name = "SelectAllMI";
            // 
            // becauseCol
            // 
            this.becauseCol.AspectName = "getReason";
            resources.ApplyResources(this.becauseCol, "becauseCol");
            // 
            // requesterCol
            // 
            this.requesterCol.AspectName = "getRequester";
            resources.ApplyResources(this.requesterCol, "requesterCol");
            this.requesterCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // startGroupCol
            // 
            this.startGroupCol.AspectName = "getStartGroup";
            resources.ApplyResources(this.startGroupCol, "startGroupCol");
            this.startGroupCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // requestTimeCol
            // 
            this.requestTimeCol.AspectName = "getRequestTime";
            resources.ApplyResources(this.requestTimeCol, "requestTimeCol");
            this.requestTimeCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // reloadJB
            // 
            resources.ApplyResources(this.reloadJB, "reloadJB");
            this.reloadJB.Name = "reloadJB";
            this.reloadJB.UseVisualStyleBackColor = true;
            this.reloadJB.Click += new System.EventHandler(this.reloadJB_Click);
            // 
            // isGroupJC
            // 
            resources.ApplyResources(this.isGroupJC, "isGroupJC");
            this.isGroupJC.Checked = true;
            this.isGroupJC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isGroupJC.Name = "isGroupJC";
            this.isGroupJC.UseVisualStyleBackColor = true;
            this.isGroupJC.CheckedChanged += new System.EventHandler(this.isGroupJC_CheckedChanged);
            // 
            // cleanJB
            // 
            resources.ApplyResources(this.cleanJB, "cleanJB");
            this.cleanJB.Name = "cleanJB";
            this.cleanJB.UseVisualStyleBackColor = true;
            this.cleanJB.Click += new System.EventHandler(this.cleanJB_Click);
            // 
            // decryptJB
            // 
            resources.ApplyResources(this.decryptJB, "decryptJB");
            this.decryptJB.Name = "decryptJB";
            this.decryptJB.UseVisualStyleBackColor = true;
            this.decryptJB.Click += new System.EventHandler(this.decryptJB_Click);
            // 
            // fileListView
            // 
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.AllColumns.Add(this.jobTypeCol);
            this.fileListView.AllColumns.Add(this.requestTimeCol);
            this.fileListView.AllColumns.Add(this.requesterCol);
            this.fileListView.AllColumns.Add(this.startGroupCol);
            this.fileListView.AllColumns.Add(this.becauseCol);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.CellEditUseWholeCell = false;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.jobTypeCol,
            this.requestTimeCol,
            this.requesterCol,
            this.startGroupCol,
            this.becauseCol});
            this.fileListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.fileListView.FullRowSelect = true;
            this.fileListView.HideSelection = false;
            this.fileListView.IsSimpleDropSink = true;
            this.fileListView.Name = "fileListView";
            this.fileListView.OverlayText.Text = resources.GetString("resource.Text");
            this.fileListView.RowHeight = 17;
            this.fileListView.ShowItemCountOnGroups = true;
            this.fileListView.SortGroupItemsByPrimaryColumn = false;
            this.fileListView.UseAlternatingBackColors = true;
            this.fileListView.UseCellFormatEvents = true;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.UseOverlays = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.fileListView_CellToolTipShowing);
            this.fileListView.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.fileListView_FormatCell);
            this.fileListView.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.fileListView_FormatRow);
            this.fileListView.DoubleClick += new System.EventHandler(this.fileListView_DoubleClick);
            this.fileListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.fileListView_MouseDoubleClick);
            // 
            // jobTypeCol
            // 
            this.jobTypeCol.AspectName = "getJobType";
            resources.ApplyResources(this.jobTypeCol, "jobTypeCol");
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.isAutoReloadJC);
            this.groupBox1.Controls.Add(this.reloadJB);
            this.groupBox1.Controls.Add(this.isGroupJC);
            this.groupBox1.Controls.Add(this.cleanJB);
            this.groupBox1.Controls.Add(this.decryptJB);
            this.groupBox1.Controls.Add(this.fileListView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // isAutoReloadJC
            // 
            resources.ApplyResources(this.isAutoReloadJC, "isAutoReloadJC");
            this.isAutoReloadJC.Name = "isAutoReloadJC";
            this.isAutoReloadJC.UseVisualStyleBackColor = true;
            this.isAutoReloadJC.CheckedChanged += new System.EventHandler(this.isAutoReloadJC_CheckedChanged);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // QueryJobListForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryJobListForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryDecryptForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QueryDecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.QueryDecryptForm_Load);
            this.Shown += new System.EventHandler(this.QueryDecryptForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QueryDecryptForm_KeyDown);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
