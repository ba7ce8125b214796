namespace DSLib.com.lanmeno.dslib.form.vault.outofvault
{
    partial class OutOfVaultForm
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel fileSelectPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.Button closeJB;
        public System.Windows.Forms.Button decryptJB;
        private System.Windows.Forms.GroupBox groupBox2;
        public global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel2 dstPathPanel21;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// important:the design form may get wrong initialize.
        /// 修改時，要設定 UseMnemonic = false 避免讀取本地語系檔，達到適合的原始碼進行修改。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutOfVaultForm));
            this.fileSelectPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.closeJB = new System.Windows.Forms.Button();
            this.decryptJB = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dstPathPanel21 = new global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel2();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileSelectPanel1
            // 
            resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
            this.fileSelectPanel1.Name = "fileSelectPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.fileSelectPanel1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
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
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.dstPathPanel21);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // dstPathPanel21
            // 
            resources.ApplyResources(this.dstPathPanel21, "dstPathPanel21");
            this.dstPathPanel21.Name = "dstPathPanel21";
            // 
            // OutOfVaultForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.closeJB);
            this.Controls.Add(this.decryptJB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "OutOfVaultForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DecryptForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.DecryptForm_Load);
            this.Shown += new System.EventHandler(this.EncryptForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DecryptForm_KeyDown);
            this.Move += new System.EventHandler(this.DecryptForm_Move);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
