using System;
using System.Windows.Forms;

namespace DSZip.com.lanmeno.dszip.form
{
    /// <summary>
    /// Asks where the new archive goes and under which name, proposing the given ones. isOK tells
    /// whether the user confirmed.
    /// </summary>
    public partial class CreateZipForm : Form
    {
        public bool isOK = false;
        public string zipDir;
        public string zipFilename;

        public CreateZipForm()
        {
            InitializeComponent();
        }

        public void setForm(string dir, string filename)
        {
            this.Text = GUICtrl.getInstance().getResString("ZipCtrl_Msg1");
            this.lblDir.Text = GUICtrl.getInstance().getResString("CreateZipForm_Msg1");
            this.lblName.Text = GUICtrl.getInstance().getResString("CreateZipForm_Msg2");
            this.txtDir.Text = dir;
            this.txtName.Text = filename;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = txtDir.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                txtDir.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            zipDir = txtDir.Text;
            zipFilename = txtName.Text;
            isOK = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
