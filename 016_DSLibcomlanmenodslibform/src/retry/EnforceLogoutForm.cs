using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.retry.data;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Countdown to a forced sign-out, driven by EnforceLogoutCtrl: the time left, a sign-out-now
    /// button, and a reminder that hides the window until the chosen number of minutes remain.
    /// </summary>
    public class EnforceLogoutForm : Form, IEnforceForm, ILanguageForm
    {
        private DSFormLib dsLib;
        private EnforceLogoutCtrl ctrl;
        private Thread ownerThread;

        private System.ComponentModel.IContainer components = null;
        private PictureBox pictureBox1;
        private Label msgTF;
        public Label timeLabel;
        private Label label1;
        public ComboBox reNotifyCB;
        public Button reNotifyJB;
        public Button logoutJB;

        public EnforceLogoutForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// afterTime is in minutes. Called again when the countdown restarts on an open window.
        /// </summary>
        public void initForm(DSFormLib lib, EnforceLogoutCtrl c, int afterTime)
        {
            dsLib = lib;
            ctrl = c;
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
            msgTF.Text = ctrl.getEnforceReason();
            setTimeLabel(afterTime * 60 * 1000);
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// displayTime is the time left in milliseconds, shown as minutes and seconds. Called from
        /// the counting thread.
        /// </summary>
        public void setTimeLabel(int displayTime)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { setTimeLabel(displayTime); }));
                return;
            }
            int seconds = displayTime / 1000;
            timeLabel.Text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        public void closeEnforceForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(closeEnforceForm));
                return;
            }
            Close();
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            msgTF.Text = ctrl.getEnforceReason();
            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }

        private void logoutJB_Click(object sender, EventArgs e)
        {
            IEnforceLogoutFormOwner owner = ctrl.owner;
            ctrl.cancelCtrl();
            owner.userLogout();
        }

        private void reNotifyJB_Click(object sender, EventArgs e)
        {
            ctrl.setReNotifyTime((int)reNotifyCB.SelectedItem);
        }

        private void EnforceLogoutForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
            dsLib.putToLangUIList(this);
        }

        private void EnforceLogoutForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
        }

        private void EnforceLogoutForm_Shown(object sender, EventArgs e)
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
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.msgTF = new System.Windows.Forms.Label();
            this.timeLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.reNotifyCB = new System.Windows.Forms.ComboBox();
            this.reNotifyJB = new System.Windows.Forms.Button();
            this.logoutJB = new System.Windows.Forms.Button();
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
            this.msgTF.Size = new System.Drawing.Size(362, 48);
            this.msgTF.Text = "系統將在倒數結束時強制登出，請先儲存您的工作。";
            // 
            // timeLabel
            // 
            this.timeLabel.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.timeLabel.ForeColor = System.Drawing.Color.Red;
            this.timeLabel.Location = new System.Drawing.Point(12, 108);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.Size = new System.Drawing.Size(362, 36);
            this.timeLabel.Text = "00:00";
            this.timeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 160);
            this.label1.Name = "label1";
            this.label1.Text = "提醒時間(分):";
            // 
            // reNotifyCB
            // 
            this.reNotifyCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.reNotifyCB.Items.AddRange(new object[] { 1, 3, 5, 10 });
            this.reNotifyCB.Location = new System.Drawing.Point(110, 156);
            this.reNotifyCB.Name = "reNotifyCB";
            this.reNotifyCB.SelectedIndex = 0;
            this.reNotifyCB.Size = new System.Drawing.Size(56, 20);
            this.reNotifyCB.TabIndex = 2;
            // 
            // reNotifyJB
            // 
            this.reNotifyJB.Location = new System.Drawing.Point(172, 154);
            this.reNotifyJB.Name = "reNotifyJB";
            this.reNotifyJB.Size = new System.Drawing.Size(90, 23);
            this.reNotifyJB.TabIndex = 1;
            this.reNotifyJB.Text = "稍後提醒";
            this.reNotifyJB.UseVisualStyleBackColor = true;
            this.reNotifyJB.Click += new System.EventHandler(this.reNotifyJB_Click);
            // 
            // logoutJB
            // 
            this.logoutJB.Location = new System.Drawing.Point(268, 154);
            this.logoutJB.Name = "logoutJB";
            this.logoutJB.Size = new System.Drawing.Size(106, 23);
            this.logoutJB.TabIndex = 0;
            this.logoutJB.Text = "立即登出";
            this.logoutJB.UseVisualStyleBackColor = true;
            this.logoutJB.Click += new System.EventHandler(this.logoutJB_Click);
            // 
            // EnforceLogoutForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(386, 190);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.msgTF);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.reNotifyCB);
            this.Controls.Add(this.reNotifyJB);
            this.Controls.Add(this.logoutJB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EnforceLogoutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " 強制登出 ";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EnforceLogoutForm_FormClosed);
            this.Load += new System.EventHandler(this.EnforceLogoutForm_Load);
            this.Shown += new System.EventHandler(this.EnforceLogoutForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
