/*
 * A dialog that shows a client and a server version string side by side, with the server version
 * as a clickable link, and records in isOK whether the user chose OK or Cancel before it closes.
 * initForm must be called before the form loads, because the Load, Shown and FormClosed handlers
 * and changeLanguage all use dsLib. Load registers the form in the library's language list and
 * FormClosed removes it; changeLanguage reapplies resources on the thread that loaded the form.
 */
using System;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

namespace DSLib.com.lanmeno.dslib.form {
    public partial class VersionCheckForm : Form, ILanguageForm {

        private DSFormLib dsLib = null;

        private Thread ownerThread;

        public string serverHttpURL;

		public string downloadUrl;

		public string serverVer;

		public string clientVer;

        public bool isOK = false;

        public VersionCheckForm() {
            InitializeComponent();
        }

         /// <summary>
         /// Also applies right-to-left layout at once. The other handlers dereference dsLib, so
         /// this must run before the form is shown.
         /// </summary>
         public void initForm(DSFormLib lib) {
             dsLib = lib;
             dsLib.RTLComponent(this);
         }

        #region ILanguageForm 成員

        /// <summary>
        /// ownerThread is only set in Load, so before the form loads the thread culture is left
        /// unchanged and only the resources are reapplied.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {

            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionCheckForm));

            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);

            dsLib.RTLComponent(this);

        }

        #endregion

        public void setVisible(bool isVisible) {
            this.Visible = isVisible;
        }

        /// <summary>
        /// The old links are cleared and one link covering the whole server text is added, carrying
        /// url as its LinkData. For example, sv "2.1.0" gives a link over characters 0 to 4.
        /// </summary>
        public void setVerInfo(string httpURL, string url, string sv, string cv) {
			serverHttpURL = httpURL;
			downloadUrl = url;
            serverVer = sv;
            clientVer = cv;

            serverVerLabel.Text = serverVer;
			clientVerLabel.Text = clientVer;

			serverVerLabel.Links.Clear();
			serverVerLabel.Links.Add(0, serverVerLabel.Text.Length, downloadUrl);
		}

        private void okJB_Click(object sender, EventArgs e) {
			isOK = true;
			this.Close();
        }

        private void cancelJB_Click(object sender, EventArgs e) {
			isOK = false;
			this.Close();
        }

        private void VersionCheckForm_Load(object sender, EventArgs e) {
			ownerThread = Thread.CurrentThread;
			dsLib.putToLangUIList(this);
		}

        private void VersionCheckForm_FormClosed(object sender, FormClosedEventArgs e) {
            dsLib.removeFromLangUIList(this);
        }

        private void VersionCheckForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                // Escape goes through the cancel path, so isOK ends false and the form closes.
                cancelJB_Click(sender, null);
            }
        }

        private void serverVerLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // The link data is appended to serverHttpURL with no separator. Any failure to
                // start the process is logged and not rethrown.
                string targetURL = serverHttpURL + e.Link.LinkData.ToString();
                Process.Start("IExplore.exe", targetURL);
            } catch (Exception ex) {
                dsLib.logException(ex);
            }
        }

        private void VersionCheckForm_Shown(object sender, EventArgs e) {
            dsLib.formShown(this);
        }
    }
}
