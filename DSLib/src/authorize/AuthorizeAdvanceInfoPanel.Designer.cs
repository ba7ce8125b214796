namespace DSLib.com.lanmeno.dslib.form.authorize
{
    partial class AuthorizeAdvanceInfoPanel
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button settingJB;
        public System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public System.Windows.Forms.ToolStripMenuItem newTemplateMI;
        public System.Windows.Forms.ToolStripMenuItem saveTemplateMI;
        public System.Windows.Forms.ToolStripMenuItem delTemplateMI;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox3;
        public global::DSLib.com.lanmeno.dslib.form.common.RolePanel rolePanel1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel panel3;
        private BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn noCol;
        public BrightIdeasSoftware.OLVColumn nameCol;
        public BrightIdeasSoftware.OLVColumn idCol;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        public System.Windows.Forms.ToolStripMenuItem removeMI;
        public System.Windows.Forms.Panel templatePanel;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel centerPanel;
        public System.Windows.Forms.ImageList imageList1;
        private BrightIdeasSoftware.OLVColumn acl_ro_Col;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizeAdvanceInfoPanel));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rolePanel1 = new global::DSLib.com.lanmeno.dslib.form.common.RolePanel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.objectListView1 = new BrightIdeasSoftware.ObjectListView();
            this.noCol = new BrightIdeasSoftware.OLVColumn();
            this.nameCol = new BrightIdeasSoftware.OLVColumn();
            this.idCol = new BrightIdeasSoftware.OLVColumn();
            this.acl_ro_Col = new BrightIdeasSoftware.OLVColumn();
            this.acl_cp_Col = new BrightIdeasSoftware.OLVColumn();
            this.acl_p_Col = new BrightIdeasSoftware.OLVColumn();
            this.acl_ps_Col = new BrightIdeasSoftware.OLVColumn();
            this.acl_sw_Col = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeMI = new System.Windows.Forms.ToolStripMenuItem();
            this.templatePanel = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.settingJB = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.saveTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.delTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.centerPanel = new System.Windows.Forms.Panel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.contextMenuStrip2.SuspendLayout();
            this.templatePanel.SuspendLayout();
            this.panel4.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.centerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox4);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rolePanel1);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // rolePanel1
            // 
            resources.ApplyResources(this.rolePanel1, "rolePanel1");
            this.rolePanel1.Name = "rolePanel1";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.panel3);
            this.groupBox4.Controls.Add(this.templatePanel);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.objectListView1);
            this.panel3.Name = "panel3";
            // 
            // objectListView1
            // 
            this.objectListView1.AllColumns.Add(this.noCol);
            this.objectListView1.AllColumns.Add(this.nameCol);
            this.objectListView1.AllColumns.Add(this.idCol);
            this.objectListView1.AllColumns.Add(acl_ro_Col);
            this.objectListView1.AllColumns.Add(acl_cp_Col);
            this.objectListView1.AllColumns.Add(acl_p_Col);
            this.objectListView1.AllColumns.Add(acl_ps_Col);
            this.objectListView1.AllColumns.Add(acl_sw_Col);
            this.objectListView1.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.objectListView1.BackColor = System.Drawing.SystemColors.Info;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.noCol,
            this.nameCol,
            this.idCol,
            acl_ro_Col,
            acl_cp_Col,
            acl_p_Col,
            acl_ps_Col,
            acl_sw_Col});
            this.objectListView1.ContextMenuStrip = this.contextMenuStrip2;
            resources.ApplyResources(this.objectListView1, "objectListView1");
            this.objectListView1.FullRowSelect = true;
            this.objectListView1.IsSimpleDropSink = true;
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.OwnerDraw = true;
            this.objectListView1.RowHeight = 17;
            this.objectListView1.ShowGroups = false;
            this.objectListView1.UseAlternatingBackColors = true;
            this.objectListView1.UseCellFormatEvents = true;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.UseOverlays = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            this.objectListView1.AfterSorting += new System.EventHandler<BrightIdeasSoftware.AfterSortingEventArgs>(this.objectListView1_AfterSorting);
            this.objectListView1.CanDrop += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.objectListView1_CanDrop);
            this.objectListView1.Dropped += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.objectListView1_Dropped);
            this.objectListView1.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.objectListView1_FormatCell);
            this.objectListView1.DoubleClick += new System.EventHandler(this.objectListView1_DoubleClick);
            this.objectListView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.objectListView1_KeyDown);
            // 
            // noCol
            // 
            this.noCol.AspectName = "";
            this.noCol.MaximumWidth = 30;
            this.noCol.MinimumWidth = 30;
            this.noCol.Sortable = false;
            resources.ApplyResources(this.noCol, "noCol");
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
            // acl_ro_Col
            // 
            this.acl_ro_Col.AspectName = "isRO";
            this.acl_ro_Col.CheckBoxes = true;
            this.acl_ro_Col.HeaderTextAlign = ((System.Windows.Forms.HorizontalAlignment?)(System.Windows.Forms.HorizontalAlignment.Center));
            this.acl_ro_Col.Sortable = false;
            resources.ApplyResources(this.acl_ro_Col, "acl_ro_Col");
            // 
            // acl_cp_Col
            // 
            this.acl_cp_Col.AspectName = "isCP";
            this.acl_cp_Col.CheckBoxes = true;
            this.acl_cp_Col.HeaderTextAlign = ((System.Windows.Forms.HorizontalAlignment?)(System.Windows.Forms.HorizontalAlignment.Center));
            this.acl_cp_Col.Sortable = false;
            resources.ApplyResources(this.acl_cp_Col, "acl_cp_Col");
            // 
            // acl_p_Col
            // 
            this.acl_p_Col.AspectName = "isP";
            this.acl_p_Col.CheckBoxes = true;
            this.acl_p_Col.HeaderTextAlign = ((System.Windows.Forms.HorizontalAlignment?)(System.Windows.Forms.HorizontalAlignment.Center));
            this.acl_p_Col.Sortable = false;
            resources.ApplyResources(this.acl_p_Col, "acl_p_Col");
            // 
            // acl_ps_Col
            // 
            this.acl_ps_Col.AspectName = "isPS";
            this.acl_ps_Col.CheckBoxes = true;
            this.acl_ps_Col.HeaderTextAlign = ((System.Windows.Forms.HorizontalAlignment?)(System.Windows.Forms.HorizontalAlignment.Center));
            this.acl_ps_Col.Sortable = false;
            resources.ApplyResources(this.acl_ps_Col, "acl_ps_Col");
            // 
            // acl_sw_Col
            // 
            this.acl_sw_Col.AspectName = "isSW";
            this.acl_sw_Col.CheckBoxes = true;
            this.acl_sw_Col.HeaderTextAlign = ((System.Windows.Forms.HorizontalAlignment?)(System.Windows.Forms.HorizontalAlignment.Center));
            this.acl_sw_Col.Sortable = false;
            resources.ApplyResources(this.acl_sw_Col, "acl_sw_Col");
            // 
            // contextMenuStrip2
            // 
            resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeMI});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            // 
            // removeMI
            // 
            this.removeMI.Name = "removeMI";
            resources.ApplyResources(this.removeMI, "removeMI");
            this.removeMI.Click += new System.EventHandler(this.removeMI_Click);
            // 
            // templatePanel
            // 
            this.templatePanel.Controls.Add(this.panel4);
            this.templatePanel.Controls.Add(this.settingJB);
            this.templatePanel.Controls.Add(this.label1);
            resources.ApplyResources(this.templatePanel, "templatePanel");
            this.templatePanel.Name = "templatePanel";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.comboBox1);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // settingJB
            // 
            this.settingJB.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.settingJB, "settingJB");
            this.settingJB.Image = global::DSLib.Properties.Resources._1374076553_cog_icon_2_48x48;
            this.settingJB.Name = "settingJB";
            this.settingJB.UseVisualStyleBackColor = true;
            this.settingJB.Click += new System.EventHandler(this.settingJB_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTemplateMI,
            this.saveTemplateMI,
            this.delTemplateMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // newTemplateMI
            // 
            this.newTemplateMI.Name = "newTemplateMI";
            resources.ApplyResources(this.newTemplateMI, "newTemplateMI");
            this.newTemplateMI.Click += new System.EventHandler(this.newTemplateMI_Click);
            // 
            // saveTemplateMI
            // 
            this.saveTemplateMI.Name = "saveTemplateMI";
            resources.ApplyResources(this.saveTemplateMI, "saveTemplateMI");
            this.saveTemplateMI.Click += new System.EventHandler(this.saveTemplateMI_Click);
            // 
            // delTemplateMI
            // 
            this.delTemplateMI.Name = "delTemplateMI";
            resources.ApplyResources(this.delTemplateMI, "delTemplateMI");
            this.delTemplateMI.Click += new System.EventHandler(this.delTemplateMI_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "base.gif");
            this.imageList1.Images.SetKeyName(1, "Doc_tree_ou.gif");
            this.imageList1.Images.SetKeyName(2, "Doc_tree_Users.gif");
            // 
            // centerPanel
            // 
            this.centerPanel.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.centerPanel, "centerPanel");
            this.centerPanel.Name = "centerPanel";
            // 
            // AuthorizeAdvanceInfoPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.centerPanel);
            this.Name = "AuthorizeAdvanceInfoPanel";
            this.Load += new System.EventHandler(this.AuthorizeAdvanceInfoPanel_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.contextMenuStrip2.ResumeLayout(false);
            this.templatePanel.ResumeLayout(false);
            this.templatePanel.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.centerPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private BrightIdeasSoftware.OLVColumn acl_cp_Col;
        private BrightIdeasSoftware.OLVColumn acl_p_Col;
        private BrightIdeasSoftware.OLVColumn acl_ps_Col;
        private BrightIdeasSoftware.OLVColumn acl_sw_Col;
    }
}
