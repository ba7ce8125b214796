namespace DSLib.com.lanmeno.dslib.form.common
{
    partial class RolePanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RolePanel));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.searchListView = new BrightIdeasSoftware.ObjectListView();
            this.nameCol = new BrightIdeasSoftware.OLVColumn();
            this.idCol = new BrightIdeasSoftware.OLVColumn();
            this.pathCol = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectMI = new System.Windows.Forms.ToolStripMenuItem();
            this.userListView = new BrightIdeasSoftware.ObjectListView();
            this.userNameCol = new BrightIdeasSoftware.OLVColumn();
            this.userIDCol = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectUserMI = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_treePage = new System.Windows.Forms.TabPage();
            this.orgTreeView = new TaldeDor.Windows.Controls.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addSelectMI = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.addShortCutMI = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteShortCutMI = new System.Windows.Forms.ToolStripMenuItem();
            this.cleanShortCutMI = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tp_searchPage = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.keywordJTF = new System.Windows.Forms.TextBox();
            this.searchJB = new System.Windows.Forms.Button();
            this.treeViewJB = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchListView)).BeginInit();
            this.contextMenuStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userListView)).BeginInit();
            this.contextMenuStrip3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tp_treePage.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.tp_searchPage.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.searchListView);
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.userListView);
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            // 
            // searchListView
            // 
            this.searchListView.AllColumns.Add(this.nameCol);
            this.searchListView.AllColumns.Add(this.idCol);
            this.searchListView.AllColumns.Add(this.pathCol);
            this.searchListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
            this.searchListView.BackColor = System.Drawing.SystemColors.Info;
            this.searchListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameCol,
            this.idCol,
            this.pathCol});
            this.searchListView.ContextMenuStrip = this.contextMenuStrip2;
            resources.ApplyResources(this.searchListView, "searchListView");
            this.searchListView.FullRowSelect = true;
            this.searchListView.HideSelection = false;
            this.searchListView.Name = "searchListView";
            this.searchListView.OwnerDraw = true;
            this.searchListView.RowHeight = 17;
            this.searchListView.ShowGroups = false;
            this.searchListView.UseAlternatingBackColors = true;
            this.searchListView.UseCompatibleStateImageBehavior = false;
            this.searchListView.UseOverlays = false;
            this.searchListView.View = System.Windows.Forms.View.Details;
            this.searchListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.searchListView_ItemDrag);
            this.searchListView.DoubleClick += new System.EventHandler(this.searchListView_DoubleClick);
            // 
            // nameCol
            // 
            this.nameCol.AspectName = "getName";
            resources.ApplyResources(this.nameCol, "nameCol");
            // 
            // idCol
            // 
            this.idCol.AspectName = "getID";
            resources.ApplyResources(this.idCol, "idCol");
            // 
            // pathCol
            // 
            this.pathCol.AspectName = "getPath";
            resources.ApplyResources(this.pathCol, "pathCol");
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectMI});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");
            // 
            // selectMI
            // 
            this.selectMI.Name = "selectMI";
            resources.ApplyResources(this.selectMI, "selectMI");
            this.selectMI.Click += new System.EventHandler(this.selectMI_Click);
            // 
            // userListView
            // 
            this.userListView.AllColumns.Add(this.userNameCol);
            this.userListView.AllColumns.Add(this.userIDCol);
            this.userListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
            this.userListView.BackColor = System.Drawing.SystemColors.Info;
            this.userListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.userNameCol,
            this.userIDCol});
            this.userListView.ContextMenuStrip = this.contextMenuStrip3;
            resources.ApplyResources(this.userListView, "userListView");
            this.userListView.FullRowSelect = true;
            this.userListView.HideSelection = false;
            this.userListView.Name = "userListView";
            this.userListView.OwnerDraw = true;
            this.userListView.RowHeight = 17;
            this.userListView.ShowGroups = false;
            this.userListView.UseAlternatingBackColors = true;
            this.userListView.UseCompatibleStateImageBehavior = false;
            this.userListView.UseOverlays = false;
            this.userListView.View = System.Windows.Forms.View.Details;
            this.userListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.userListView_ItemDrag);
            this.userListView.DoubleClick += new System.EventHandler(this.userListView_DoubleClick);
            // 
            // userNameCol
            // 
            this.userNameCol.AspectName = "getName";
            resources.ApplyResources(this.userNameCol, "userNameCol");
            // 
            // userIDCol
            // 
            this.userIDCol.AspectName = "getID";
            resources.ApplyResources(this.userIDCol, "userIDCol");
            // 
            // contextMenuStrip3
            // 
            this.contextMenuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectUserMI});
            this.contextMenuStrip3.Name = "contextMenuStrip3";
            resources.ApplyResources(this.contextMenuStrip3, "contextMenuStrip3");
            // 
            // selectUserMI
            // 
            this.selectUserMI.Name = "selectUserMI";
            resources.ApplyResources(this.selectUserMI, "selectUserMI");
            this.selectUserMI.Click += new System.EventHandler(this.selectUserMI_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tabControl1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tp_treePage);
            this.tabControl1.Controls.Add(this.tp_searchPage);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            // 
            // tp_treePage
            // 
            this.tp_treePage.Controls.Add(this.orgTreeView);
            resources.ApplyResources(this.tp_treePage, "tp_treePage");
            this.tp_treePage.Name = "tp_treePage";
            this.tp_treePage.UseVisualStyleBackColor = true;
            // 
            // orgTreeView
            // 
            this.orgTreeView.AllowDrop = true;
            this.orgTreeView.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.orgTreeView, "orgTreeView");
            this.orgTreeView.ImageList = this.imageList1;
            this.orgTreeView.Name = "orgTreeView";
            this.orgTreeView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.orgTreeView.SelectionMode = TaldeDor.Windows.Controls.TreeViewSelectionMode.MultiSelect;
            this.orgTreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.orgTreeView_BeforeCollapse);
            this.orgTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.orgTreeView_BeforeExpand);
            this.orgTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.orgTreeView_ItemDrag);
            this.orgTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.orgTreeView_BeforeSelect);
            this.orgTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.orgTreeView_NodeMouseDoubleClick);
            this.orgTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.orgTreeView_MouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSelectMI,
            this.toolStripSeparator1,
            this.addShortCutMI,
            this.deleteShortCutMI,
            this.cleanShortCutMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // addSelectMI
            // 
            this.addSelectMI.Name = "addSelectMI";
            resources.ApplyResources(this.addSelectMI, "addSelectMI");
            this.addSelectMI.Click += new System.EventHandler(this.addSelectMI_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // addShortCutMI
            // 
            this.addShortCutMI.Name = "addShortCutMI";
            resources.ApplyResources(this.addShortCutMI, "addShortCutMI");
            this.addShortCutMI.Click += new System.EventHandler(this.addShortCutMI_Click);
            // 
            // deleteShortCutMI
            // 
            this.deleteShortCutMI.Name = "deleteShortCutMI";
            resources.ApplyResources(this.deleteShortCutMI, "deleteShortCutMI");
            this.deleteShortCutMI.Click += new System.EventHandler(this.deleteShortCutMI_Click);
            // 
            // cleanShortCutMI
            // 
            this.cleanShortCutMI.Name = "cleanShortCutMI";
            resources.ApplyResources(this.cleanShortCutMI, "cleanShortCutMI");
            this.cleanShortCutMI.Click += new System.EventHandler(this.cleanShortCutMI_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "base.gif");
            this.imageList1.Images.SetKeyName(1, "Doc_tree_ou.gif");
            this.imageList1.Images.SetKeyName(2, "Doc_tree_Users.gif");
            this.imageList1.Images.SetKeyName(3, "more.png");
            // 
            // tp_searchPage
            // 
            this.tp_searchPage.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.tp_searchPage, "tp_searchPage");
            this.tp_searchPage.Name = "tp_searchPage";
            this.tp_searchPage.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.searchJB);
            this.panel2.Controls.Add(this.treeViewJB);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.keywordJTF);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // keywordJTF
            // 
            resources.ApplyResources(this.keywordJTF, "keywordJTF");
            this.keywordJTF.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.keywordJTF.Name = "keywordJTF";
            this.keywordJTF.Enter += new System.EventHandler(this.keywordJTF_Enter);
            this.keywordJTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.keywordJTF_KeyDown);
            // 
            // searchJB
            // 
            resources.ApplyResources(this.searchJB, "searchJB");
            this.searchJB.Image = global::DSLib.Properties.Resources.search;
            this.searchJB.Name = "searchJB";
            this.searchJB.UseVisualStyleBackColor = true;
            this.searchJB.Click += new System.EventHandler(this.searchJB_Click);
            // 
            // treeViewJB
            // 
            resources.ApplyResources(this.treeViewJB, "treeViewJB");
            this.treeViewJB.Image = global::DSLib.Properties.Resources.tree;
            this.treeViewJB.Name = "treeViewJB";
            this.treeViewJB.UseVisualStyleBackColor = true;
            this.treeViewJB.Click += new System.EventHandler(this.treeViewJB_Click);
            // 
            // RolePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "RolePanel";
            this.Load += new System.EventHandler(this.RolePanel_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.searchListView)).EndInit();
            this.contextMenuStrip2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.userListView)).EndInit();
            this.contextMenuStrip3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tp_treePage.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.tp_searchPage.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button treeViewJB;
        private System.Windows.Forms.Button searchJB;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_treePage;
        public TaldeDor.Windows.Controls.TreeView orgTreeView;
        private System.Windows.Forms.TabPage tp_searchPage;
        public BrightIdeasSoftware.OLVColumn nameCol;
        public BrightIdeasSoftware.OLVColumn idCol;
        public BrightIdeasSoftware.OLVColumn pathCol;
        public BrightIdeasSoftware.ObjectListView searchListView;
        public System.Windows.Forms.TextBox keywordJTF;
        public System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public System.Windows.Forms.ToolStripMenuItem addShortCutMI;
        public System.Windows.Forms.ToolStripMenuItem deleteShortCutMI;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        public System.Windows.Forms.ToolStripMenuItem selectMI;
        public System.Windows.Forms.ToolStripMenuItem addSelectMI;
        public System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        public BrightIdeasSoftware.ObjectListView userListView;
        public BrightIdeasSoftware.OLVColumn userNameCol;
        public BrightIdeasSoftware.OLVColumn userIDCol;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip3;
        public System.Windows.Forms.ToolStripMenuItem selectUserMI;
        public System.Windows.Forms.ToolStripMenuItem cleanShortCutMI;
    }
}
