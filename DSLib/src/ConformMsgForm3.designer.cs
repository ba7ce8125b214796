namespace DSLib.com.lanmeno.dslib.form
{
    partial class ConformMsgForm3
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformMsgForm3));
            this.actionJB3 = new System.Windows.Forms.Button();
            this.actionJB2 = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.msgTF = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.actionJB1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // actionJB3
            // 
            resources.ApplyResources(this.actionJB3, "actionJB3");
            this.actionJB3.Name = "actionJB3";
            this.actionJB3.UseVisualStyleBackColor = true;
            this.actionJB3.Click += new System.EventHandler(this.actionJB3_Click);
            // 
            // actionJB2
            // 
            resources.ApplyResources(this.actionJB2, "actionJB2");
            this.actionJB2.Name = "actionJB2";
            this.actionJB2.UseVisualStyleBackColor = true;
            this.actionJB2.Click += new System.EventHandler(this.actionJB2_Click);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = global::DSLib.Properties.Resources._1279110103_clean;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            // 
            // msgTF
            // 
            resources.ApplyResources(this.msgTF, "msgTF");
            this.msgTF.BackColor = System.Drawing.SystemColors.Control;
            this.msgTF.Name = "msgTF";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // actionJB1
            // 
            resources.ApplyResources(this.actionJB1, "actionJB1");
            this.actionJB1.Name = "actionJB1";
            this.actionJB1.UseVisualStyleBackColor = true;
            this.actionJB1.Click += new System.EventHandler(this.actionJB1_Click);
            // 
            // ConformMsgForm3
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.actionJB1);
            this.Controls.Add(this.actionJB3);
            this.Controls.Add(this.actionJB2);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.msgTF);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConformMsgForm3";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConformMsgForm_FormClosed);
            this.Load += new System.EventHandler(this.ConformMsgForm_Load);
            this.Shown += new System.EventHandler(this.ConformMsgForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConformMsgForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.Button actionJB2;
        public System.Windows.Forms.Label msgTF;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        public System.Windows.Forms.Button actionJB1;
        private System.Windows.Forms.Button actionJB3;
    }
}
