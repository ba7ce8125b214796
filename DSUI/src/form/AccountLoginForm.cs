/*
 * Shows a login dialog with name and password boxes and two save-option check boxes, and reports
 * the user's choice through isOk once it closes. Load records the UI thread and registers the form
 * for language switching, changeLanguage reapplies the localized resources, and FormClosed
 * unregisters the form. Enter in the name box moves to the password box, and Enter there confirms.
 * Escape cancels, and the form sees it before any control does because KeyPreview is on.
 */
using DSLib.com.lanmeno.dslib.impl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class AccountLoginForm : Form , ILanguageForm
    {
        /// <summary>
        /// The caller reads this after the form closes. It is true only when the dialog closed
        /// through OK or through Enter in the password box, and it stays false for Cancel, Escape
        /// or the close box.
        /// </summary>
        public bool isOk = false;

        /// <summary>
        /// This is the thread that ran Load. changeLanguage sets this thread's cultures, and skips
        /// that step while the field is still null before Load.
        /// </summary>
        private Thread ownerThread;

        /// <summary>
        /// In these select-all flags, false means the next click in that box selects all its text.
        /// The name flag starts true, so the first click there only places the caret, while the
        /// first click in the password box selects all.
        /// </summary>
        private bool nameTF_firstEnter = true;

        private bool passwordTF_firstEnter = false;

        public AccountLoginForm()
        {
            InitializeComponent();
            this.TopMost = true;

            GUICtrl.getInstance().RTLComponent(this);
            GUICtrl.getInstance().setPictureBoxImage(pictureBox1, "AccountLogin_Title_Bar", "AccountLogin_Title_Bar_BG");
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            // ApplyResources looks up values for the current UI culture, so setting that culture
            // first makes the reloaded texts match the new language when this runs on the owner
            // thread.
            ComponentResourceManager resource = new ComponentResourceManager(typeof(AccountLoginForm));
            resource.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resource);
            GUICtrl.getInstance().ApplyResouce(this.components, resource);
            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            base.Visible = isVisible;
        }

        private void button2_Click(object sender, EventArgs e)//login OK
        {
            this.isOk = true;
            this.Close();
        }

        private void button1_Click(object sender, EventArgs e)//Cancel
        {
            this.isOk = false;
            this.Close();
        }

        private void nameTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // 按下enter了
                passwordTF.Focus();
            }
        }

        private void passwordTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // 按下enter了
                OKJB.Focus();
                // This confirms directly, so isOk becomes true and the form closes.
                button2_Click(sender, e);
            }
        }

        private void AccountLoginForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void AccountLoginForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }

        private void AccountLoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
        }

        private void AccountLoginForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                button1_Click(sender, null);
            }
        }

        private void saveNameCB_CheckedChanged(object sender, EventArgs e)
        {
            if (saveNameCB.Checked)
            {
                savePasswordCB.Enabled = true;
                // The password option is cleared in both branches, so it can only be checked while
                // name saving is on, and it must be chosen again after each toggle.
                savePasswordCB.Checked = false;
            }
            else
            {
                savePasswordCB.Enabled = false;
                savePasswordCB.Checked = false;
            }
        }

        private void nameTF_Click(object sender, EventArgs e)
        {
            if (nameTF_firstEnter == false)
            {
                nameTF.SelectAll();
                nameTF_firstEnter = true;
            }
        }

        private void passwordTF_Click(object sender, EventArgs e)
        {
            if (passwordTF_firstEnter == false)
            {
                passwordTF.SelectAll();
                passwordTF_firstEnter = true;
            }
        }

        private void nameTF_Leave(object sender, EventArgs e)
        {
            // This re-arms select-all so the next click after focus returns selects the whole
            // name.
            nameTF_firstEnter = false;
        }

        private void passwordTF_Leave(object sender, EventArgs e)
        {
            passwordTF_firstEnter = false;
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }
    }
}
