using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Base of the countdown windows (EnforceLogoutForm, EnforceReloginForm, CheckTimeOutForm):
    /// the logo bar, a message, the time left in large red figures and a row of controls under
    /// it. The window is in dsLib's language list from Load to FormClosed.
    /// </summary>
    public class CountdownForm : Form, ILanguageForm
    {
        protected DSFormLib dsLib;
        private Thread ownerThread;

        protected System.ComponentModel.IContainer components = new System.ComponentModel.Container();
        private PictureBox pictureBox1;
        protected Label msgTF;
        public Label timeLabel;
        /// <summary>
        /// Top of the row of controls under the time left.
        /// </summary>
        protected readonly int rowTop;

        /// <summary>
        /// msgHeight is the height of the message; the time left and the row follow under it.
        /// </summary>
        protected CountdownForm(string name, string title, string msg, int msgHeight)
        {
            SuspendLayout();
            pictureBox1 = new PictureBox { BackColor = Color.White, Location = new Point(0, 0), Name = "pictureBox1", Size = new Size(387, 49), TabStop = false };
            pictureBox1.Paint += new PaintEventHandler(pictureBox1_Paint);
            msgTF = new Label { Location = new Point(12, 58), Name = "msgTF", Size = new Size(362, msgHeight), Text = msg };
            timeLabel = new Label { Font = new Font("Arial", 20F, FontStyle.Bold), ForeColor = Color.Red, Location = new Point(12, msgTF.Bottom + 2),
                Name = "timeLabel", Size = new Size(362, 36), Text = "00:00", TextAlign = ContentAlignment.MiddleCenter };
            rowTop = timeLabel.Bottom + 10;

            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(386, rowTop + 36);
            Controls.Add(pictureBox1);
            Controls.Add(msgTF);
            Controls.Add(timeLabel);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = name;
            StartPosition = FormStartPosition.CenterScreen;
            Text = title;
            TopMost = true;
            FormClosed += new FormClosedEventHandler(CountdownForm_FormClosed);
            Load += new EventHandler(CountdownForm_Load);
            Shown += new EventHandler(CountdownForm_Shown);
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds a button to the row under the time left.
        /// </summary>
        protected void addButton(string name, string text, int left, int width, int tabIndex, EventHandler click)
        {
            Button button = new Button { Location = new Point(left, rowTop), Name = name, Size = new Size(width, 23), TabIndex = tabIndex, Text = text, UseVisualStyleBackColor = true };
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>
        /// The row of the enforce windows: the reminder, whose minutes (1, 3, 5 or 10) go to
        /// reNotify to hide the window until that much time is left, and the button that acts at
        /// once. Their close box is disabled, so one of the two must be chosen.
        /// </summary>
        protected void addEnforceRow(Action<int> reNotify, string actionName, string actionText, EventHandler action)
        {
            Label label1 = new Label { AutoSize = true, Location = new Point(12, rowTop + 6), Name = "label1", Text = "提醒時間(分):" };
            ComboBox reNotifyCB = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, rowTop + 2), Name = "reNotifyCB", Size = new Size(56, 20), TabIndex = 2 };
            reNotifyCB.Items.AddRange(new object[] { 1, 3, 5, 10 });
            reNotifyCB.SelectedIndex = 0;
            Controls.Add(label1);
            Controls.Add(reNotifyCB);
            addButton("reNotifyJB", "稍後提醒", 172, 90, 1, delegate { reNotify((int)reNotifyCB.SelectedItem); });
            addButton(actionName, actionText, 268, 106, 0, action);
            Load += delegate { dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32()); };
        }

        /// <summary>
        /// timeLeft is in milliseconds. Called again when the countdown restarts on an open window.
        /// </summary>
        protected void initCountdown(DSFormLib lib, long timeLeft)
        {
            dsLib = lib;
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
            setOwnerTexts();
            showTimeLeft(timeLeft);
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// Texts that come from the owner, set on init and again on a language change.
        /// </summary>
        protected virtual void setOwnerTexts()
        {
        }

        /// <summary>
        /// timeLeft is in milliseconds, shown as minutes and seconds; none left shows 00:00. May be
        /// called from the counting thread.
        /// </summary>
        protected void showTimeLeft(long timeLeft)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { showTimeLeft(timeLeft); }));
                return;
            }
            long seconds = Math.Max(timeLeft, 0) / 1000;
            timeLabel.Text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        public void setTimeLabel(int displayTime)
        {
            showTimeLeft(displayTime);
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
            setOwnerTexts();
            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }

        private void CountdownForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        private void CountdownForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
        }

        private void CountdownForm_Shown(object sender, EventArgs e)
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
    }
}
