namespace DSLib.com.lanmeno.dslib.form.exchange
{
    partial class ExchangeForm
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fileSelectPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.FileSelectPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dstPathPanel21 = new global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel2();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.datePanel1 = new global::DSLib.com.lanmeno.dslib.form.common.DatePanel2();
            this.download64Label = new System.Windows.Forms.LinkLabel();
            this.download32Label = new System.Windows.Forms.LinkLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.cancelJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.exchangeLimitPanel1 = new global::DSLib.com.lanmeno.dslib.form.common.ExchangeLimitPanel2();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.fileSelectPanel1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // fileSelectPanel1
            // 
            resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
            this.fileSelectPanel1.Name = "fileSelectPanel1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dstPathPanel21);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // dstPathPanel21
            // 
            resources.ApplyResources(this.dstPathPanel21, "dstPathPanel21");
            this.dstPathPanel21.Name = "dstPathPanel21";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox4);
            this.tabPage2.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.exchangeLimitPanel1);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.datePanel1);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // datePanel1
            // 
            resources.ApplyResources(this.datePanel1, "datePanel1");
            this.datePanel1.Name = "datePanel1";
            // 
            // download64Label
            // 
            resources.ApplyResources(this.download64Label, "download64Label");
            this.download64Label.Name = "download64Label";
            this.download64Label.TabStop = true;
            this.download64Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.download64Label_LinkClicked);
            // 
            // download32Label
            // 
            resources.ApplyResources(this.download32Label, "download32Label");
            this.download32Label.Name = "download32Label";
            this.download32Label.TabStop = true;
            this.download32Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.download32Label_LinkClicked);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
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
            // exchangeLimitPanel1
            // 
            resources.ApplyResources(this.exchangeLimitPanel1, "exchangeLimitPanel1");
            this.exchangeLimitPanel1.Name = "exchangeLimitPanel1";
            // 
            // ExchangeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.download64Label);
            this.Controls.Add(this.download32Label);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExchangeForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExchangeForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExchangeForm_FormClosed);
            this.Load += new System.EventHandler(this.ExchangeForm_Load);
            this.Shown += new System.EventHandler(this.ExchangeForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExchangeForm_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
