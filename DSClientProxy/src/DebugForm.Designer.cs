namespace DSClientProxy.com.lanmeno.dsclient.proxy.form
{
    partial class DebugForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cleanJB = new System.Windows.Forms.ToolStripButton();
            this.autoScrollJB = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.highlightTB = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.logReqBufferJB = new System.Windows.Forms.ToolStripButton();
            this.logResBufferJB = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.httpsJB = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.sessionListView = new BrightIdeasSoftware.FastObjectListView();
            this.noCol = new BrightIdeasSoftware.OLVColumn();
            this.procCol = new BrightIdeasSoftware.OLVColumn();
            this.actionCol = new BrightIdeasSoftware.OLVColumn();
            this.timeCol = new BrightIdeasSoftware.OLVColumn();
            this.resultCol = new BrightIdeasSoftware.OLVColumn();
            this.urlCol = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.byPassAllMI = new System.Windows.Forms.ToolStripMenuItem();
            this.standAloneMI = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.closeMI = new System.Windows.Forms.ToolStripMenuItem();
            this.detailTB = new System.Windows.Forms.TextBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.showResJB = new System.Windows.Forms.ToolStripButton();
            this.showReqJB = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sessionListView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cleanJB,
            this.autoScrollJB,
            this.toolStripSeparator2,
            this.highlightTB,
            this.toolStripLabel1,
            this.logReqBufferJB,
            this.logResBufferJB,
            this.toolStripSeparator3,
            this.httpsJB});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0);
            this.toolStrip1.Size = new System.Drawing.Size(1018, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cleanJB
            // 
            this.cleanJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cleanJB.Image = ((System.Drawing.Image)(resources.GetObject("cleanJB.Image")));
            this.cleanJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cleanJB.Name = "cleanJB";
            this.cleanJB.Size = new System.Drawing.Size(23, 22);
            this.cleanJB.Text = "toolStripButton1";
            this.cleanJB.ToolTipText = "Clean";
            this.cleanJB.Click += new System.EventHandler(this.cleanJB_Click);
            // 
            // autoScrollJB
            // 
            this.autoScrollJB.Checked = true;
            this.autoScrollJB.CheckOnClick = true;
            this.autoScrollJB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoScrollJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.autoScrollJB.Image = ((System.Drawing.Image)(resources.GetObject("autoScrollJB.Image")));
            this.autoScrollJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.autoScrollJB.Name = "autoScrollJB";
            this.autoScrollJB.Size = new System.Drawing.Size(23, 22);
            this.autoScrollJB.Text = "toolStripButton4";
            this.autoScrollJB.ToolTipText = "Auto Scroll";
            this.autoScrollJB.Click += new System.EventHandler(this.autoScrollJB_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // highlightTB
            // 
            this.highlightTB.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.highlightTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.highlightTB.Name = "highlightTB";
            this.highlightTB.Size = new System.Drawing.Size(200, 25);
            this.highlightTB.Click += new System.EventHandler(this.highlightTB_Click);
            this.highlightTB.TextChanged += new System.EventHandler(this.highlightTB_TextChanged);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(67, 22);
            this.toolStripLabel1.Text = "Highlight:";
            // 
            // logReqBufferJB
            // 
            this.logReqBufferJB.CheckOnClick = true;
            this.logReqBufferJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.logReqBufferJB.Image = ((System.Drawing.Image)(resources.GetObject("logReqBufferJB.Image")));
            this.logReqBufferJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.logReqBufferJB.Name = "logReqBufferJB";
            this.logReqBufferJB.Size = new System.Drawing.Size(23, 22);
            this.logReqBufferJB.Text = "toolStripButton1";
            this.logReqBufferJB.ToolTipText = "Log Request Buffer";
            this.logReqBufferJB.Click += new System.EventHandler(this.logReqBufferJB_Click);
            // 
            // logResBufferJB
            // 
            this.logResBufferJB.CheckOnClick = true;
            this.logResBufferJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.logResBufferJB.Image = ((System.Drawing.Image)(resources.GetObject("logResBufferJB.Image")));
            this.logResBufferJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.logResBufferJB.Name = "logResBufferJB";
            this.logResBufferJB.Size = new System.Drawing.Size(23, 22);
            this.logResBufferJB.Text = "toolStripButton1";
            this.logResBufferJB.ToolTipText = "Log Response Buffer";
            this.logResBufferJB.Click += new System.EventHandler(this.logResBufferJB_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // httpsJB
            // 
            this.httpsJB.CheckOnClick = true;
            this.httpsJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.httpsJB.Image = ((System.Drawing.Image)(resources.GetObject("httpsJB.Image")));
            this.httpsJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.httpsJB.Name = "httpsJB";
            this.httpsJB.Size = new System.Drawing.Size(23, 22);
            this.httpsJB.Text = "toolStripButton1";
            this.httpsJB.ToolTipText = "debug HTTPS";
            this.httpsJB.Click += new System.EventHandler(this.httpsJB_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.sessionListView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.detailTB);
            this.splitContainer1.Panel2.Controls.Add(this.toolStrip2);
            this.splitContainer1.Size = new System.Drawing.Size(1018, 505);
            this.splitContainer1.SplitterDistance = 291;
            this.splitContainer1.SplitterWidth = 2;
            this.splitContainer1.TabIndex = 1;
            // 
            // sessionListView
            // 
            this.sessionListView.AllColumns.Add(this.noCol);
            this.sessionListView.AllColumns.Add(this.procCol);
            this.sessionListView.AllColumns.Add(this.actionCol);
            this.sessionListView.AllColumns.Add(this.timeCol);
            this.sessionListView.AllColumns.Add(this.resultCol);
            this.sessionListView.AllColumns.Add(this.urlCol);
            this.sessionListView.CellEditUseWholeCell = false;
            this.sessionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.noCol,
            this.procCol,
            this.actionCol,
            this.timeCol,
            this.resultCol,
            this.urlCol});
            this.sessionListView.ContextMenuStrip = this.contextMenuStrip1;
            this.sessionListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.sessionListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sessionListView.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sessionListView.FullRowSelect = true;
            this.sessionListView.HideSelection = false;
            this.sessionListView.IsSimpleDropSink = true;
            this.sessionListView.Location = new System.Drawing.Point(0, 0);
            this.sessionListView.Name = "sessionListView";
            this.sessionListView.ShowGroups = false;
            this.sessionListView.ShowItemToolTips = true;
            this.sessionListView.Size = new System.Drawing.Size(1018, 291);
            this.sessionListView.TabIndex = 1;
            this.sessionListView.UseCompatibleStateImageBehavior = false;
            this.sessionListView.View = System.Windows.Forms.View.Details;
            this.sessionListView.VirtualMode = true;
            this.sessionListView.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.sessionListView_FormatRow);
            this.sessionListView.SelectionChanged += new System.EventHandler(this.sessionListView_SelectionChanged);
            this.sessionListView.SelectedIndexChanged += new System.EventHandler(this.sessionListView_SelectedIndexChanged);
            this.sessionListView.SizeChanged += new System.EventHandler(this.sessionListView_SizeChanged);
            this.sessionListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.sessionListView_KeyDown);
            // 
            // noCol
            // 
            this.noCol.AspectName = "getNo";
            this.noCol.Sortable = false;
            this.noCol.Text = "No";
            // 
            // procCol
            // 
            this.procCol.AspectName = "getProc";
            this.procCol.Sortable = false;
            this.procCol.Text = "Process";
            this.procCol.Width = 100;
            // 
            // actionCol
            // 
            this.actionCol.AspectName = "getAction";
            this.actionCol.Sortable = false;
            this.actionCol.Text = "Action";
            this.actionCol.Width = 100;
            // 
            // timeCol
            // 
            this.timeCol.AspectName = "getTime";
            this.timeCol.Sortable = false;
            this.timeCol.Text = "Time";
            // 
            // resultCol
            // 
            this.resultCol.AspectName = "getResult";
            this.resultCol.Sortable = false;
            this.resultCol.Text = "Result";
            // 
            // urlCol
            // 
            this.urlCol.AspectName = "getURL";
            this.urlCol.Sortable = false;
            this.urlCol.Text = "URL";
            this.urlCol.Width = 500;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.byPassAllMI,
            this.standAloneMI,
            this.toolStripSeparator1,
            this.closeMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 76);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // byPassAllMI
            // 
            this.byPassAllMI.CheckOnClick = true;
            this.byPassAllMI.Name = "byPassAllMI";
            this.byPassAllMI.Size = new System.Drawing.Size(152, 22);
            this.byPassAllMI.Text = "ByPassAll";
            this.byPassAllMI.CheckedChanged += new System.EventHandler(this.byPassAllMI_CheckedChanged);
            this.byPassAllMI.Click += new System.EventHandler(this.byPassAllMI_Click);
            // 
            // standAloneMI
            // 
            this.standAloneMI.CheckOnClick = true;
            this.standAloneMI.Name = "standAloneMI";
            this.standAloneMI.Size = new System.Drawing.Size(152, 22);
            this.standAloneMI.Text = "Stand-Alone";
            this.standAloneMI.Click += new System.EventHandler(this.standAloneMI_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // closeMI
            // 
            this.closeMI.Name = "closeMI";
            this.closeMI.Size = new System.Drawing.Size(152, 22);
            this.closeMI.Text = "Close";
            this.closeMI.Click += new System.EventHandler(this.closeMI_Click);
            // 
            // detailTB
            // 
            this.detailTB.BackColor = System.Drawing.SystemColors.Info;
            this.detailTB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detailTB.Location = new System.Drawing.Point(0, 25);
            this.detailTB.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.detailTB.Multiline = true;
            this.detailTB.Name = "detailTB";
            this.detailTB.ReadOnly = true;
            this.detailTB.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.detailTB.Size = new System.Drawing.Size(1018, 187);
            this.detailTB.TabIndex = 0;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showResJB,
            this.showReqJB});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(1018, 25);
            this.toolStrip2.TabIndex = 1;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // showResJB
            // 
            this.showResJB.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.showResJB.CheckOnClick = true;
            this.showResJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showResJB.Image = ((System.Drawing.Image)(resources.GetObject("showResJB.Image")));
            this.showResJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showResJB.Name = "showResJB";
            this.showResJB.Size = new System.Drawing.Size(23, 22);
            this.showResJB.Text = "toolStripButton3";
            this.showResJB.ToolTipText = "Show Response";
            this.showResJB.Click += new System.EventHandler(this.showResJB_Click);
            // 
            // showReqJB
            // 
            this.showReqJB.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.showReqJB.Checked = true;
            this.showReqJB.CheckOnClick = true;
            this.showReqJB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showReqJB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showReqJB.Image = ((System.Drawing.Image)(resources.GetObject("showReqJB.Image")));
            this.showReqJB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showReqJB.Name = "showReqJB";
            this.showReqJB.Size = new System.Drawing.Size(23, 22);
            this.showReqJB.Text = "toolStripButton2";
            this.showReqJB.ToolTipText = "Show Request";
            this.showReqJB.Click += new System.EventHandler(this.showReqJB_Click);
            // 
            // DebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 530);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.Name = "DebugForm";
            this.Text = "DSClientProxy";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebugForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DebugForm_FormClosed);
            this.Load += new System.EventHandler(this.DebugForm_Load);
            this.Shown += new System.EventHandler(this.DebugForm_Shown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sessionListView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        public BrightIdeasSoftware.FastObjectListView sessionListView;
        public BrightIdeasSoftware.OLVColumn noCol;
        public BrightIdeasSoftware.OLVColumn procCol;
        private BrightIdeasSoftware.OLVColumn actionCol;
        public BrightIdeasSoftware.OLVColumn resultCol;
        public BrightIdeasSoftware.OLVColumn urlCol;
        private System.Windows.Forms.TextBox detailTB;
        private System.Windows.Forms.ToolStripButton cleanJB;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton showResJB;
        private System.Windows.Forms.ToolStripButton showReqJB;
        private System.Windows.Forms.ToolStripButton autoScrollJB;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripTextBox highlightTB;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem byPassAllMI;
        private System.Windows.Forms.ToolStripMenuItem standAloneMI;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem closeMI;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton logReqBufferJB;
        private System.Windows.Forms.ToolStripButton logResBufferJB;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton httpsJB;
        private BrightIdeasSoftware.OLVColumn timeCol;
    }
}
