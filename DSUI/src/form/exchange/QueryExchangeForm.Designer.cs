using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace DSUI.com.lanmeno.dsclient.ui.form.exchange
{
    public partial class QueryExchangeForm
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 組件屬性設計項目
        /// </summary>
        #region PROPERTIES_FIELD
        public Button reloadJB;
        public CheckBox isGroupJC;
        public Button cleanJB;
        public Button decryptJB;
        public FastObjectListView fileListView;
        public OLVColumn fileCol;
        private OLVColumn stateCol;
        private OLVColumn fileStateCol;
        private OLVColumn requestDateCol;
        private OLVColumn extCol;
        private OLVColumn sizeCol;
        private OLVColumn pathCol;
        private OLVColumn becauseCol;
        private OLVColumn startCol;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem SelectAllMI;
        private Button button3;
        public FolderBrowserDialog browseDirDialog;
        public OLVColumn endCol;
        private OLVColumn openCountCol;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem showMsgMI;
        public OLVColumn passwordCol;
        public OLVColumn macAddressCol;
        private OLVColumn stateReason;
        private GroupBox groupBox1;
        private OLVColumn aclCol;
        private OLVColumn wmTemplateCol;
        #endregion

		/// <summary>
		/// 清除任何使用中的資源。
		/// </summary>
		/// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form 設計工具產生的程式碼
		/// <summary>
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器
		/// 修改這個方法的內容。
		/// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryExchangeForm));
            this.startCol = new OLVColumn();
            this.groupBox1 = new GroupBox();
            this.reloadJB = new Button();
            this.isGroupJC = new CheckBox();
            this.cleanJB = new Button();
            this.decryptJB = new Button();
            this.fileListView = new BrightIdeasSoftware.FastObjectListView();
            this.fileCol = new BrightIdeasSoftware.OLVColumn();
            this.stateCol = new BrightIdeasSoftware.OLVColumn();
            this.fileStateCol = new BrightIdeasSoftware.OLVColumn();
            this.requestDateCol = new BrightIdeasSoftware.OLVColumn();
            this.extCol = new BrightIdeasSoftware.OLVColumn();
            this.sizeCol = new BrightIdeasSoftware.OLVColumn();
            this.endCol = new BrightIdeasSoftware.OLVColumn();
            this.openCountCol = new BrightIdeasSoftware.OLVColumn();
            this.passwordCol = new BrightIdeasSoftware.OLVColumn();
            this.macAddressCol = new BrightIdeasSoftware.OLVColumn();
            this.aclCol = new OLVColumn();
            this.wmTemplateCol = new OLVColumn();
            this.pathCol = new BrightIdeasSoftware.OLVColumn();
            this.becauseCol = new BrightIdeasSoftware.OLVColumn();
            this.stateReason = new OLVColumn();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.SelectAllMI = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.showMsgMI = new ToolStripMenuItem();
            this.button3 = new Button();
            this.browseDirDialog = new FolderBrowserDialog();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // startCol
            // 
            this.startCol.AspectName = "getStartDate";
            resources.ApplyResources(this.startCol, "startCol");
            this.startCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Center);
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
            this.fileListView.AllColumns.Add(this.fileCol);
            this.fileListView.AllColumns.Add(this.stateCol);
            this.fileListView.AllColumns.Add(this.fileStateCol);
            this.fileListView.AllColumns.Add(this.requestDateCol);
            this.fileListView.AllColumns.Add(this.extCol);
            this.fileListView.AllColumns.Add(this.sizeCol);
            this.fileListView.AllColumns.Add(this.startCol);
            this.fileListView.AllColumns.Add(this.endCol);
            this.fileListView.AllColumns.Add(this.openCountCol);
            this.fileListView.AllColumns.Add(this.passwordCol);
            this.fileListView.AllColumns.Add(this.macAddressCol);
            this.fileListView.AllColumns.Add(this.aclCol);
            this.fileListView.AllColumns.Add(this.wmTemplateCol);
            this.fileListView.AllColumns.Add(this.pathCol);
            this.fileListView.AllColumns.Add(this.becauseCol);
            this.fileListView.AllColumns.Add(this.stateReason);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.CellEditUseWholeCell = false;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileCol,
            this.stateCol,
            this.fileStateCol,
            this.requestDateCol,
            this.extCol,
            this.sizeCol,
            this.startCol,
            this.endCol,
            this.openCountCol,
            this.passwordCol,
            this.macAddressCol,
            this.aclCol,
            this.wmTemplateCol,
            this.pathCol,
            this.becauseCol,
            this.stateReason});
            this.fileListView.ContextMenuStrip = this.contextMenuStrip1;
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
            this.fileListView.VirtualMode = true;
            this.fileListView.CellToolTipShowing += new System.EventHandler<ToolTipShowingEventArgs>(this.fileListView_CellToolTipShowing);
            this.fileListView.FormatCell += new System.EventHandler<FormatCellEventArgs>(this.fileListView_FormatCell);
            this.fileListView.FormatRow += new System.EventHandler<FormatRowEventArgs>(this.fileListView_FormatRow);
            this.fileListView.DoubleClick += new System.EventHandler(this.fileListView_DoubleClick);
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
            this.requestDateCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Center);
            // 
            // extCol
            // 
            this.extCol.AspectName = "getExt";
            resources.ApplyResources(this.extCol, "extCol");
            this.extCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Center);
            // 
            // sizeCol
            // 
            this.sizeCol.AspectName = "getSize";
            resources.ApplyResources(this.sizeCol, "sizeCol");
            this.sizeCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Right);
            // 
            // endCol
            // 
            this.endCol.AspectName = "getEndDate";
            resources.ApplyResources(this.endCol, "endCol");
            this.endCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Center);
            // 
            // openCountCol
            // 
            this.openCountCol.AspectName = "getOpenCount";
            resources.ApplyResources(this.openCountCol, "openCountCol");
            this.openCountCol.HeaderTextAlign = new System.Nullable<HorizontalAlignment>(HorizontalAlignment.Right);
            // 
            // passwordCol
            // 
            this.passwordCol.AspectName = "getPassword";
            resources.ApplyResources(this.passwordCol, "passwordCol");
            // 
            // macAddressCol
            // 
            this.macAddressCol.AspectName = "getMacAddress";
            resources.ApplyResources(this.macAddressCol, "macAddressCol");
            // 
            // aclCol
            // 
            this.aclCol.AspectName = "getAcl";
            resources.ApplyResources(this.aclCol, "aclCol");
            // 
            // wmTemplateCol
            // 
            this.wmTemplateCol.AspectName = "getWMTemplate";
            resources.ApplyResources(this.wmTemplateCol, "wmTemplateCol");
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
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // SelectAllMI
            // 
            resources.ApplyResources(this.SelectAllMI, "SelectAllMI");
            this.SelectAllMI.Name = "SelectAllMI";
            this.SelectAllMI.Click += new System.EventHandler(this.SelectAllMI_Click);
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
            this.showMsgMI.Click += new System.EventHandler(this.showMsgMI_Click);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // browseDirDialog
            // 
            resources.ApplyResources(this.browseDirDialog, "browseDirDialog");
            // 
            // QueryExchangeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryExchangeForm";
            this.FormClosing += new FormClosingEventHandler(this.QueryDecryptForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.QueryDecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.QueryDecryptForm_Load);
            this.Shown += new System.EventHandler(this.QueryDecryptForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QueryDecryptForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
