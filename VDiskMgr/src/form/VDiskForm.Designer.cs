namespace VDiskMgr.com.lanmeno.vault.vdiskmgr.form
{
    partial class VDiskForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VDiskForm));
            this.label1 = new System.Windows.Forms.Label();
            this.driveCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pathJT = new System.Windows.Forms.TextBox();
            this.sizeJT = new System.Windows.Forms.TextBox();
            this.browseJB = new System.Windows.Forms.Button();
            this.cancelJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 89);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Drive:";
            // 
            // driveCB
            // 
            this.driveCB.FormattingEnabled = true;
            this.driveCB.Location = new System.Drawing.Point(34, 104);
            this.driveCB.Name = "driveCB";
            this.driveCB.Size = new System.Drawing.Size(297, 20);
            this.driveCB.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(32, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Path:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(32, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "Size: (MB)";
            // 
            // pathJT
            // 
            this.pathJT.Location = new System.Drawing.Point(34, 24);
            this.pathJT.Name = "pathJT";
            this.pathJT.Size = new System.Drawing.Size(297, 22);
            this.pathJT.TabIndex = 0;
            // 
            // sizeJT
            // 
            this.sizeJT.Location = new System.Drawing.Point(34, 64);
            this.sizeJT.Name = "sizeJT";
            this.sizeJT.Size = new System.Drawing.Size(297, 22);
            this.sizeJT.TabIndex = 2;
            // 
            // browseJB
            // 
            this.browseJB.Location = new System.Drawing.Point(337, 23);
            this.browseJB.Name = "browseJB";
            this.browseJB.Size = new System.Drawing.Size(75, 23);
            this.browseJB.TabIndex = 1;
            this.browseJB.Text = "Browse";
            this.browseJB.UseVisualStyleBackColor = true;
            this.browseJB.Click += new System.EventHandler(this.browseJB_Click);
            // 
            // cancelJB
            // 
            this.cancelJB.Location = new System.Drawing.Point(337, 141);
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.Size = new System.Drawing.Size(75, 23);
            this.cancelJB.TabIndex = 5;
            this.cancelJB.Text = "Cancel";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // okJB
            // 
            this.okJB.Location = new System.Drawing.Point(256, 141);
            this.okJB.Name = "okJB";
            this.okJB.Size = new System.Drawing.Size(75, 23);
            this.okJB.TabIndex = 4;
            this.okJB.Text = "Create";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.CheckFileExists = false;
            this.openFileDialog.FileName = "dsvault.dsv";
            this.openFileDialog.Filter = "DSV files (*.dsv)|*.dsv";
            // 
            // VDiskForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(446, 180);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.browseJB);
            this.Controls.Add(this.sizeJT);
            this.Controls.Add(this.pathJT);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.driveCB);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VDiskForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VDiskForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox driveCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox pathJT;
        private System.Windows.Forms.TextBox sizeJT;
        private System.Windows.Forms.Button browseJB;
        private System.Windows.Forms.Button cancelJB;
        private System.Windows.Forms.Button okJB;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
    }
}
