using System;
using System.Windows.Forms;

namespace DSZip.com.lanmeno.dszip.form
{
    /// <summary>
    /// Asks which folder an archive is unpacked into, proposing the given one. isOK tells whether
    /// the user confirmed.
    /// </summary>
    public partial class SelectUnzipPathForm : Form
    {
        public bool isOK = false;
        public string outputDir;

        public SelectUnzipPathForm()
        {
            InitializeComponent();
        }

        public void setForm(string dir)
        {
            this.Text = GUICtrl.getInstance().getResString("UnzipCtrl_Msg1");
            this.lblDir.Text = GUICtrl.getInstance().getResString("SelectUnzipPathForm_Msg1");
            this.txtDir.Text = dir;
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
            outputDir = txtDir.Text;
            isOK = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
