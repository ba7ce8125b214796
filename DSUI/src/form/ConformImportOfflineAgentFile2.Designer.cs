namespace DSUI.com.lanmeno.dsclient.ui.form
{
    partial class ConformImportOfflineAgentFile2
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformImportOfflineAgentFile2));
            this.cancelJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.eCountLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.eeTimeLabel = new System.Windows.Forms.Label();
            this.esTimeLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.eCountLabel);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.eeTimeLabel);
            this.groupBox1.Controls.Add(this.esTimeLabel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "label1";
            // 
            // ConformImportOfflineAgentFile2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConformImportOfflineAgentFile2";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConformImportOfflineAgentFile_FormClosed);
            this.Load += new System.EventHandler(this.ConformImportOfflineAgentFile_Load);
            this.Shown += new System.EventHandler(this.ConformImportOfflineAgentFile2_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConformImportOfflineAgentFile_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button cancelJB;
        private System.Windows.Forms.Button okJB;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label eCountLabel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label eeTimeLabel;
        private System.Windows.Forms.Label esTimeLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
    }
}
