using System;
using System.Drawing;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// The offline licence in use: its start, its end and the time left (in a colour by urgency).
    /// </summary>
    public class OfflineInfoForm : Form
    {
        private Label startTimeLabel;
        private Label endTimeLabel;
        private Label expireTimeLabel;

        public OfflineInfoForm()
        {
            GUICtrl gui = GUICtrl.getInstance();
            Text = gui.getResString("OfflineInfoForm_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 130);

            Controls.Add(new Label() { Location = new Point(12, 15), Size = new Size(110, 20), Text = gui.getResString("OfflineInfoForm_Start") });
            Controls.Add(new Label() { Location = new Point(12, 45), Size = new Size(110, 20), Text = gui.getResString("OfflineInfoForm_End") });
            Controls.Add(new Label() { Location = new Point(12, 75), Size = new Size(110, 20), Text = gui.getResString("OfflineInfoForm_Left") });
            startTimeLabel = new Label() { Location = new Point(125, 15), Size = new Size(225, 20) };
            endTimeLabel = new Label() { Location = new Point(125, 45), Size = new Size(225, 20) };
            expireTimeLabel = new Label() { Location = new Point(125, 75), Size = new Size(225, 20) };
            Button okJB = new Button() { Location = new Point(265, 100), Size = new Size(85, 25), Text = gui.getResString("OfflineInfoForm_OK") };
            okJB.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { startTimeLabel, endTimeLabel, expireTimeLabel, okJB });
            AcceptButton = okJB;
            FormClosed += delegate { GUICtrl.getInstance().offlineInfoForm = null; };
            gui.RTLComponent(this);
        }

        public void setstartTimeLabel(String text)
        {
            startTimeLabel.Text = text;
        }

        public void setendTimeLabel(String text)
        {
            endTimeLabel.Text = text;
        }

        public void setexpireTimeLabel(String text, Color color)
        {
            expireTimeLabel.Text = text;
            expireTimeLabel.ForeColor = color;
        }
    }
}
