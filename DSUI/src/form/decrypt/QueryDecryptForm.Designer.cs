namespace DSUI.com.lanmeno.dsclient.ui.form.decrypt
{
    partial class QueryDecryptForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        public BrightIdeasSoftware.FastObjectListView fileListView;
        private BrightIdeasSoftware.OLVColumn stateCol;
        public BrightIdeasSoftware.OLVColumn fileCol;
        private BrightIdeasSoftware.OLVColumn extCol;
        private BrightIdeasSoftware.OLVColumn dateCol;
        private BrightIdeasSoftware.OLVColumn sizeCol;
        private BrightIdeasSoftware.OLVColumn pathCol;
        private BrightIdeasSoftware.OLVColumn fileStateCol;
        private BrightIdeasSoftware.OLVColumn requestDateCol;
        private BrightIdeasSoftware.OLVColumn becauseCol;
        public System.Windows.Forms.CheckBox isGroupJC;
        private System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button reloadJB;
        public System.Windows.Forms.Button cleanJB;
        public System.Windows.Forms.Button decryptJB;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem SelectAllMI;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        public System.Windows.Forms.ToolStripMenuItem showMsgMI;
        private BrightIdeasSoftware.OLVColumn stateReason;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryDecryptForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.reloadJB = new System.Windows.Forms.Button();
            this.isGroupJC = new System.Windows.Forms.CheckBox();
            this.cleanJB = new System.Windows.Forms.Button();
            this.decryptJB = new System.Windows.Forms.Button();
            this.fileListView = new BrightIdeasSoftware.FastObjectListView();
            this.fileCol = new BrightIdeasSoftware.OLVColumn();
            this.stateCol = new BrightIdeasSoftware.OLVColumn();
            this.fileStateCol = new BrightIdeasSoftware.OLVColumn();
            this.requestDateCol = new BrightIdeasSoftware.OLVColumn();
            this.extCol = new BrightIdeasSoftware.OLVColumn();
            this.dateCol = new BrightIdeasSoftware.OLVColumn();
            this.sizeCol = new BrightIdeasSoftware.OLVColumn();
            this.pathCol = new BrightIdeasSoftware.OLVColumn();
            this.becauseCol = new BrightIdeasSoftware.OLVColumn();
            this.stateReason = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SelectAllMI = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showMsgMI = new System.Windows.Forms.ToolStripMenuItem();
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.reloadJB);
            this.groupBox1.Controls.Add(this.isGroupJC);
            this.groupBox1.Controls.Add(this.cleanJB);
            this.groupBox1.Controls.Add(this.decryptJB);
            this.groupBox1.Controls.Add(this.fileListView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // reloadJB
            // 
            resources.ApplyResources(this.reloadJB, "reloadJB");
            this.reloadJB.Name = "reloadJB";
            this.reloadJB.UseVisualStyleBackColor = true;
            this.reloadJB.Click += new System.EventHandler(this.ReloadJBClick);
            // 
            // isGroupJC
            // 
            resources.ApplyResources(this.isGroupJC, "isGroupJC");
            this.isGroupJC.Checked = true;
            this.isGroupJC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isGroupJC.Name = "isGroupJC";
            this.isGroupJC.UseVisualStyleBackColor = true;
            this.isGroupJC.CheckedChanged += new System.EventHandler(this.IsGroupJCCheckedChanged);
            // 
            // cleanJB
            // 
            resources.ApplyResources(this.cleanJB, "cleanJB");
            this.cleanJB.Name = "cleanJB";
            this.cleanJB.UseVisualStyleBackColor = true;
            this.cleanJB.Click += new System.EventHandler(this.CleanJBClick);
            // 
            // decryptJB
            // 
            resources.ApplyResources(this.decryptJB, "decryptJB");
            this.decryptJB.Name = "decryptJB";
            this.decryptJB.UseVisualStyleBackColor = true;
            this.decryptJB.Click += new System.EventHandler(this.DecryptJBClick);
            // 
            // fileListView
            // 
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.AllColumns.Add(this.fileCol);
            this.fileListView.AllColumns.Add(this.stateCol);
            this.fileListView.AllColumns.Add(this.fileStateCol);
            this.fileListView.AllColumns.Add(this.requestDateCol);
            this.fileListView.AllColumns.Add(this.extCol);
            this.fileListView.AllColumns.Add(this.dateCol);
            this.fileListView.AllColumns.Add(this.sizeCol);
            this.fileListView.AllColumns.Add(this.pathCol);
            this.fileListView.AllColumns.Add(this.becauseCol);
            this.fileListView.AllColumns.Add(this.stateReason);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileCol,
            this.stateCol,
            this.fileStateCol,
            this.requestDateCol,
            this.extCol,
            this.dateCol,
            this.sizeCol,
            this.pathCol,
            this.becauseCol,
            this.stateReason});
            this.fileListView.ContextMenuStrip = this.contextMenuStrip1;
            this.fileListView.FullRowSelect = true;
            this.fileListView.HideSelection = false;
            this.fileListView.IsSimpleDropSink = true;
            this.fileListView.Name = "fileListView";
            this.fileListView.OverlayText.Text = resources.GetString("resource.Text");
            this.fileListView.OwnerDraw = true;
            this.fileListView.RowHeight = 17;
            this.fileListView.ShowItemCountOnGroups = true;
            this.fileListView.SortGroupItemsByPrimaryColumn = false;
            this.fileListView.UseAlternatingBackColors = true;
            this.fileListView.UseCellFormatEvents = true;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.UseOverlays = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.VirtualMode = true;
            this.fileListView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.FileListViewCellToolTipShowing);
            this.fileListView.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.FileListViewFormatCell);
            this.fileListView.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.FileListViewFormatRow);
            this.fileListView.DoubleClick += new System.EventHandler(this.FileListViewDoubleClick);
            // 
            // fileCol
            // 
            this.fileCol.AspectName = "getFileName";
            resources.ApplyResources(this.fileCol, "fileCol");
            this.fileCol.UseInitialLetterForGroup = true;
            // 
            // stateCol
            // 
            this.stateCol.AspectName = "getState";
            resources.ApplyResources(this.stateCol, "stateCol");
            // 
            // fileStateCol
            // 
            this.fileStateCol.AspectName = "getFileState";
            resources.ApplyResources(this.fileStateCol, "fileStateCol");
            // 
            // requestDateCol
            // 
            this.requestDateCol.AspectName = "getRequestTime";
            resources.ApplyResources(this.requestDateCol, "requestDateCol");
            this.requestDateCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // extCol
            // 
            this.extCol.AspectName = "getExt";
            resources.ApplyResources(this.extCol, "extCol");
            this.extCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // dateCol
            // 
            this.dateCol.AspectName = "getDemandDate";
            resources.ApplyResources(this.dateCol, "dateCol");
            this.dateCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // sizeCol
            // 
            this.sizeCol.AspectName = "getSize";
            resources.ApplyResources(this.sizeCol, "sizeCol");
            this.sizeCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // pathCol
            // 
            this.pathCol.AspectName = "getPath";
            resources.ApplyResources(this.pathCol, "pathCol");
            // 
            // becauseCol
            // 
            this.becauseCol.AspectName = "getReason";
            resources.ApplyResources(this.becauseCol, "becauseCol");
            // 
            // stateReason
            // 
            this.stateReason.AspectName = "getStateReason";
            resources.ApplyResources(this.stateReason, "stateReason");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SelectAllMI,
            this.toolStripSeparator1,
            this.showMsgMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1Opening);
            // 
            // SelectAllMI
            // 
            resources.ApplyResources(this.SelectAllMI, "SelectAllMI");
            this.SelectAllMI.Name = "SelectAllMI";
            this.SelectAllMI.Click += new System.EventHandler(this.SelectAllMIClick);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // showMsgMI
            // 
            resources.ApplyResources(this.showMsgMI, "showMsgMI");
            this.showMsgMI.Name = "showMsgMI";
            this.showMsgMI.Click += new System.EventHandler(this.ShowMsgMIClick);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.Button3Click);
            // 
            // QueryDecryptForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryDecryptForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryDecryptForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QueryDecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.QueryDecryptForm_Load);
            this.Shown += new System.EventHandler(this.QueryDecryptFormShown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QueryDecryptForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
