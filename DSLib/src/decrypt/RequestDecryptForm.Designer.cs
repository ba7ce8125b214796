namespace DSLib.com.lanmeno.dslib.form.decrypt {
	partial class RequestDecryptForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequestDecryptForm));
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.startDate = new System.Windows.Forms.DateTimePicker();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.filePage = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.fileSelectPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel();
			this.requestPage = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.updateGroupJB = new System.Windows.Forms.Button();
			this.groupCB = new System.Windows.Forms.ComboBox();
			this.becauseTA = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.selectAllMI = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteFileMI = new System.Windows.Forms.ToolStripMenuItem();
			this.button2 = new System.Windows.Forms.Button();
			this.browseFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.button1 = new System.Windows.Forms.Button();
			this.validateTip = new System.Windows.Forms.ToolTip(this.components);
			this.tabControl.SuspendLayout();
			this.filePage.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.requestPage.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.ForeColor = System.Drawing.Color.Red;
			this.label10.Name = "label10";
			this.validateTip.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.ForeColor = System.Drawing.Color.Red;
			this.label8.Name = "label8";
			this.validateTip.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.ForeColor = System.Drawing.Color.Red;
			this.label7.Name = "label7";
			this.validateTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// startDate
			// 
			resources.ApplyResources(this.startDate, "startDate");
			this.startDate.Name = "startDate";
			this.validateTip.SetToolTip(this.startDate, resources.GetString("startDate.ToolTip"));
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.filePage);
			this.tabControl.Controls.Add(this.requestPage);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.validateTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// filePage
			// 
			resources.ApplyResources(this.filePage, "filePage");
			this.filePage.Controls.Add(this.groupBox1);
			this.filePage.Name = "filePage";
			this.validateTip.SetToolTip(this.filePage, resources.GetString("filePage.ToolTip"));
			this.filePage.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.fileSelectPanel1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.validateTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// fileSelectPanel1
			// 
			resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
			this.fileSelectPanel1.Name = "fileSelectPanel1";
			this.validateTip.SetToolTip(this.fileSelectPanel1, resources.GetString("fileSelectPanel1.ToolTip"));
			// 
			// requestPage
			// 
			resources.ApplyResources(this.requestPage, "requestPage");
			this.requestPage.Controls.Add(this.groupBox2);
			this.requestPage.Name = "requestPage";
			this.validateTip.SetToolTip(this.requestPage, resources.GetString("requestPage.ToolTip"));
			this.requestPage.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.updateGroupJB);
			this.groupBox2.Controls.Add(this.startDate);
			this.groupBox2.Controls.Add(this.groupCB);
			this.groupBox2.Controls.Add(this.becauseTA);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.validateTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// updateGroupJB
			// 
			resources.ApplyResources(this.updateGroupJB, "updateGroupJB");
			this.updateGroupJB.Name = "updateGroupJB";
			this.validateTip.SetToolTip(this.updateGroupJB, resources.GetString("updateGroupJB.ToolTip"));
			this.updateGroupJB.UseVisualStyleBackColor = true;
			this.updateGroupJB.Click += new System.EventHandler(this.updateGroupJB_Click);
			// 
			// groupCB
			// 
			resources.ApplyResources(this.groupCB, "groupCB");
			this.groupCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupCB.FormattingEnabled = true;
			this.groupCB.Name = "groupCB";
			this.validateTip.SetToolTip(this.groupCB, resources.GetString("groupCB.ToolTip"));
			// 
			// becauseTA
			// 
			resources.ApplyResources(this.becauseTA, "becauseTA");
			this.becauseTA.BackColor = System.Drawing.SystemColors.Info;
			this.becauseTA.Name = "becauseTA";
			this.validateTip.SetToolTip(this.becauseTA, resources.GetString("becauseTA.ToolTip"));
			this.becauseTA.TextChanged += new System.EventHandler(this.becauseTA_TextChanged);
			this.becauseTA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.becauseTA_KeyDown);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.validateTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.validateTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.validateTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllMI,
            this.toolStripSeparator1,
            this.deleteFileMI});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.validateTip.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip"));
			// 
			// selectAllMI
			// 
			resources.ApplyResources(this.selectAllMI, "selectAllMI");
			this.selectAllMI.Name = "selectAllMI";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// deleteFileMI
			// 
			resources.ApplyResources(this.deleteFileMI, "deleteFileMI");
			this.deleteFileMI.Name = "deleteFileMI";
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.validateTip.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.closeJB_Click);
			// 
			// browseFileDialog
			// 
			this.browseFileDialog.DereferenceLinks = false;
			resources.ApplyResources(this.browseFileDialog, "browseFileDialog");
			this.browseFileDialog.InitialDirectory = "Desktop";
			this.browseFileDialog.Multiselect = true;
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.validateTip.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.requestJB_Click);
			// 
			// validateTip
			// 
			this.validateTip.IsBalloon = true;
			// 
			// RequestDecryptForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RequestDecryptForm";
			this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RequestDecryptForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DecryptForm_FormClosed);
			this.Load += new System.EventHandler(this.RequestDecryptForm_Load);
			this.Shown += new System.EventHandler(this.EncryptForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RequestDecryptForm_KeyDown);
			this.tabControl.ResumeLayout(false);
			this.filePage.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.requestPage.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		public System.Windows.Forms.DateTimePicker startDate;
		public System.Windows.Forms.TabControl tabControl;
		public System.Windows.Forms.TabPage filePage;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		public System.Windows.Forms.ToolStripMenuItem selectAllMI;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		public System.Windows.Forms.ToolStripMenuItem deleteFileMI;
		public System.Windows.Forms.TabPage requestPage;
		private System.Windows.Forms.GroupBox groupBox2;
		public System.Windows.Forms.Button updateGroupJB;
		public System.Windows.Forms.ComboBox groupCB;
		public System.Windows.Forms.TextBox becauseTA;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button2;
		public System.Windows.Forms.OpenFileDialog browseFileDialog;
		private System.Windows.Forms.Button button1;
		public System.Windows.Forms.ToolTip validateTip;
		public global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel fileSelectPanel1;


	}
}
