/*
 * Asks the user for a line of text and closes with isOK set only if that text passes validation.
 * okJB and the Return key both check the text: it must not be empty and must not contain any entry
 * of the deny list set by setDenyStrAry. A failed check shows a balloon tooltip over the text box
 * and keeps the form open. As in the sibling forms, Load and FormClosed add the form to dsLib's
 * language list and remove it, and changeLanguage re-applies resources and restores the message.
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
    public partial class ConformTextForm : Form,ILanguageForm
    {
        private DSFormLib dsLib;
        private Thread ownerThread;

        public ConformTextForm(DSFormLib lib)
        {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
        }

        #region ILanguageForm 成员

        /// <summary>
        /// Switches the culture of the thread recorded in Load, then re-applies resources and
        /// restores the message set by setMsg.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformTextForm));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);
            if (msg != null)
            {
                setMsg(title, msg);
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
        public void setMsg(string t,string m)
        {
            title = t;
            msg = m;
            this.Text = dsLib.getResString("SystemMsg_Title");
            msgTF.Text = msg;
        }

        /// <summary>
        /// Null or an empty array turns the substring check in okJB_Click off.
        /// </summary>
        private string[] denyStrAry;
        public void setDenyStrAry(string[] ary)
        {
            this.denyStrAry = ary;
        }

        /// <summary>
        /// In WinForms, a MaxLength of 0 removes the limit. The limit applies to typing, not to
        /// text set through code.
        /// </summary>
        public void setInputTextMaxLength(int len)
        {
            this.inputMsgTB.MaxLength = len;
        }

        /// <summary>
        /// Text set here is not cut to MaxLength, so a longer initial value is kept.
        /// </summary>
        public void setInitInputText(string str)
        {
            this.inputMsgTB.Text = str;
        }

        public string getInputText()
        {
            return this.inputMsgTB.Text;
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
        /// Set only when validation passes; cancel, Escape and the close box leave it false.
        /// </summary>
        public bool isOK = false;
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            // An empty input shows the "ConformMsgForm_Msg1" tip 50 pixels above the box for 5000
            // ms and refocuses it.
            if (this.getInputText() == null || this.getInputText().Length == 0)
            {
                this.validateTip.Show(dsLib.getResString("ConformMsgForm_Msg1"), this.inputMsgTB, 0, -50, 5000);
                this.inputMsgTB.Focus();
                return;
            }
            if (this.denyStrAry != null && this.denyStrAry.Length != 0)
            {
                // The deny strings are checked in array order, and only the first match is
                // reported. With {"/", ":"} and the input "a:b/c", the tip names "/" even though
                // ":" appears earlier in the text.
                foreach (string denyStr in denyStrAry)
                {
                    // String.IndexOf(string) compares using the current culture, so matches follow
                    // the thread culture that changeLanguage may have changed.
                    if (this.getInputText().IndexOf(denyStr) != -1)
                    {
                        String msg = string.Format(dsLib.getResString("ConformMsgForm_Msg2"), denyStr);
                        this.validateTip.Show(msg, this.inputMsgTB, 0, -50, 5000);
                        this.inputMsgTB.Focus();
                        return;
                    }
                }
            }

            isOK = true;
            this.Close();
        }

        private void ConformMsgForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                button1_Click(sender, null);
            }
        }

        private void inputMsgTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                button1_Click(null, null);
                return;
            }
            // Return submits through okJB_Click and runs the same validation as the OK button.
            if (e.KeyCode == Keys.Return)
            {
                okJB_Click(null, null);
            }
        }

        private void ConformTextForm_Shown(object sender, EventArgs e)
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
