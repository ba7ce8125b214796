using System.Windows.Forms;
namespace DSLib.com.lanmeno.dslib.form.authorize
{
    partial class AuthorizeAdvanceForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        public System.Windows.Forms.ToolStripMenuItem removeMI;
        public System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public System.Windows.Forms.ToolStripMenuItem newTemplateMI;
        public System.Windows.Forms.ToolStripMenuItem saveTemplateMI;
        public System.Windows.Forms.ToolStripMenuItem delTemplateMI;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private GroupBox groupBox2;
        public com.lanmeno.dslib.form.common.DstPathPanel dstPathPanel1;
        private GroupBox groupBox1;
        public com.lanmeno.dslib.form.common.FileSelectPanel fileSelectPanel1;
        private TabPage tabPage2;
        public Button cancelJB;
        public ImageList imageList1;
        public Button okJB;
        private AuthorizeAdvanceInfoPanel authorizeAdvanceInfoPanel1;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizeAdvanceForm));
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeMI = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.saveTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.delTemplateMI = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dstPathPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fileSelectPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.authorizeAdvanceInfoPanel1 = new global::DSLib.com.lanmeno.dslib.form.authorize.AuthorizeAdvanceInfoPanel();
            this.cancelJB = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.okJB = new System.Windows.Forms.Button();
            this.contextMenuStrip2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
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
            resources.ApplyResources(this.removeMI, "removeMI");
            this.removeMI.Name = "removeMI";
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTemplateMI,
            this.saveTemplateMI,
            this.delTemplateMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // newTemplateMI
            // 
            resources.ApplyResources(this.newTemplateMI, "newTemplateMI");
            this.newTemplateMI.Name = "newTemplateMI";
            // 
            // saveTemplateMI
            // 
            resources.ApplyResources(this.saveTemplateMI, "saveTemplateMI");
            this.saveTemplateMI.Name = "saveTemplateMI";
            // 
            // delTemplateMI
            // 
            resources.ApplyResources(this.delTemplateMI, "delTemplateMI");
            this.delTemplateMI.Name = "delTemplateMI";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.dstPathPanel1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // dstPathPanel1
            // 
            resources.ApplyResources(this.dstPathPanel1, "dstPathPanel1");
            this.dstPathPanel1.Name = "dstPathPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.fileSelectPanel1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // fileSelectPanel1
            // 
            resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
            this.fileSelectPanel1.Name = "fileSelectPanel1";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.authorizeAdvanceInfoPanel1);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // authorizeAdvanceInfoPanel1
            // 
            resources.ApplyResources(this.authorizeAdvanceInfoPanel1, "authorizeAdvanceInfoPanel1");
            this.authorizeAdvanceInfoPanel1.Name = "authorizeAdvanceInfoPanel1";
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.closeJB_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "base.gif");
            this.imageList1.Images.SetKeyName(1, "Doc_tree_ou.gif");
            this.imageList1.Images.SetKeyName(2, "Doc_tree_Users.gif");
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.decryptJB_Click);
            // 
            // AuthorizeAdvanceForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthorizeAdvanceForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DecryptForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.DecryptForm_Load);
            this.Shown += new System.EventHandler(this.EncryptForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DecryptForm_KeyDown);
            this.Move += new System.EventHandler(this.DecryptForm_Move);
            this.contextMenuStrip2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
