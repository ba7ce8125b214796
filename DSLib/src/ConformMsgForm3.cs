/*
 * Offers three caller-labelled choices and reports which one closed the dialog through actionType.
 * It follows the same cycle as the other confirmation forms: Load saves the owner thread and joins
 * dsLib's language list, and FormClosed leaves it. In between, changeLanguage switches that
 * thread's culture, re-applies resources and re-shows the stored message. The caller sets the
 * button captions with setButtonMsg and reads actionType once the form has closed.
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
    public partial class ConformMsgForm3 : Form,ILanguageForm
    {
        private DSFormLib dsLib;
        private Thread ownerThread;

        /// <summary>
        /// Starts at 3, so a close through the title bar reads the same as actionJB3 or Escape. For
        /// example, if the user closes the window without clicking anything, actionType is still 3.
        /// </summary>
        public int actionType = 3;

        public ConformMsgForm3(DSFormLib lib)
        {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
        }

        #region ILanguageForm 成员

        /// <summary>
        /// The culture must be set before the resource manager applies resources, because the
        /// localized values are resolved from the thread's UI culture.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }


            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConformMsgForm3));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);
            // msg is only non-null after setMsg, so a form that has no message yet keeps its
            // resource text.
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

        public void setMsg(string t, string m)
        {
            title = t;
            msg = m;
            this.Text = dsLib.getResString("SystemMsg_Title");
            msgTF.Text = msg;
        }

        /// <summary>
        /// Overwrites the designer captions. Any of the three arguments may be null or empty, and
        /// that button then shows no text.
        /// </summary>
        public void setButtonMsg(string action1,string action2,string action3)
        {
            actionJB1.Text = action1;
            actionJB2.Text = action2;
            actionJB3.Text = action3;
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

        private void actionJB1_Click(object sender, EventArgs e)
        {
            actionType = 1;
            this.Close();
        }

        private void actionJB2_Click(object sender, EventArgs e)
        {
            actionType = 2;
            this.Close();
        }

        private void actionJB3_Click(object sender, EventArgs e)
        {
            actionType = 3;
            this.Close();
        }

        private void ConformMsgForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // KeyPreview lets the form catch Escape first and treat it as the third choice.
                actionJB3_Click(sender, null);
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
