namespace DSLib.com.lanmeno.dslib.form
{
    partial class ConformTextForm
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformTextForm));
            this.button1 = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.msgTF = new System.Windows.Forms.Label();
            this.inputMsgTB = new System.Windows.Forms.TextBox();
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.validateTip.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.validateTip.SetToolTip(this.okJB, resources.GetString("okJB.ToolTip"));
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // msgTF
            // 
            resources.ApplyResources(this.msgTF, "msgTF");
            this.msgTF.BackColor = System.Drawing.SystemColors.Control;
            this.msgTF.Name = "msgTF";
            this.validateTip.SetToolTip(this.msgTF, resources.GetString("msgTF.ToolTip"));
            // 
            // inputMsgTB
            // 
            resources.ApplyResources(this.inputMsgTB, "inputMsgTB");
            this.inputMsgTB.Name = "inputMsgTB";
            this.validateTip.SetToolTip(this.inputMsgTB, resources.GetString("inputMsgTB.ToolTip"));
            this.inputMsgTB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.inputMsgTB_KeyDown);
            // 
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = global::DSLib.Properties.Resources._1279110103_clean;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.validateTip.SetToolTip(this.pictureBox2, resources.GetString("pictureBox2.ToolTip"));
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.validateTip.SetToolTip(this.pictureBox1, resources.GetString("pictureBox1.ToolTip"));
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // ConformTextForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.inputMsgTB);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.msgTF);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConformTextForm";
            this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConformMsgForm_FormClosed);
            this.Load += new System.EventHandler(this.ConformMsgForm_Load);
            this.Shown += new System.EventHandler(this.ConformTextForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConformMsgForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        public System.Windows.Forms.Button okJB;
        public System.Windows.Forms.Label msgTF;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.TextBox inputMsgTB;
        public System.Windows.Forms.ToolTip validateTip;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;








    }
}
