/*
 * A Windows Forms dialog that shows and edits a list of include directories, drawing one row per
 * IncludeDir in an ObjectListView. The caller constructs it and then calls initIncludeListForm,
 * which must come first because it creates the data model that initIncludeList, setIncludeList and
 * the closing check rely on; setIncludeListCtrl must also be called before the form closes. Adding
 * and removing go through the controller, which owns includeList, after which the form rebinds or
 * rebuilds the view. The data model decides each row's availability icon and whether unsaved
 * changes need a confirmation on close. The list view layout is restored from a per-user state
 * file at init and written back when the form closes.
 */
using DSLib.com.lanmeno.dslib.form.include.data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.include;

namespace DSLib.com.lanmeno.dslib.form.include {
    /// <summary>
    /// Implements ILanguageForm so that, once registered in Load, the library can call
    /// changeLanguage to reapply localized resources at runtime.
    /// </summary>
    public class IncludeListForm : Form, ILanguageForm {
        /** 表單函式庫 */
        private DSFormLib dsLib;
        /** include 清單傳至此處統一操作 */
        private IncludeListDataModel dataModel;
        /** 是否唯讀 */
        private bool isReadOnly;
        /** 父執行緒(主看顧器) */
        private Thread ownerThread;
        /** include list 控制器 */
        private IncludeListCtrl includeListCtrl;

        /** 表單元件 */
        private IContainer components;
        private Button okJB;
        private Button cancelJB;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private GroupBox groupBox1;
        private Panel panel4;
        private Button addJB;
        private Button deleteJB;
        private Panel panel5;
        public BrightIdeasSoftware.ObjectListView dirListView;
        public BrightIdeasSoftware.OLVColumn dirCol;
        public FolderBrowserDialog folderBrowserDialog1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem deleteMI;
        /// <summary>
        /// Holds the two row icons: index 0 is the normal icon and index 1 marks an unavailable
        /// path, as chosen by dirCol.ImageGetter.
        /// </summary>
        private ImageList imageList1;
        public ToolStripMenuItem checkPathMI;

        /** 關閉表單時是否需進行確認 */
        private bool isConfirmClose = true;
        /** 建構函數 */
        public IncludeListForm() {
            InitializeComponent();
        }
        /** 初始化表單 */
        public void initIncludeListForm(DSFormLib lib, bool isRD) {
            this.dsLib = lib;
            this.isReadOnly = isRD;
            // The model is created here, so initIncludeList, setIncludeList and the FormClosing
            // check fail if this method has not run.
            dataModel = new IncludeListDataModel(dsLib);
            /** 設定 row 的渲染 */
            dirListView.RowFormatter = delegate(BrightIdeasSoftware.OLVListItem item) {
                // Rows whose IncludeDir.type is 1 get an explanatory tooltip, and
                // dirListView_FormatCell also draws them in gray; every other row has its tooltip
                // cleared.
                if ((item.RowObject as IncludeDir).type == 1) {
                    (item as ListViewItem).ToolTipText = dsLib.getResString("IncludeListForm_Msg1");
                } else {
                    (item as ListViewItem).ToolTipText = "";
                }
            };
            /** 設定 image 的渲染 */
            dirCol.ImageGetter = delegate(object x) {
                // Entries added in this session always get icon 0; existing entries get icon 1
                // when the model's available list lacks their path, and icon 0 otherwise.
                if(!((IncludeDir)x).isNew) {
                    if (!dataModel.isInAvailableList(((IncludeDir)x).path)) {
                        return imageList1.Images[1];
                    } else {
                        return imageList1.Images[0];
                    }
                } else {
                    return imageList1.Images[0];
                }
            };
            // Read-only mode disables OK, add and delete, and dirListView_CanDrop rejects drops;
            // the context menu items stay enabled.
            if (isReadOnly) {
                okJB.Enabled = false;
                addJB.Enabled = false;
                deleteJB.Enabled = false;
            }
            try {
                // The whole state file is read into memory and handed to RestoreState; any
                // exception is logged and the list keeps its designer layout.
                string file = dsLib.getFormOwner().getUserConfigPath("IncludeListForm.state");
                if (File.Exists(file)) {
                    FileStream fs = File.OpenRead(file);
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    fs.Close();
                    dirListView.RestoreState(bytes);
                }
            } catch (System.Exception e) {
                dsLib.logException(e);
            }
            dsLib.RTLComponent(this);
        }
        /** 切換語系 */
        void ILanguageForm.changeLanguage(CultureInfo info) {
            // ownerThread is captured in Load, so before Load runs the thread's culture is left
            // unchanged and only the resources are reapplied.
            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IncludeListForm));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);

            // The column header is reapplied separately, and BuildList(true) redraws the rows
            // while keeping the current state.
            resources.ApplyResources(dirCol, "dirCol");
            dirListView.BuildList(true);
            dsLib.RTLComponent(this);
        }
        /** 設定顯示 */
        public void setVisible(bool isVisible) {
            this.Visible = isVisible;
        }
        /** 設定來源 */
        public void setIncludeListCtrl(IncludeListCtrl ctrl) {
            this.includeListCtrl = ctrl;
        }
        /** 初始化 include list */
        public void initIncludeList(List<IncludeDir> includeList) {
            // The four reads run in this fixed order; readAvailableList feeds the
            // isInAvailableList lookups that choose each row's icon.
            dataModel.readServerIncludeList();
            dataModel.readIncludeList();
            dataModel.prepareIncludeList(includeList);
            dataModel.readAvailableList();
        }
        /** 設定 include list */
        public void setIncludeList(List<IncludeDir> includeList) {
            dataModel.setIncludeList(includeList);
        }
        /** 設定 row 的顏色 */
        private void dirListView_FormatCell(object sender, BrightIdeasSoftware.FormatCellEventArgs e) {
            // The type check guards against rows that are not IncludeDir, so only type 1 entries
            // turn gray.
            if (e.Item.RowObject is IncludeDir && (e.Item.RowObject as IncludeDir).type == 1) {
                e.Item.ForeColor = Color.Gray;
            }
        }
        /** 允許拖曳加入清單 */
        private void dirListView_CanDrop(object sender, BrightIdeasSoftware.OlvDropEventArgs e) {
            if (isReadOnly) {
                e.Effect = DragDropEffects.None;
                return;
            }
            // A drop is accepted only when every dropped path is an existing directory; a single
            // file in the selection rejects the whole drop.
            if(e.DataObject != null && e.DataObject is DataObject && ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop)) {
                StringCollection fileList = ((DataObject)e.DataObject).GetFileDropList();
                foreach (string file in fileList) {
                    if (!Directory.Exists(file)) {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }
                // The hint lists at most three paths. With 5 folders, paths 1 to 3 are added while
                // count is 0, 1 and 2; at the fourth, count is 3, so "..." is appended and the
                // loop stops. With exactly 3 folders the loop ends with no "..." line.
                string message = "";
                int count = 0;
                foreach (string str in fileList) {
                    if (count < 3) {
                        message += str.ToString() + "\n";
                    } else {
                        message += "...\n";
                        break;
                    }
                    count++;
                }
                e.InfoMessage = message;
                e.Effect = DragDropEffects.Move;
                return;
            }
            e.Effect = DragDropEffects.None;
        }
        /** 拖曳放入目錄 */
        private void dirListView_Dropped(object sender, BrightIdeasSoftware.OlvDropEventArgs e) {
            if (e.DataObject != null && e.DataObject is DataObject && ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop)) {
                // The controller adds every dropped path and returns the new entries; the view is
                // rebound to the controller's list, the new rows are selected and the first one is
                // scrolled into view.
                string[] fileList = (string[])((DataObject)e.DataObject).GetData(DataFormats.FileDrop, false);
                List<IncludeDir> newDirs = includeListCtrl.addToIncludeList(fileList);
                dirListView.SetObjects(includeListCtrl.includeList);
                dirListView.BuildList(true);
                dirListView.SelectObjects(newDirs);
                dirListView.Select();
                dirListView.EnsureModelVisible(newDirs[0]);
                this.Focus();
            }
        }
        /** 打開表單 */
        private void IncludeListForm_Load(object sender, EventArgs e) {
            // The UI thread is stored so changeLanguage can later set its culture and UI culture.
            this.ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }
        /** 注銷表單 */
        private void IncludeListForm_FormClosed(object sender, FormClosedEventArgs e) {
            // Unregisters from language updates and clears the controller's back reference to this
            // form.
            dsLib.removeFromLangUIList(this);
            includeListCtrl.includeListForm = null;
            try {
                byte[] bytes = dirListView.SaveState();
                string file = dsLib.getFormOwner().getUserConfigPath("IncludeListForm.state");
                FileStream fs = null;
                // An existing state file is truncated and overwritten, otherwise a new one is
                // created; write errors are only logged, so closing still completes.
                if (File.Exists(file)) {
                    fs = new FileStream(file, FileMode.Truncate);
                } else {
                    fs = new FileStream(file, FileMode.CreateNew);
                }
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();
            } catch (System.Exception ex) {
                dsLib.logException(ex);
            }
        }


        /** 表單按鍵檢測 */
        private void IncludeListForm_KeyDown(object sender, KeyEventArgs e) {
            // KeyPreview is on, so Escape reaches this handler from any child control and closes
            // with the unsaved-changes prompt.
            if (e.KeyCode == Keys.Escape) {
                Close(true);
            }
        }
        /** 透過按鈕關閉表單 */
        private void closeJB_Click(object sender, EventArgs e) {
            Close(true);
        }
        /// <summary>
        /// Hides Form.Close with new and skips the prompt; a call through a Form-typed reference
        /// binds to Form.Close and leaves isConfirmClose unchanged, true by default.
        /// </summary>
        public new void Close() {
            this.isConfirmClose = false;
            base.Close();
        }
        public void Close(bool iscc) {
            this.isConfirmClose = iscc;
            base.Close();
        }
        /** 表單關閉檢測 */
        private void IncludeListForm_FormClosing(object sender, FormClosingEventArgs e) {
            // The prompt appears only when confirmation is requested and the model reports that
            // the controller's list differs; if the message box returns false, closing is
            // cancelled.
            if (isConfirmClose && dataModel.isChangeIncludeList(includeListCtrl.includeList) && !dsLib.showSystemCheckMsgBox(dsLib.getResString("InfoMsg_EncryptForm_Msg1"))) {
                e.Cancel = true;
                return;
            }
        }
        /** 表單打開完成時進行註冊 */
        private void IncludeListForm_Shown(object sender, EventArgs e) {
            dsLib.formShown(this);
        }

        /** 點選確定按鈕 */
        private void okJB_Click(object sender, EventArgs e) {
            // OK asks the controller to apply the list, shows a tray balloon, and then closes
            // without the prompt because the changes were applied.
            includeListCtrl.online_Set();
            dsLib.getFormOwner().setNotifyIconBalloonTip(dsLib.getResString("IncludeListForm_Msg2"));
            Close(false);
        }
        /** 點選插入目錄 */
        private void addJB_Click(object sender, EventArgs e) {
            // The controller returns the one entry it created for the chosen folder, and the view
            // is rebound, selected and scrolled to it.
            DialogResult result = folderBrowserDialog1.ShowDialog();
            if (DialogResult.OK == result) {
                IncludeDir newDir = includeListCtrl.addToIncludeList(folderBrowserDialog1.SelectedPath);
                dirListView.SetObjects(includeListCtrl.includeList);
                dirListView.BuildList(true);
                dirListView.SelectObject(newDir);
                dirListView.Select();
                dirListView.EnsureModelVisible(newDir);
            }
        }
        /** 點選刪除目錄 */
        private void deleteJB_Click(object sender, EventArgs e) {
            // An empty list returns silently, while a non-empty list with no selection shows a
            // message instead of deleting anything.
            if(includeListCtrl.includeList.Count == 0) {
                return;
            }
            IList objects = dirListView.SelectedObjects;
            if(objects == null || objects.Count == 0) {
                dsLib.showSystemMsgBox(dsLib.getResString("IncludeListForm_Msg3"));
                return;
            }
            includeListCtrl.removeFromIncludeList(objects);
            // Removal goes through the controller, and BuildList(true) rebuilds the rows from the
            // objects already bound.
            dirListView.BuildList(true);
        }
        /** 表單功能表刪除事件 */
        private void deleteMI_Click(object sender, EventArgs e) {
            // The context menu reuses the button handler; it ignores sender and args, so passing
            // null is harmless.
            deleteJB_Click(null, null);
        }
        /** 檢測路徑是否存在 */
        private void checkPathMI_Click(object sender, EventArgs e) {
            IList objects = dirListView.SelectedObjects;
            // The path check runs only when exactly one row is selected; with zero or several rows
            // a message is shown instead.
            if(objects != null && objects.Count == 1) {
                IncludeDir dir = dirListView.SelectedObject as IncludeDir;
                includeListCtrl.checkPathExist(dir);
            } else {
                dsLib.showSystemMsgBox(dsLib.getResString("IncludeListForm_Msg4"));
            }
        }

        /** 釋放資源 */
        protected override void Dispose(bool disposing) {
            // components owns the context menu and image list, so disposing it releases them along
            // with the form.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /** 初始化表單元件 */
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IncludeListForm));
            okJB = new Button();
            cancelJB = new Button();
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            groupBox1 = new GroupBox();
            dirListView = new BrightIdeasSoftware.ObjectListView();
            dirCol = new BrightIdeasSoftware.OLVColumn();
            contextMenuStrip1 = new ContextMenuStrip(components);
            deleteMI = new ToolStripMenuItem();
            checkPathMI = new ToolStripMenuItem();
            panel5 = new Panel();
            panel4 = new Panel();
            addJB = new Button();
            deleteJB = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            imageList1 = new ImageList(components);
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)dirListView).BeginInit();
            contextMenuStrip1.SuspendLayout();
            panel5.SuspendLayout();
            panel4.SuspendLayout();
            this.SuspendLayout();
            // okJB
            resources.ApplyResources(okJB, "okJB");
            okJB.Name = "okJB";
            okJB.UseVisualStyleBackColor = true;
            okJB.Click += new EventHandler(okJB_Click);
            // cancelJB
            resources.ApplyResources(cancelJB, "cancelJB");
            cancelJB.Name = "cancelJB";
            cancelJB.UseVisualStyleBackColor = true;
            cancelJB.Click += new EventHandler(closeJB_Click);
            // panel1
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(okJB);
            panel1.Controls.Add(cancelJB);
            panel1.Name = "panel1";
            // panel2
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(panel1);
            panel2.Name = "panel2";
            // panel3
            resources.ApplyResources(panel3, "panel3");
            panel3.Controls.Add(tabControl1);
            panel3.Name = "panel3";
            // tabControl1
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.SizeMode = TabSizeMode.Fixed;
            // tabPage1
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Controls.Add(groupBox1);
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // groupBox1
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(dirListView);
            groupBox1.Controls.Add(panel5);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // dirListView
            resources.ApplyResources(dirListView, "dirListView");
            dirListView.AllColumns.Add(dirCol);
            dirListView.AllowColumnReorder = true;
            dirListView.AlternateRowBackColor = Color.FromArgb(255, 224, 192);
            dirListView.BackColor = SystemColors.Info;
            dirListView.Columns.AddRange(new ColumnHeader[] { dirCol });
            dirListView.ContextMenuStrip = contextMenuStrip1;
            dirListView.Cursor = Cursors.Default;
            dirListView.EmptyListMsgFont = new Font("Arial", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dirListView.FullRowSelect = true;
            dirListView.HideSelection = false;
            dirListView.IsSimpleDropSink = true;
            dirListView.Name = "dirListView";
            dirListView.OverlayText.Text = resources.GetString("resource.Text");
            dirListView.OwnerDraw = true;
            dirListView.RowHeight = 17;
            dirListView.ShowGroups = false;
            dirListView.ShowItemCountOnGroups = true;
            dirListView.ShowItemToolTips = true;
            dirListView.UseAlternatingBackColors = true;
            dirListView.UseCellFormatEvents = true;
            dirListView.UseCompatibleStateImageBehavior = false;
            dirListView.UseOverlays = false;
            dirListView.View = View.Details;
            dirListView.CanDrop += new EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(dirListView_CanDrop);
            dirListView.Dropped += new EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(dirListView_Dropped);
            dirListView.FormatCell += new EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(dirListView_FormatCell);
            // dirCol
            dirCol.AspectName = "getPath";
            resources.ApplyResources(dirCol, "dirCol");
            dirCol.Sortable = false;
            dirCol.UseInitialLetterForGroup = true;
            // contextMenuStrip1
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { deleteMI, checkPathMI });
            contextMenuStrip1.Name = "contextMenuStrip1";
            // deleteMI
            resources.ApplyResources(deleteMI, "deleteMI");
            deleteMI.Name = "deleteMI";
            deleteMI.Click += new EventHandler(deleteMI_Click);
            // checkPathMI
            resources.ApplyResources(checkPathMI, "checkPathMI");
            checkPathMI.Name = "checkPathMI";
            checkPathMI.Click += new EventHandler(checkPathMI_Click);
            // panel5
            resources.ApplyResources(panel5, "panel5");
            panel5.Controls.Add(panel4);
            panel5.Name = "panel5";
            // panel4
            resources.ApplyResources(panel4, "panel4");
            panel4.Controls.Add(addJB);
            panel4.Controls.Add(deleteJB);
            panel4.Name = "panel4";
            // addJB
            resources.ApplyResources(addJB, "addJB");
            addJB.Name = "addJB";
            addJB.UseVisualStyleBackColor = true;
            addJB.Click += new EventHandler(addJB_Click);
            // deleteJB
            resources.ApplyResources(deleteJB, "deleteJB");
            deleteJB.Name = "deleteJB";
            deleteJB.UseVisualStyleBackColor = true;
            deleteJB.Click += new EventHandler(deleteJB_Click);
            // folderBrowserDialog1
            resources.ApplyResources(folderBrowserDialog1, "folderBrowserDialog1");
            // imageList1
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "1374848244_102.png");
            imageList1.Images.SetKeyName(1, "1374848006_cross.png");
            // IncludeListForm
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(panel3);
            this.Controls.Add(panel2);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IncludeListForm";
            this.FormClosing += new FormClosingEventHandler(IncludeListForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(IncludeListForm_FormClosed);
            this.Load += new EventHandler(IncludeListForm_Load);
            this.Shown += new EventHandler(IncludeListForm_Shown);
            this.KeyDown += new KeyEventHandler(IncludeListForm_KeyDown);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            ((ISupportInitialize)dirListView).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            panel5.ResumeLayout(false);
            panel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
