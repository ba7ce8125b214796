using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Idle time-out warning: counts down the owner's remaining time each second, lets the user
    /// sign out now or go on working, and closes by itself when the time is up.
    /// </summary>
    public class CheckTimeOutForm : Form, ILanguageForm
    {
        private DSFormLib dsLib;
        private ICheckTimeOutFormOwner owner;
        private Thread ownerThread;

        private System.ComponentModel.IContainer components = null;
        private PictureBox pictureBox1;
        private Label msgTF;
        public Label timeLabel;
        public Button continueJB;
        public Button logoutJB;
        private System.Windows.Forms.Timer countTimer;

        public CheckTimeOutForm()
        {
            InitializeComponent();
        }

        public void initForm(DSFormLib lib, ICheckTimeOutFormOwner o)
        {
            dsLib = lib;
            owner = o;
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
            showTime();
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// getTimeOut is the time left in milliseconds; at zero or below the window closes.
        /// </summary>
        private void showTime()
        {
            long left = owner.getTimeOut();
            if (left <= 0)
            {
                timeLabel.Text = "00:00";
                return;
            }
            long seconds = left / 1000;
            timeLabel.Text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        private void countTimer_Tick(object sender, EventArgs e)
        {
            showTime();
            if (owner.getTimeOut() <= 0)
            {
                Close();
            }
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }

        private void continueJB_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void logoutJB_Click(object sender, EventArgs e)
        {
            owner.userLogout();
            Close();
        }

        private void CheckTimeOutForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
            countTimer.Start();
        }

        /// <summary>
        /// The owner drops its reference, so the next warning builds a new window.
        /// </summary>
        private void CheckTimeOutForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            countTimer.Stop();
            dsLib.removeFromLangUIList(this);
            owner.closeForm();
        }

        private void CheckTimeOutForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            global::DSLib.com.lanmeno.dslib.util.GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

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
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.msgTF = new System.Windows.Forms.Label();
            this.timeLabel = new System.Windows.Forms.Label();
            this.continueJB = new System.Windows.Forms.Button();
            this.logoutJB = new System.Windows.Forms.Button();
            this.countTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(387, 49);
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // msgTF
            // 
            this.msgTF.Location = new System.Drawing.Point(12, 58);
            this.msgTF.Name = "msgTF";
            this.msgTF.Size = new System.Drawing.Size(362, 36);
            this.msgTF.Text = "您已閒置一段時間，系統將在倒數結束時自動登出。";
            // 
            // timeLabel
            // 
            this.timeLabel.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.timeLabel.ForeColor = System.Drawing.Color.Red;
            this.timeLabel.Location = new System.Drawing.Point(12, 96);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.Size = new System.Drawing.Size(362, 36);
            this.timeLabel.Text = "00:00";
            this.timeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // continueJB
            // 
            this.continueJB.Location = new System.Drawing.Point(196, 142);
            this.continueJB.Name = "continueJB";
            this.continueJB.Size = new System.Drawing.Size(85, 23);
            this.continueJB.TabIndex = 0;
            this.continueJB.Text = "繼續使用";
            this.continueJB.UseVisualStyleBackColor = true;
            this.continueJB.Click += new System.EventHandler(this.continueJB_Click);
            // 
            // logoutJB
            // 
            this.logoutJB.Location = new System.Drawing.Point(289, 142);
            this.logoutJB.Name = "logoutJB";
            this.logoutJB.Size = new System.Drawing.Size(85, 23);
            this.logoutJB.TabIndex = 1;
            this.logoutJB.Text = "立即登出";
            this.logoutJB.UseVisualStyleBackColor = true;
            this.logoutJB.Click += new System.EventHandler(this.logoutJB_Click);
            // 
            // countTimer
            // 
            this.countTimer.Interval = 1000;
            this.countTimer.Tick += new System.EventHandler(this.countTimer_Tick);
            // 
            // CheckTimeOutForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(386, 177);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.msgTF);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.continueJB);
            this.Controls.Add(this.logoutJB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CheckTimeOutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " 閒置逾時 ";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CheckTimeOutForm_FormClosed);
            this.Load += new System.EventHandler(this.CheckTimeOutForm_Load);
            this.Shown += new System.EventHandler(this.CheckTimeOutForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
