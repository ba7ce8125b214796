/*
 * Shows a confirmation message with two buttons and a "don't show again" checkbox, and leaves the
 * outcome in isOK and dontShowAgain for the caller to read after the form closes. Load records the
 * thread that owns the form and registers it with dsLib's language list, and FormClosed removes
 * it. Between those two events, changeLanguage can retarget the culture, re-apply resources and
 * restore the last message.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;
using System.Globalization;
using System.Threading;
using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib.form
{
    public partial class ConformMsgForm2 : Form,ILanguageForm
    {
        private DSFormLib dsLib;
        /// <summary>
        /// Stays null until Load runs, so a language change before then skips the culture update
        /// and only re-applies resources.
        /// </summary>
        private Thread ownerThread;

        /// <summary>
        /// Copied from dontShowCB only when one of the two buttons is clicked; closing through the
        /// title bar leaves it false.
        /// </summary>
        public bool dontShowAgain = false;

        public ConformMsgForm2(DSFormLib lib)
        {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
        }

        #region ILanguageForm 成员

        /// <summary>
        /// Sets the owner thread's culture before building the resource manager, so the resources
        /// applied next resolve in the new language.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread!=null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformMsgForm2));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);
            // The message is null until setMsg has run, and then there is nothing to restore.
            if (msg != null)
            {
                setMsg(title,msg);
            }

            dsLib.RTLComponent(this);
        }

        #endregion

        /// <summary>
        /// 显示或隐藏窗口
        /// </summary>
        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }
        private string title;
        private string msg;

        /// <summary>
        /// The title argument is kept for changeLanguage, but the caption always comes from the
        /// "SystemMsg_Title" resource string.
        /// </summary>
        public void setMsg(string t,string m)
        {
            title = t;
            msg = m;
            this.Text = dsLib.getResString("SystemMsg_Title");
            msgTF.Text = msg;
        }


        private void ConformMsgForm_Load(object sender, EventArgs e)
        {
            this.ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        private void ConformMsgForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
        }
        /// <summary>
        /// Becomes true only through okJB; button1, Escape and the title-bar close all leave it
        /// false.
        /// </summary>
        public bool isOK = false;
        private void button1_Click(object sender, EventArgs e)
        {
            dontShowAgain = dontShowCB.Checked;
            this.Close();
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            dontShowAgain = dontShowCB.Checked;
            isOK = true;
            this.Close();
        }

        private void ConformMsgForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Escape reaches this handler whichever control has focus.
            if (e.KeyCode == Keys.Escape)
            {
                button1_Click(sender, null);
            }
        }

        private void ConformMsgForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            
        }
    }
}
