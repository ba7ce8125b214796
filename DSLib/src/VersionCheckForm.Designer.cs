namespace DSLib.com.lanmeno.dslib.form {
    partial class VersionCheckForm {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionCheckForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.serverVerLabel = new System.Windows.Forms.LinkLabel();
            this.clientVerLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cancelJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.serverVerLabel);
            this.groupBox1.Controls.Add(this.clientVerLabel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // serverVerLabel
            // 
            resources.ApplyResources(this.serverVerLabel, "serverVerLabel");
            this.serverVerLabel.Name = "serverVerLabel";
            this.serverVerLabel.TabStop = true;
            this.serverVerLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.serverVerLabel_LinkClicked);
            // 
            // clientVerLabel
            // 
            resources.ApplyResources(this.clientVerLabel, "clientVerLabel");
            this.clientVerLabel.Name = "clientVerLabel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.Blue;
            this.label2.Name = "label2";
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
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.Red;
            this.label5.Name = "label5";
            // 
            // VersionCheckForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionCheckForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VersionCheckForm_FormClosed);
            this.Load += new System.EventHandler(this.VersionCheckForm_Load);
            this.Shown += new System.EventHandler(this.VersionCheckForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.VersionCheckForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel serverVerLabel;
        public System.Windows.Forms.Label clientVerLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.Button cancelJB;
        public System.Windows.Forms.Button okJB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
    }
}
