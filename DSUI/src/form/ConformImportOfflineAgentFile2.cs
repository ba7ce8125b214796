/*
 * Shows a confirm or cancel dialog with a single start and end time pair and the time left until
 * the end, with no warning labels. The caller reads isOK after the form closes, and Escape cancels
 * through the form-level KeyDown handler. The times are stored so changeLanguage can call setInfo
 * again after the resources reset the label texts.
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
    public partial class ConformImportOfflineAgentFile2 : Form, ILanguageForm
    {
        /// <summary>
        /// OK sets this true, and Cancel or Escape set it false. It stays false if the window is
        /// closed any other way.
        /// </summary>
        public bool isOK;

        private Thread ownerThread;
        
        /// <summary>
        /// These hold the last setInfo arguments, which changeLanguage replays.
        /// </summary>
        private DateTime esTime;
        private DateTime eeTime;

        public ConformImportOfflineAgentFile2()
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
            // Reapplying the resources overwrites the time and count labels, so setInfo below
            // refills them and recomputes the count against the current time.
            ComponentResourceManager resource = new ComponentResourceManager(typeof(ConformImportOfflineAgentFile2));
            resource.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resource);
            GUICtrl.getInstance().ApplyResouce(this.components, resource);
            setInfo(esTime, eeTime);
            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            base.Visible = isVisible;
        }

        public void setInfo(DateTime e_sTime, DateTime e_eTime)
        {
            esTime = e_sTime;
            eeTime = e_eTime;

            this.esTimeLabel.Text = esTime.ToString();
            this.eeTimeLabel.Text = eeTime.ToString();

            DateTime nowTime = DateTime.Now;
            // Only the end time is used here. For example, a span of 1 day 2 hours shows 2 days,
            // and 3 hours 0 minutes shows 4 hours.
            TimeSpan eSpan = eeTime - nowTime;
            this.eCountLabel.Text = getTimeSpanString(eSpan);
        }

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
            // Registering at Load pairs with the removal in FormClosed, so a closed form stops
            // receiving language changes.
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
                // Passing null event args is fine here, since cancelJB_Click does not read them.
                cancelJB_Click(sender, null);
            }
        }

        private void ConformImportOfflineAgentFile2_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }
    }
}
