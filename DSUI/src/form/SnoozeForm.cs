using System;
using System.Drawing;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// A question with "now" and "later" answers and the time to ask again: 10 minutes, 30
    /// minutes, 1, 2 or 4 hours, or never (indexes 0 to 5 of comboBox1, as the callers read them).
    /// </summary>
    public class SnoozeForm : Form
    {
        protected DSFormLib dsLib;
        public Label msgLabel;
        public ComboBox comboBox1;
        public Button nowJB;
        public Button laterJB;

        public SnoozeForm()
        {
            GUICtrl gui = GUICtrl.getInstance();
            Text = gui.getProductName();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 130);
            TopMost = true;

            msgLabel = new Label() { Location = new Point(12, 12), Size = new Size(356, 48) };
            comboBox1 = new ComboBox() { Location = new Point(12, 92), Size = new Size(150, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            for (int i = 1; i <= 6; i++)
            {
                comboBox1.Items.Add(gui.getResString("SnoozeForm_Item" + i));
            }
            comboBox1.SelectedIndex = 0;
            nowJB = new Button() { Location = new Point(190, 90), Size = new Size(85, 25), Text = gui.getResString("SnoozeForm_Now") };
            laterJB = new Button() { Location = new Point(283, 90), Size = new Size(85, 25), Text = gui.getResString("SnoozeForm_Later") };
            Controls.AddRange(new Control[] { msgLabel, comboBox1, nowJB, laterJB });
            AcceptButton = nowJB;
            gui.RTLComponent(this);
        }

        public virtual void initForm(DSFormLib lib)
        {
            dsLib = lib;
        }
    }
}

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    /// <summary>
    /// The server asks for a new login: relogin now (isOK) or be asked again after the chosen time.
    /// </summary>
    public class ConformReloginForm : DSUI.com.lanmeno.dsclient.ui.form.SnoozeForm
    {
        public bool isOK = false;

        public ConformReloginForm()
        {
            msgLabel.Text = String.Format(GUICtrl.getInstance().getResString("ConformReloginForm_Msg1"), GUICtrl.getInstance().getProductName());
            nowJB.Click += delegate { isOK = true; Close(); };
            laterJB.Click += delegate { isOK = false; Close(); };
        }
    }
}

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    /// <summary>
    /// Offline session mode found the server again: go online now (doNow) or be reminded after
    /// the chosen time (doLater). The window is kept and shown again from the taskbar notice.
    /// </summary>
    public class ConfirmRetryForm : DSUI.com.lanmeno.dsclient.ui.form.SnoozeForm
    {
        public delegate void ConfirmEventHandler(int selectIndex);

        public event ConfirmEventHandler doNow;
        public event ConfirmEventHandler doLater;

        public ConfirmRetryForm()
        {
            msgLabel.Text = GUICtrl.getInstance().getResString("ConfirmRetryForm_Msg1");
            nowJB.Click += delegate
            {
                Hide();
                if (doNow != null) doNow(comboBox1.SelectedIndex);
            };
            laterJB.Click += delegate
            {
                Hide();
                if (doLater != null) doLater(comboBox1.SelectedIndex);
            };
            FormClosing += delegate(object s, FormClosingEventArgs e)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }
    }
}
