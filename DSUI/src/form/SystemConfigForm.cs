/*
 * Lets the user edit master and slave addresses and ports in a dialog, checks that both port
 * fields are empty or whole numbers from 0 to 65536, and on OK sets isOk and calls DSSettingCtrl
 * to apply the settings before closing. The Enter key moves focus through the fields in a fixed
 * chain: master IP, master port, slave IP, slave port, then OK. Load records the UI thread and
 * registers the form for language changes. changeLanguage later switches that thread's culture and
 * reapplies the resources. FormClosed unregisters the form and clears GUICtrl's sysConfigForm
 * reference.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Drawing.Text;

using ServerStub;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.protocol.RegisterInfoMgr;
using DSLib.com.lanmeno.dslib;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class SystemConfigForm : Form,ILanguageForm
    {
        /// <summary>
        /// Set in Load. Until then changeLanguage reapplies resources without changing any thread's
        /// culture.
        /// </summary>
        private Thread ownerThread;
        /// <summary>
        /// Read after the form closes: true only when both ports passed the checks in OKJB_Click.
        /// </summary>
        public bool isOk = false;
        /// <summary>
        /// Cleared on Leave. The first click after that selects all the text, and later clicks
        /// leave the caret where the user put it. Because it starts true, the very first click on
        /// the master IP box selects nothing.
        /// </summary>
        private bool masterIPTF_firstEnter = true;
        /// <summary>
        /// Starts false, so the first click on the slave IP box selects all its text.
        /// </summary>
        private bool slaveIPTF_firstEnter = false;

        public SystemConfigForm()
        {
            InitializeComponent();

            // With string as the validating type, the masked boxes hand back raw text. The numeric
            // checks are done by hand in OKJB_Click.
            masterPortMTF.ValidatingType = typeof(string);
            slavePortMTF.ValidatingType = typeof(string);

            GUICtrl.getInstance().RTLComponent(this);
        }

        /// <summary>
        /// Reloads every resource for the new culture, which resets control texts and layout. RTL
        /// handling is applied again afterwards because the reload can undo it.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemConfigForm));
            resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);
            GUICtrl.getInstance().ApplyResouce(this.components, resources);

            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }

        /// <summary>
        /// Checks the master port, then the slave port, stopping at the first failure. For example,
        /// "70000" is above 65536 and "abc" makes Convert.ToInt32 throw. Both show the same balloon
        /// for 5000 ms, 50 pixels above the field. An empty field passes.
        /// </summary>
        private void OKJB_Click(object sender, EventArgs e)
        {
            try
            {
                string v = masterPortMTF.Text.Trim();
                if (v.Length != 0)
                {
                    int r = Convert.ToInt32(v);
                    if (r < 0 || r > 65536)
                    {
                        masterPortMTF.Focus();
                        masterPortMTF.SelectAll();
                        validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg1"), masterPortMTF, 0, -50, 5000);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {

                this.masterPortMTF.Focus();
                this.masterPortMTF.SelectAll();
                validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg1"), this.masterPortMTF, 0, -50, 5000);
                return;
            }

            try
            {
                string v = slavePortMTF.Text.Trim();
                if (v.Length != 0)
                {
                    int r = Convert.ToInt32(v);
                    if (r < 0 || r > 65536)
                    {
                        slavePortMTF.Focus();
                        slavePortMTF.SelectAll();
                        validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg1"), slavePortMTF, 0, -50, 5000);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {

                this.slavePortMTF.Focus();
                this.slavePortMTF.SelectAll();
                validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg1"), this.slavePortMTF, 0, -50, 5000);
                return;
            }

            // Reached only when both ports are empty or in range, so isOk true means the values
            // were accepted.
            isOk = true;
            DSSettingCtrl.getInstance().modifyProperty_2_Do();

            this.Close();
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            // Escape also comes here through SystemConfigForm_KeyDown, so isOk stays false for
            // both ways of cancelling.
            isOk = false;
            this.Close();
        }

        private void masterPortMTF_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key hides a validation balloon that is still showing, so it does not linger
            // while the user corrects the value.
            validateTip.Hide(this.masterPortMTF);
            if (e.KeyCode == Keys.Return)
            {
                slaveIPTF.Focus();
            }
        }

        private void slavePortMTF_KeyDown(object sender, KeyEventArgs e)
        {
            validateTip.Hide(this.slavePortMTF);
            if (e.KeyCode == Keys.Return)
            {
                this.OKJB.Focus();
            }
        }

        private void masterPortMTF_Enter(object sender, EventArgs e)
        {
            this.masterPortMTF.Focus();
            this.masterPortMTF.SelectAll();
        }

        private void slavePortMTF_Enter(object sender, EventArgs e)
        {
            this.slavePortMTF.Focus();
            this.slavePortMTF.SelectAll();
        }

        private void masterIPTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.masterPortMTF.Focus();
            }

        }

        private void slaveIPTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.slavePortMTF.Focus();
            }
        }

        private void SystemConfigForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void SystemConfigForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
            GUICtrl.getInstance().sysConfigForm = null;
        }

      

        /// <summary>
        /// The form sees this key before the focused control because KeyPreview is on. It passes
        /// null event args, which cancelJB_Click does not read.
        /// </summary>
        private void SystemConfigForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                cancelJB_Click(sender, null);
            }
        }

        private void masterPortMTF_Click(object sender, EventArgs e)
        {
            this.masterPortMTF.SelectAll();
        }

        private void slavePortMTF_Click(object sender, EventArgs e)
        {
            this.slavePortMTF.SelectAll();
        }

        private void masterIPTF_Click(object sender, EventArgs e)
        {
            if (!masterIPTF_firstEnter)
            {
                this.masterIPTF.SelectAll();
                masterIPTF_firstEnter = true;
            }
        }

        private void slaveIPTF_Click(object sender, EventArgs e)
        {
            if (!slaveIPTF_firstEnter)
            {
                this.slaveIPTF.SelectAll();
                slaveIPTF_firstEnter = true;
            }
        }

        private void masterIPTF_Leave(object sender, EventArgs e)
        {
            masterIPTF_firstEnter = false;
        }

        private void slaveIPTF_Leave(object sender, EventArgs e)
        {
            slaveIPTF_firstEnter = false;
        }

        private void SystemConfigForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }
    }
}
