/*
 * Shows a read-only text box filled from an OfflineOtherContent and lets the user save that
 * content to a file. setEmailContent must run before a language change or a save, because both
 * read the stored ooContent. Load captures the UI thread and registers the form for language
 * changes, and FormClosed unregisters it. A language change reapplies the resources and
 * regenerates the text, so the content follows the new culture.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

using DSUI.com.lanmeno.dsclient.ui.mode.data;

namespace DSUI.com.lanmeno.dsclient.ui.form.offline {
    public class EmailContentForm : Form, ILanguageForm {
        /// <summary>
        /// Set in the Load handler, so it stays null until the form has loaded; changeLanguage then
        /// skips the culture switch.
        /// </summary>
        private Thread ownerThread = null;

        private OfflineOtherContent ooContent = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.TextBox contextTA;
        public System.Windows.Forms.Button okJB;
        public System.Windows.Forms.Button saveJB;
        public System.Windows.Forms.SaveFileDialog saveFileDialog;

        public EmailContentForm() {
            InitializeComponent();

            

            GUICtrl.getInstance().RTLComponent(this);
        }

        /// <summary>
        /// The culture is set on the owning UI thread before the resources are reapplied. Otherwise
        /// the resource manager would keep resolving strings for the old culture. The mail text is
        /// then rebuilt so that generated text also changes language.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {
            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailContentForm));
            resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);
            GUICtrl.getInstance().ApplyResouce(components, resources);

            contextTA.Text = ooContent.generateMailContent();

            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(Boolean isVisible) {
            this.Visible = isVisible;
        }

        /// <summary>
        /// The content object is kept so that later language changes and saves can use it again.
        /// </summary>
        public void setEmailContent(OfflineOtherContent content) {
            this.ooContent = content;
            contextTA.Text = ooContent.generateMailContent();
        }

        private void EmailContentForm_Shown(object sender, EventArgs e) {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }

        private void EmailContentForm_Load(object sender, EventArgs e) {
            this.ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void EmailContentForm_FormClosed(object sender, FormClosedEventArgs e) {
            GUICtrl.getInstance().removeFromLangUIList(this);
        }

        /// <summary>
        /// Nothing is written if the dialog is cancelled. After writing, the chosen path is
        /// inserted into the localized message shown to the user.
        /// </summary>
        private void saveJB_Click(object sender, EventArgs e) {
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                string outputFile = saveFileDialog.FileName;
                ooContent.writeToFile(outputFile);
                string sucInfo = String.Format(GUICtrl.getInstance().getResString("Info_EmailContentForm_Msg1"),outputFile);
                GUICtrl.getInstance().showSystemMsgBox(sucInfo);
            }
        }

        private void okJB_Click(object sender, EventArgs e) {
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailContentForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.contextTA = new System.Windows.Forms.TextBox();
            this.saveJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Name = "label6";
            // 
            // contextTA
            // 
            resources.ApplyResources(this.contextTA, "contextTA");
            this.contextTA.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.contextTA.Name = "contextTA";
            this.contextTA.ReadOnly = true;
            // 
            // saveJB
            // 
            resources.ApplyResources(this.saveJB, "saveJB");
            this.saveJB.Name = "saveJB";
            this.saveJB.UseVisualStyleBackColor = true;
            this.saveJB.Click += new System.EventHandler(this.saveJB_Click);
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "dat";
            this.saveFileDialog.FileName = "ApplyLicenseInfo.dat";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // EmailContentForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.saveJB);
            this.Controls.Add(this.contextTA);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailContentForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EmailContentForm_FormClosed);
            this.Load += new System.EventHandler(this.EmailContentForm_Load);
            this.Shown += new System.EventHandler(this.EmailContentForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
    }
}
