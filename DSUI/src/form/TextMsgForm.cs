/*
 * Shows a read-only message and a detail text under a localized title, with a logo painted through
 * a DPI helper. setMsg stores both strings so that changeLanguage, after reloading the resources
 * for a new culture, can call it again and fetch the title in the new language. Load records the
 * UI thread and registers the form for language changes, and FormClosed unregisters it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Resources;

using ServerStub;
using DSLib.com.lanmeno.dslib.util;


namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class TextMsgForm : Form, ILanguageForm
    {
		private Thread ownerThread = null;
        /// <summary>
        /// Kept so changeLanguage can put the message back. While it is null, for example before
        /// setMsg is called, nothing is restored.
        /// </summary>
        private string msg = null;
        private string detail = null;
	
        public TextMsgForm()
        {
			InitializeComponent();
            GUICtrl.getInstance().RTLComponent(this);
            GUICtrl.getInstance().setPictureBoxImage(pictureBox1, "Logo_Bar");
        }


        /// <summary>
        /// The resource reload can reset the title and texts. When a message has been set, setMsg
        /// runs again so the localized title and both messages show again, and then RTL handling is
        /// reapplied.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextMsgForm));
			resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);
            GUICtrl.getInstance().ApplyResouce(this.components, resources);

            if (this.msg != null)
            {
                setMsg(this.msg,this.detail);
            }

            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible) {
            this.Visible = isVisible;
        }

        public void setMsg(string m,string d) {
            msg = m;
            detail = d;
            // The title is read from resources on every call, so it follows the current UI
            // culture.
            this.Text = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.msgTB.Text = m;
            this.detailTB.Text = d;
        }

        private void TextMsgForm_Load(object sender, EventArgs e)
        {
            this.ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void TextMsgForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// KeyPreview lets the form catch Escape before the focused control. Escape closes the form
        /// just like OK does.
        /// </summary>
        private void TextMsgForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                okJB_Click(sender, null);
            }
        }

        private void TextMsgForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }
    }
}
