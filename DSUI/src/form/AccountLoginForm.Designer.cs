namespace DSUI.com.lanmeno.dsclient.ui.form
{
    partial class AccountLoginForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountLoginForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.savePasswordCB = new System.Windows.Forms.CheckBox();
            this.saveNameCB = new System.Windows.Forms.CheckBox();
            this.passwordTF = new System.Windows.Forms.TextBox();
            this.nameTF = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.CancelJB = new System.Windows.Forms.Button();
            this.OKJB = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.savePasswordCB);
            this.groupBox1.Controls.Add(this.saveNameCB);
            this.groupBox1.Controls.Add(this.passwordTF);
            this.groupBox1.Controls.Add(this.nameTF);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // savePasswordCB
            // 
            resources.ApplyResources(this.savePasswordCB, "savePasswordCB");
            this.savePasswordCB.Name = "savePasswordCB";
            this.savePasswordCB.UseVisualStyleBackColor = true;
            // 
            // saveNameCB
            // 
            resources.ApplyResources(this.saveNameCB, "saveNameCB");
            this.saveNameCB.Name = "saveNameCB";
            this.saveNameCB.UseVisualStyleBackColor = true;
            this.saveNameCB.CheckedChanged += new System.EventHandler(this.saveNameCB_CheckedChanged);
            // 
            // passwordTF
            // 
            resources.ApplyResources(this.passwordTF, "passwordTF");
            this.passwordTF.BackColor = System.Drawing.SystemColors.Info;
            this.passwordTF.Name = "passwordTF";
            this.passwordTF.Click += new System.EventHandler(this.passwordTF_Click);
            this.passwordTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.passwordTF_KeyDown);
            this.passwordTF.Leave += new System.EventHandler(this.passwordTF_Leave);
            // 
            // nameTF
            // 
            resources.ApplyResources(this.nameTF, "nameTF");
            this.nameTF.BackColor = System.Drawing.SystemColors.Info;
            this.nameTF.Name = "nameTF";
            this.nameTF.Click += new System.EventHandler(this.nameTF_Click);
            this.nameTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.nameTF_KeyDown);
            this.nameTF.Leave += new System.EventHandler(this.nameTF_Leave);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CancelJB
            // 
            resources.ApplyResources(this.CancelJB, "CancelJB");
            this.CancelJB.Name = "CancelJB";
            this.CancelJB.UseVisualStyleBackColor = true;
            this.CancelJB.Click += new System.EventHandler(this.button1_Click);
            // 
            // OKJB
            // 
            resources.ApplyResources(this.OKJB, "OKJB");
            this.OKJB.Name = "OKJB";
            this.OKJB.UseVisualStyleBackColor = true;
            this.OKJB.Click += new System.EventHandler(this.button2_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackgroundImage = global::DSUI.Properties.Resources.header_bg;
            this.pictureBox1.Image = global::DSUI.Properties.Resources.header_lt;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // AccountLoginForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.OKJB);
            this.Controls.Add(this.CancelJB);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountLoginForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AccountLoginForm_FormClosed);
            this.Load += new System.EventHandler(this.AccountLoginForm_Load);
            this.Shown += new System.EventHandler(this.AccountLoginForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccountLoginForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox nameTF;
        public System.Windows.Forms.TextBox passwordTF;
        public System.Windows.Forms.Button OKJB;
        public System.Windows.Forms.Button CancelJB;
        public System.Windows.Forms.CheckBox saveNameCB;
        public System.Windows.Forms.CheckBox savePasswordCB;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
