namespace DSLib.com.lanmeno.dslib.form.encrypt
{
	partial class EncryptForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.Button closeJB;
		public System.Windows.Forms.Button decryptJB;
		public global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel dstPathPanel1;
		public global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel fileSelectPanel1;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptForm));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.dstPathPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.fileSelectPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel();
			this.closeJB = new System.Windows.Forms.Button();
			this.decryptJB = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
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
			// closeJB
			// 
			resources.ApplyResources(this.closeJB, "closeJB");
			this.closeJB.Name = "closeJB";
			this.closeJB.UseVisualStyleBackColor = true;
			this.closeJB.Click += new System.EventHandler(this.closeJB_Click);
			// 
			// decryptJB
			// 
			resources.ApplyResources(this.decryptJB, "decryptJB");
			this.decryptJB.Name = "decryptJB";
			this.decryptJB.UseVisualStyleBackColor = true;
			this.decryptJB.Click += new System.EventHandler(this.decryptJB_Click);
			// 
			// EncryptForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.closeJB);
			this.Controls.Add(this.decryptJB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncryptForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DecryptForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DecryptForm_FormClosed);
			this.Load += new System.EventHandler(this.DecryptForm_Load);
			this.Shown += new System.EventHandler(this.EncryptForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DecryptForm_KeyDown);
			this.Move += new System.EventHandler(this.DecryptForm_Move);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
