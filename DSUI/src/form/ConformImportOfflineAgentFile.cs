/*
 * Shows a confirm or cancel dialog with two start and end time pairs and a remaining-time count
 * for each pair. It shows red warning labels when the current time falls outside the second pair.
 * The caller supplies the four times through setInfo and reads isOK after the form closes. The
 * times are kept in fields, so changeLanguage, which reloads every localized text, can call
 * setInfo again to refill the labels and recompute the counts.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.impl;
using DSLib.com.lanmeno.dslib.util;
using System.Resources;
using System.Globalization;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class ConformImportOfflineAgentFile : Form, ILanguageForm
    {
        /// <summary>
        /// This is true only after OK. Cancel and Escape set it false, and the close box leaves it
        /// at its default of false.
        /// </summary>
        public bool isOK;

        private Thread ownerThread;

        /// <summary>
        /// These hold the last values passed to setInfo, so changeLanguage can redisplay them.
        /// </summary>
        private DateTime ssTime;
        private DateTime seTime;
        private DateTime esTime;
        private DateTime eeTime;

        public ConformImportOfflineAgentFile()
        {
            InitializeComponent();

            GUICtrl.getInstance().RTLComponent(this);
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager resource = new ComponentResourceManager(typeof(ConformImportOfflineAgentFile));
            resource.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resource);
            GUICtrl.getInstance().ApplyResouce(this.components, resource);
            setInfo(ssTime, seTime, esTime, eeTime);
            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            base.Visible = isVisible;
        }

        public void setInfo(DateTime s_sTime,DateTime s_eTime, DateTime e_sTime, DateTime e_eTime)
        {
            ssTime = s_sTime;
            seTime = s_eTime;
            esTime = e_sTime;
            eeTime = e_eTime;

            this.ssTimeLabel.Text = ssTime.ToString();
            this.seTimeLabel.Text = seTime.ToString();
            this.esTimeLabel.Text = esTime.ToString();
            this.eeTimeLabel.Text = eeTime.ToString();

            DateTime nowTime = DateTime.Now;
            // Each count runs to the end time of its pair; the start times only feed the warning
            // check below.
            TimeSpan sSpan = seTime - nowTime;
            TimeSpan eSpan = eeTime - nowTime;

            this.sCountLabel.Text = getTimeSpanString(sSpan);
            this.eCountLabel.Text = getTimeSpanString(eSpan);

            // The warning shows when now is before esTime or after eeTime. Both bounds count as
            // inside, so a current time equal to eeTime hides the warning.
            if (nowTime.Ticks < esTime.Ticks || nowTime.Ticks > eeTime.Ticks)
            {
                this.warningLabel1.Visible = true;
                this.warningLabel2.Visible = true;
            }
            else
            {
                this.warningLabel1.Visible = false;
                this.warningLabel2.Visible = false;
            }
        }

        /// <summary>
        /// This picks the largest positive unit and adds one to it. For example, 2 days 3 hours
        /// gives 3 days, 0 days 5 hours 10 minutes gives 6 hours, and 45 minutes gives 46 minutes.
        /// </summary>
        public string getTimeSpanString(TimeSpan ts)
        {
            if (ts.Days > 0)
            {
                return "剩餘 " + (ts.Days + 1) + " 天";
            }
            else if (ts.Hours > 0)
            {
                return "剩餘 " + (ts.Hours + 1) + " 小時";
            }
            else
            {
                return "剩餘 " + (ts.Minutes + 1) + " 分鐘";
            }
        }

        private void okJB_Click(object sender, EventArgs e) //信任並導入
        {
            isOK = true;
            Close();
        }

        private void cancelJB_Click(object sender, EventArgs e) //取消
        {
            isOK = false;
            Close();
        }

        private void ConformImportOfflineAgentFile_Load(object sender, EventArgs e)
        {
            // The thread is captured here so changeLanguage can set its cultures. Registering
            // makes the form receive language changes until FormClosed removes it.
            ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void ConformImportOfflineAgentFile_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
        }

        private void ConformImportOfflineAgentFile_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                cancelJB_Click(sender, null);
            }
        }

        private void ConformImportOfflineAgentFile_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }
    }
}
