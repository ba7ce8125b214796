using DSLib.com.lanmeno.dslib.form.common.ctrl;

namespace DSLib.com.lanmeno.dslib.form.common
{
    partial class ExchangeLimitPanel
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeLimitPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.openTimesNum = new System.Windows.Forms.NumericUpDown();
            this.isOpenTimesCB = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.isHandleSecuID = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.setPasswordTA = new System.Windows.Forms.TextBox();
            this.isSetPassword = new System.Windows.Forms.CheckBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.setMacTA = new matb();
            this.isSetMac = new System.Windows.Forms.CheckBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.secuIDGroup = new System.Windows.Forms.GroupBox();
            this.panel12 = new System.Windows.Forms.Panel();
            this.SecuIDListView = new BrightIdeasSoftware.ObjectListView();
            this.secuFileCol = new BrightIdeasSoftware.OLVColumn();
            this.secuPathCol = new BrightIdeasSoftware.OLVColumn();
            this.secuIDCol = new BrightIdeasSoftware.OLVColumn();
            this.panel9 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.deleteSecuIDJB = new System.Windows.Forms.Button();
            this.browseSecuIDJB = new System.Windows.Forms.Button();
            this.panel11 = new System.Windows.Forms.Panel();
            this.isSecuIDGroupCB = new System.Windows.Forms.CheckBox();
            this.browseSecuIDDialog = new System.Windows.Forms.OpenFileDialog();
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.openTimesNum)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel8.SuspendLayout();
            this.secuIDGroup.SuspendLayout();
            this.panel12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SecuIDListView)).BeginInit();
            this.panel9.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel11.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.openTimesNum);
            this.panel1.Controls.Add(this.isOpenTimesCB);
            this.panel1.Name = "panel1";
            this.validateTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // openTimesNum
            // 
            resources.ApplyResources(this.openTimesNum, "openTimesNum");
            this.openTimesNum.BackColor = System.Drawing.SystemColors.Info;
            this.openTimesNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.openTimesNum.Name = "openTimesNum";
            this.validateTip.SetToolTip(this.openTimesNum, resources.GetString("openTimesNum.ToolTip"));
            this.openTimesNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // isOpenTimesCB
            // 
            resources.ApplyResources(this.isOpenTimesCB, "isOpenTimesCB");
            this.isOpenTimesCB.Name = "isOpenTimesCB";
            this.validateTip.SetToolTip(this.isOpenTimesCB, resources.GetString("isOpenTimesCB.ToolTip"));
            this.isOpenTimesCB.UseVisualStyleBackColor = true;
            this.isOpenTimesCB.CheckedChanged += new System.EventHandler(this.isOpenTimesCB_CheckedChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.isHandleSecuID);
            this.panel2.Name = "panel2";
            this.validateTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
            // 
            // isHandleSecuID
            // 
            resources.ApplyResources(this.isHandleSecuID, "isHandleSecuID");
            this.isHandleSecuID.Name = "isHandleSecuID";
            this.validateTip.SetToolTip(this.isHandleSecuID, resources.GetString("isHandleSecuID.ToolTip"));
            this.isHandleSecuID.UseVisualStyleBackColor = true;
            this.isHandleSecuID.CheckedChanged += new System.EventHandler(this.isHandleSecuID_CheckedChanged);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.setPasswordTA);
            this.panel3.Controls.Add(this.isSetPassword);
            this.panel3.Name = "panel3";
            this.validateTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
            // 
            // setPasswordTA
            // 
            resources.ApplyResources(this.setPasswordTA, "setPasswordTA");
            this.setPasswordTA.Name = "setPasswordTA";
            this.validateTip.SetToolTip(this.setPasswordTA, resources.GetString("setPasswordTA.ToolTip"));
            this.setPasswordTA.TextChanged += new System.EventHandler(this.setPasswordTA_TextChanged);
            // 
            // isSetPassword
            // 
            resources.ApplyResources(this.isSetPassword, "isSetPassword");
            this.isSetPassword.Name = "isSetPassword";
            this.validateTip.SetToolTip(this.isSetPassword, resources.GetString("isSetPassword.ToolTip"));
            this.isSetPassword.UseVisualStyleBackColor = true;
            this.isSetPassword.CheckedChanged += new System.EventHandler(this.isSetPassword_CheckedChanged);
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.setMacTA);
            this.panel4.Controls.Add(this.isSetMac);
            this.panel4.Name = "panel4";
            this.validateTip.SetToolTip(this.panel4, resources.GetString("panel4.ToolTip"));
            // 
            // setMacTA
            // 
            resources.ApplyResources(this.setMacTA, "setMacTA");
            this.setMacTA.BackColor = System.Drawing.SystemColors.Window;
            this.setMacTA.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.setMacTA.Name = "setMacTA";
            this.validateTip.SetToolTip(this.setMacTA, resources.GetString("setMacTA.ToolTip"));
            // 
            // isSetMac
            // 
            resources.ApplyResources(this.isSetMac, "isSetMac");
            this.isSetMac.Name = "isSetMac";
            this.validateTip.SetToolTip(this.isSetMac, resources.GetString("isSetMac.ToolTip"));
            this.isSetMac.UseVisualStyleBackColor = true;
            this.isSetMac.CheckedChanged += new System.EventHandler(this.isSetMac_CheckedChanged);
            // 
            // panel5
            // 
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Controls.Add(this.panel1);
            this.panel5.Controls.Add(this.panel3);
            this.panel5.Name = "panel5";
            this.validateTip.SetToolTip(this.panel5, resources.GetString("panel5.ToolTip"));
            // 
            // panel6
            // 
            resources.ApplyResources(this.panel6, "panel6");
            this.panel6.Controls.Add(this.panel2);
            this.panel6.Controls.Add(this.panel4);
            this.panel6.Name = "panel6";
            this.validateTip.SetToolTip(this.panel6, resources.GetString("panel6.ToolTip"));
            // 
            // panel7
            // 
            resources.ApplyResources(this.panel7, "panel7");
            this.panel7.Controls.Add(this.panel8);
            this.panel7.Controls.Add(this.panel5);
            this.panel7.Name = "panel7";
            this.validateTip.SetToolTip(this.panel7, resources.GetString("panel7.ToolTip"));
            // 
            // panel8
            // 
            resources.ApplyResources(this.panel8, "panel8");
            this.panel8.Controls.Add(this.secuIDGroup);
            this.panel8.Controls.Add(this.panel6);
            this.panel8.Name = "panel8";
            this.validateTip.SetToolTip(this.panel8, resources.GetString("panel8.ToolTip"));
            // 
            // secuIDGroup
            // 
            resources.ApplyResources(this.secuIDGroup, "secuIDGroup");
            this.secuIDGroup.Controls.Add(this.panel12);
            this.secuIDGroup.Name = "secuIDGroup";
            this.secuIDGroup.TabStop = false;
            this.validateTip.SetToolTip(this.secuIDGroup, resources.GetString("secuIDGroup.ToolTip"));
            // 
            // panel12
            // 
            resources.ApplyResources(this.panel12, "panel12");
            this.panel12.Controls.Add(this.SecuIDListView);
            this.panel12.Controls.Add(this.panel9);
            this.panel12.Name = "panel12";
            this.validateTip.SetToolTip(this.panel12, resources.GetString("panel12.ToolTip"));
            // 
            // SecuIDListView
            // 
            resources.ApplyResources(this.SecuIDListView, "SecuIDListView");
            this.SecuIDListView.AllColumns.Add(this.secuFileCol);
            this.SecuIDListView.AllColumns.Add(this.secuPathCol);
            this.SecuIDListView.AllColumns.Add(this.secuIDCol);
            this.SecuIDListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.SecuIDListView.BackColor = System.Drawing.SystemColors.Info;
            this.SecuIDListView.CellEditUseWholeCell = false;
            this.SecuIDListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.secuFileCol,
            this.secuPathCol});
            this.SecuIDListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.SecuIDListView.EmptyListMsgFont = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SecuIDListView.FullRowSelect = true;
            this.SecuIDListView.HideSelection = false;
            this.SecuIDListView.IsSimpleDropSink = true;
            this.SecuIDListView.Name = "SecuIDListView";
            this.SecuIDListView.OverlayText.Text = resources.GetString("resource.Text");
            this.SecuIDListView.RowHeight = 17;
            this.SecuIDListView.ShowGroups = false;
            this.SecuIDListView.ShowItemCountOnGroups = true;
            this.validateTip.SetToolTip(this.SecuIDListView, resources.GetString("SecuIDListView.ToolTip"));
            this.SecuIDListView.UseAlternatingBackColors = true;
            this.SecuIDListView.UseCompatibleStateImageBehavior = false;
            this.SecuIDListView.UseOverlays = false;
            this.SecuIDListView.View = System.Windows.Forms.View.Details;
            this.SecuIDListView.CanDrop += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.SecuIDListView_CanDrop);
            this.SecuIDListView.Dropped += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.SecuIDListView_Dropped);
            this.SecuIDListView.EnabledChanged += new System.EventHandler(this.SecuIDListView_EnabledChanged);
            this.SecuIDListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SecuIDListView_KeyDown);
            // 
            // secuFileCol
            // 
            this.secuFileCol.AspectName = "getFileName";
            resources.ApplyResources(this.secuFileCol, "secuFileCol");
            this.secuFileCol.UseInitialLetterForGroup = true;
            // 
            // secuPathCol
            // 
            this.secuPathCol.AspectName = "getPath";
            this.secuPathCol.FillsFreeSpace = true;
            resources.ApplyResources(this.secuPathCol, "secuPathCol");
            // 
            // secuIDCol
            // 
            this.secuIDCol.AspectName = "getSecuID";
            resources.ApplyResources(this.secuIDCol, "secuIDCol");
            this.secuIDCol.IsVisible = false;
            // 
            // panel9
            // 
            resources.ApplyResources(this.panel9, "panel9");
            this.panel9.Controls.Add(this.panel10);
            this.panel9.Controls.Add(this.panel11);
            this.panel9.Name = "panel9";
            this.validateTip.SetToolTip(this.panel9, resources.GetString("panel9.ToolTip"));
            // 
            // panel10
            // 
            resources.ApplyResources(this.panel10, "panel10");
            this.panel10.Controls.Add(this.deleteSecuIDJB);
            this.panel10.Controls.Add(this.browseSecuIDJB);
            this.panel10.Name = "panel10";
            this.validateTip.SetToolTip(this.panel10, resources.GetString("panel10.ToolTip"));
            // 
            // deleteSecuIDJB
            // 
            resources.ApplyResources(this.deleteSecuIDJB, "deleteSecuIDJB");
            this.deleteSecuIDJB.Name = "deleteSecuIDJB";
            this.validateTip.SetToolTip(this.deleteSecuIDJB, resources.GetString("deleteSecuIDJB.ToolTip"));
            this.deleteSecuIDJB.UseVisualStyleBackColor = true;
            this.deleteSecuIDJB.Click += new System.EventHandler(this.deleteSecuIDJB_Click);
            // 
            // browseSecuIDJB
            // 
            resources.ApplyResources(this.browseSecuIDJB, "browseSecuIDJB");
            this.browseSecuIDJB.Name = "browseSecuIDJB";
            this.validateTip.SetToolTip(this.browseSecuIDJB, resources.GetString("browseSecuIDJB.ToolTip"));
            this.browseSecuIDJB.UseVisualStyleBackColor = true;
            this.browseSecuIDJB.Click += new System.EventHandler(this.browseSecuIDJB_Click);
            // 
            // panel11
            // 
            resources.ApplyResources(this.panel11, "panel11");
            this.panel11.Controls.Add(this.isSecuIDGroupCB);
            this.panel11.Name = "panel11";
            this.validateTip.SetToolTip(this.panel11, resources.GetString("panel11.ToolTip"));
            // 
            // isSecuIDGroupCB
            // 
            resources.ApplyResources(this.isSecuIDGroupCB, "isSecuIDGroupCB");
            this.isSecuIDGroupCB.Checked = true;
            this.isSecuIDGroupCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isSecuIDGroupCB.Name = "isSecuIDGroupCB";
            this.validateTip.SetToolTip(this.isSecuIDGroupCB, resources.GetString("isSecuIDGroupCB.ToolTip"));
            this.isSecuIDGroupCB.UseVisualStyleBackColor = true;
            this.isSecuIDGroupCB.CheckedChanged += new System.EventHandler(this.isSecuIDGroupCB_CheckedChanged);
            // 
            // browseSecuIDDialog
            // 
            this.browseSecuIDDialog.DereferenceLinks = false;
            resources.ApplyResources(this.browseSecuIDDialog, "browseSecuIDDialog");
            this.browseSecuIDDialog.InitialDirectory = "Desktop";
            this.browseSecuIDDialog.Multiselect = true;
            // 
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // ExchangeLimitPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel7);
            this.Name = "ExchangeLimitPanel";
            this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.ExchangeLimitPanel_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.openTimesNum)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.secuIDGroup.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SecuIDListView)).EndInit();
            this.panel9.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.NumericUpDown openTimesNum;
        public System.Windows.Forms.CheckBox isOpenTimesCB;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.CheckBox isHandleSecuID;
        private System.Windows.Forms.Panel panel3;
        public System.Windows.Forms.TextBox setPasswordTA;
        public System.Windows.Forms.CheckBox isSetPassword;
        private System.Windows.Forms.Panel panel4;
        public matb setMacTA;
        public System.Windows.Forms.CheckBox isSetMac;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel10;
        public System.Windows.Forms.Button deleteSecuIDJB;
        public System.Windows.Forms.Button browseSecuIDJB;
        private System.Windows.Forms.Panel panel11;
        public System.Windows.Forms.CheckBox isSecuIDGroupCB;
        private System.Windows.Forms.Panel panel12;
        public BrightIdeasSoftware.ObjectListView SecuIDListView;
        public BrightIdeasSoftware.OLVColumn secuFileCol;
        public BrightIdeasSoftware.OLVColumn secuPathCol;
        private System.Windows.Forms.GroupBox secuIDGroup;
        public System.Windows.Forms.OpenFileDialog browseSecuIDDialog;
        private BrightIdeasSoftware.OLVColumn secuIDCol;
        public System.Windows.Forms.ToolTip validateTip;
    }
}
