namespace DSUI.com.lanmeno.dsclient.ui.form
{
    partial class ConformImportOfflineAgentFile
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformImportOfflineAgentFile));
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.warningLabel2 = new System.Windows.Forms.Label();
            this.warningLabel1 = new System.Windows.Forms.Label();
            this.eCountLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.eeTimeLabel = new System.Windows.Forms.Label();
            this.esTimeLabel = new System.Windows.Forms.Label();
            this.sCountLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.seTimeLabel = new System.Windows.Forms.Label();
            this.ssTimeLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.okJB = new System.Windows.Forms.Button();
            this.cancelJB = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.warningLabel2);
            this.groupBox1.Controls.Add(this.warningLabel1);
            this.groupBox1.Controls.Add(this.eCountLabel);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.eeTimeLabel);
            this.groupBox1.Controls.Add(this.esTimeLabel);
            this.groupBox1.Controls.Add(this.sCountLabel);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.seTimeLabel);
            this.groupBox1.Controls.Add(this.ssTimeLabel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.Red;
            this.label5.Name = "label5";
            // 
            // warningLabel2
            // 
            resources.ApplyResources(this.warningLabel2, "warningLabel2");
            this.warningLabel2.ForeColor = System.Drawing.Color.Red;
            this.warningLabel2.Name = "warningLabel2";
            // 
            // warningLabel1
            // 
            resources.ApplyResources(this.warningLabel1, "warningLabel1");
            this.warningLabel1.ForeColor = System.Drawing.Color.Red;
            this.warningLabel1.Name = "warningLabel1";
            // 
            // eCountLabel
            // 
            resources.ApplyResources(this.eCountLabel, "eCountLabel");
            this.eCountLabel.Name = "eCountLabel";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // eeTimeLabel
            // 
            resources.ApplyResources(this.eeTimeLabel, "eeTimeLabel");
            this.eeTimeLabel.Name = "eeTimeLabel";
            // 
            // esTimeLabel
            // 
            resources.ApplyResources(this.esTimeLabel, "esTimeLabel");
            this.esTimeLabel.Name = "esTimeLabel";
            // 
            // sCountLabel
            // 
            resources.ApplyResources(this.sCountLabel, "sCountLabel");
            this.sCountLabel.Name = "sCountLabel";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // seTimeLabel
            // 
            resources.ApplyResources(this.seTimeLabel, "seTimeLabel");
            this.seTimeLabel.Name = "seTimeLabel";
            // 
            // ssTimeLabel
            // 
            resources.ApplyResources(this.ssTimeLabel, "ssTimeLabel");
            this.ssTimeLabel.Name = "ssTimeLabel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // ConformImportOfflineAgentFile
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConformImportOfflineAgentFile";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConformImportOfflineAgentFile_FormClosed);
            this.Load += new System.EventHandler(this.ConformImportOfflineAgentFile_Load);
            this.Shown += new System.EventHandler(this.ConformImportOfflineAgentFile_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConformImportOfflineAgentFile_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label ssTimeLabel;
        private System.Windows.Forms.Label sCountLabel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label seTimeLabel;
        private System.Windows.Forms.Label warningLabel1;
        private System.Windows.Forms.Label eCountLabel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label eeTimeLabel;
        private System.Windows.Forms.Label esTimeLabel;
        private System.Windows.Forms.Label warningLabel2;
        private System.Windows.Forms.Button okJB;
        private System.Windows.Forms.Button cancelJB;
        private System.Windows.Forms.Label label5;
    }
}
