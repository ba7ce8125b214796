/*
 * Shows a source file and a target file side by side, each with its name, folder, modified time,
 * size and shell icon, and records which one the user picks in public flags. The caller builds the
 * form with a DSFormLib, fills both sides with setFileInfo, shows it, and then reads the flags.
 * Load captures the UI thread and registers the form for language switches. changeLanguage later
 * uses that thread to reload the localized resources. FormClosed removes the registration.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Resources;
using DSLib.Properties;
using System.IO;
using System.Drawing;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.common;


namespace DSLib.com.lanmeno.dslib.form
{
    /// <summary>
    /// Overwrite prompt. The caller reads isOverwrite, isCheckForAll and isCancel after the dialog
    /// closes. Clicking the target panel means overwrite, clicking the source panel means keep, and
    /// Cancel sets isCancel. Closing from the title bar leaves all three false.
    /// </summary>
    public class OverWriteCheckForm : Form, ILanguageForm
    {
        /// <summary>
        /// Provides localized strings and images, RTL layout, the language-switch registry, and the
        /// form owner that classifies encrypted files.
        /// </summary>
        private DSFormLib dsLib;

        /// <summary>
        /// Stays null until Load runs. If changeLanguage is called before that, it skips the
        /// culture switch and loads resources under whatever culture the calling thread already
        /// has.
        /// </summary>
        private Thread ownerThread;
        /// <summary>
        /// Becomes true only in targetPanel_MouseClick. Cancel and a title-bar close leave it at
        /// its initial false.
        /// </summary>
        public bool isOverwrite = false;

        /// <summary>
        /// Copied from the checkbox only when either panel is clicked. Cancel never reads the
        /// checkbox.
        /// </summary>
        public bool isCheckForAll = false;
        public bool isCancel = false;
        ///////////////////////////////////////////////////
        //自動產生之程式碼
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox4;
        public System.Windows.Forms.CheckBox checkForAllJCB;
        public System.Windows.Forms.Button cancelJB;
        public System.Windows.Forms.Panel targetPanel;
        public System.Windows.Forms.Panel sourcePanel;
        private DisableLabel label2;
        private DisableLabel label7;
        private DisableLabel label5;
        public DisableLabel targetFilenameJB;
        public DisableLabel targetDirJB;
        public DisableLabel targetSizeJB;
        public DisableLabel targetDateJB;
        private DisableLabel label10;
        private DisableLabel label12;
        private DisableLabel label15;
        public DisablePrictureBox targetPB;
        public DisablePrictureBox sourcePB;
        public DisableLabel sourceFilenameJB;
        public DisableLabel sourceDirJB;
        public DisableLabel sourceSizeJB;
        public DisableLabel sourceDateJB;

        /// <summary>
        /// Hover highlight. MouseLeave restores SystemColors.Control, which matches the panels'
        /// designer BackColor.
        /// </summary>
        private Color selectColor = Color.White;

        /// <summary>
        /// InitializeComponent must run first, because RTLComponent and setPictureBoxImage work on
        /// the controls it creates.
        /// </summary>
        public OverWriteCheckForm(DSFormLib lib)
        {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
        }

        /// <summary>
        /// Resources are reapplied to the form itself ("$this") and then through dsLib to its
        /// controls and components. RTL layout is applied last, so it acts on the freshly loaded
        /// values.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            // The culture is set on the captured UI thread before the resource manager reads, so
            // lookups use the new language.
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager reso = new ComponentResourceManager(typeof(OverWriteCheckForm));
            reso.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, reso);
            dsLib.ApplyResouce(components, reso);
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// Sets Visible directly without marshalling to another thread, so it should be called on
        /// the thread that owns the form.
        /// </summary>
        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }

        /// <summary>
        /// Stamps an overlay onto the image in place, at the left edge and 5 px above the bottom.
        /// For a 32-px icon with a 16-px overlay, y = 32 - 16 - 5 = 11. Types other than 1 to 3
        /// leave the image unchanged.
        /// </summary>
        public void drawImage(Image image, int type)
        {
            // The type value comes from getEncryptedFileType in setFileInfo. The three cases
            // differ only in the resource key of the overlay.
            switch (type)
            {
                case 1:
                    Image token1 = dsLib.getResImage("key5");
                    Graphics g1 = Graphics.FromImage(image);
                    g1.DrawImage(token1, new Point(0, image.Height - token1.Height - 5));
                    break;
                case 2:
                    Image token = dsLib.getResImage("key6");
                    Graphics g2 = Graphics.FromImage(image);
                    g2.DrawImage(token, new Point(0, image.Height - token.Height - 5));
                    break;
                case 3:
                    Image token2 = dsLib.getResImage("key7");
                    Graphics g3 = Graphics.FromImage(image);
                    g3.DrawImage(token2, new Point(0, image.Height - token2.Height - 5));
                    break;
            }
        }

        /// <summary>
        /// Only the strictly newer file gets the OverWriteCheckForm_Msg1 suffix, and equal times
        /// mark neither. "hh ... tt" is 12-hour time plus the current culture's AM/PM designator,
        /// so 14:05 shows as 02:05 with the PM marker.
        /// </summary>
        public void setFileInfo(FileInfo source, FileInfo target)
        {
            sourceFilenameJB.Text = source.Name;
            sourceDirJB.Text = source.Directory.FullName;
            // Both sides compare the same two LastWriteTime values in opposite directions, so at
            // most one label gets the suffix.
            if (source.LastWriteTime > target.LastWriteTime)
            {
                // The localized suffix is concatenated into the format string itself, so a brace
                // in that resource text would be read as a format item.
                sourceDateJB.Text = string.Format("{0:yyyy/MM/dd hh:mm tt} (" + dsLib.getResString("OverWriteCheckForm_Msg1") + ")", source.LastWriteTime);
            }
            else
            {
                sourceDateJB.Text = string.Format("{0:yyyy/MM/dd hh:mm tt}", source.LastWriteTime);
            }
            sourceSizeJB.Text = IData.sizeConvert(source.Length);
            targetFilenameJB.Text = target.Name;
            targetDirJB.Text = target.Directory.FullName;
            if (target.LastWriteTime > source.LastWriteTime)
            {
                targetDateJB.Text = string.Format("{0:yyyy/MM/dd hh:mm tt} (" + dsLib.getResString("OverWriteCheckForm_Msg1") + ")", target.LastWriteTime);
            }
            else
            {
                targetDateJB.Text = string.Format("{0:yyyy/MM/dd hh:mm tt}", target.LastWriteTime);
            }
            targetSizeJB.Text = IData.sizeConvert(target.Length);
            //更新圖示
            try
            {
                // Each icon is handled on its own, so a failure in one leaves only that box empty.
                // The image is assigned before stamping, so a failure in drawImage clears the icon
                // as well.
                sourcePB.Image = ShellUtilities.GetFileIcon(source.FullName, false,true).ToBitmap();
                // drawImage draws onto the Bitmap object that sourcePB already holds, not onto a
                // copy. If getFormOwner or the type lookup throws, the icon is cleared too.
                drawImage(sourcePB.Image, dsLib.getFormOwner().getEncryptedFileType(source.FullName));
            }
            catch (Exception)
            {
                sourcePB.Image = null;
            }
            try
            {
                targetPB.Image = ShellUtilities.GetFileIcon(target.FullName, false, true).ToBitmap();                
                drawImage(targetPB.Image, dsLib.getFormOwner().getEncryptedFileType(target.FullName));
            }
            catch (Exception)
            {
                targetPB.Image = null;
            }            
        }



        /// <summary>
        /// The four hover handlers only change BackColor. They do not affect the result flags.
        /// </summary>
        private void targetPanel_MouseEnter(object sender, EventArgs e)
        {
            targetPanel.BackColor = selectColor;
        }

        private void targetPanel_MouseLeave(object sender, EventArgs e)
        {
            targetPanel.BackColor = SystemColors.Control;
        }

        private void sourcePanel_MouseEnter(object sender, EventArgs e)
        {
            sourcePanel.BackColor = selectColor;
        }

        private void sourcePanel_MouseLeave(object sender, EventArgs e)
        {
            sourcePanel.BackColor = SystemColors.Control;
        }

        private void targetPanel_MouseClick(object sender, MouseEventArgs e)
        {
            // A click anywhere on the panel's own surface counts as choosing to replace the target
            // with the source.
            isOverwrite = true;
            // The checkbox is read when the user clicks, so "apply to all" goes with the choice
            // just made.
            isCheckForAll = checkForAllJCB.Checked;
            // The flags are set before Close, so they already hold their final values when the
            // caller regains control.
            Close();
        }

        private void sourcePanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Choosing the source panel means keep the existing file, so isOverwrite stays false
            // and isCancel is not set.
            isOverwrite = false;
            isCheckForAll = checkForAllJCB.Checked;
            Close();
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            // isOverwrite and isCheckForAll are left untouched. A caller should check isCancel
            // before reading them.
            isCancel = true;
            Close();
        }

        /// <summary>
        /// Registration here must stay paired with removeFromLangUIList in FormClosed. Otherwise
        /// the list keeps a closed form.
        /// </summary>
        private void OverWriteCheckForm_Load(object sender, EventArgs e)
        {
            // Load runs on the thread that created the window. Capturing it before putToLangUIList
            // ensures that a language change coming through the list finds ownerThread already
            // set.
            ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        private void OverWriteCheckForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removing the form here stops later language switches from reaching a closed form.
            dsLib.removeFromLangUIList(this);
        }

        private void OverWriteCheckForm_Shown(object sender, EventArgs e)
        {
            // Shown fires once, on first display, so dsLib is notified once for each form
            // instance.
            dsLib.formShown(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // Painting of the logo box is handed to a shared helper instead of relying on the
            // default PictureBox rendering.
            com.lanmeno.dslib.util.GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

        /// <summary>
        /// The components container holds the non-control parts created by the designer.
        /// base.Dispose then disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverWriteCheckForm));
            this.label1 = new System.Windows.Forms.Label();
            this.targetPanel = new System.Windows.Forms.Panel();
            this.targetDateJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.label7 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.targetSizeJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.label5 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.targetDirJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.targetFilenameJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label2 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.targetPB = new global::DSLib.com.lanmeno.dslib.form.common.DisablePrictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.sourcePanel = new System.Windows.Forms.Panel();
            this.sourceDateJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.label10 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.sourceSizeJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.label12 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.sourceDirJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.sourceFilenameJB = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.label15 = new global::DSLib.com.lanmeno.dslib.form.common.DisableLabel();
            this.sourcePB = new global::DSLib.com.lanmeno.dslib.form.common.DisablePrictureBox();
            this.checkForAllJCB = new System.Windows.Forms.CheckBox();
            this.cancelJB = new System.Windows.Forms.Button();
            this.targetPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.sourcePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourcePB)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label1.Name = "label1";
            // 
            // targetPanel
            // 
            resources.ApplyResources(this.targetPanel, "targetPanel");
            this.targetPanel.BackColor = System.Drawing.SystemColors.Control;
            this.targetPanel.Controls.Add(this.targetDateJB);
            this.targetPanel.Controls.Add(this.label7);
            this.targetPanel.Controls.Add(this.targetSizeJB);
            this.targetPanel.Controls.Add(this.label5);
            this.targetPanel.Controls.Add(this.targetDirJB);
            this.targetPanel.Controls.Add(this.targetFilenameJB);
            this.targetPanel.Controls.Add(this.pictureBox3);
            this.targetPanel.Controls.Add(this.label2);
            this.targetPanel.Controls.Add(this.targetPB);
            this.targetPanel.Name = "targetPanel";
            this.targetPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.targetPanel_MouseClick);
            this.targetPanel.MouseEnter += new System.EventHandler(this.targetPanel_MouseEnter);
            this.targetPanel.MouseLeave += new System.EventHandler(this.targetPanel_MouseLeave);
            // 
            // targetDateJB
            // 
            resources.ApplyResources(this.targetDateJB, "targetDateJB");
            this.targetDateJB.Name = "targetDateJB";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // targetSizeJB
            // 
            resources.ApplyResources(this.targetSizeJB, "targetSizeJB");
            this.targetSizeJB.Name = "targetSizeJB";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // targetDirJB
            // 
            resources.ApplyResources(this.targetDirJB, "targetDirJB");
            this.targetDirJB.AutoEllipsis = true;
            this.targetDirJB.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.targetDirJB.Name = "targetDirJB";
            // 
            // targetFilenameJB
            // 
            resources.ApplyResources(this.targetFilenameJB, "targetFilenameJB");
            this.targetFilenameJB.Name = "targetFilenameJB";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackgroundImage = global::DSLib.Properties.Resources.bt_right;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label2.Name = "label2";
            // 
            // targetPB
            // 
            resources.ApplyResources(this.targetPB, "targetPB");
            this.targetPB.Name = "targetPB";
            this.targetPB.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // sourcePanel
            // 
            resources.ApplyResources(this.sourcePanel, "sourcePanel");
            this.sourcePanel.BackColor = System.Drawing.SystemColors.Control;
            this.sourcePanel.Controls.Add(this.sourceDateJB);
            this.sourcePanel.Controls.Add(this.label10);
            this.sourcePanel.Controls.Add(this.sourceSizeJB);
            this.sourcePanel.Controls.Add(this.label12);
            this.sourcePanel.Controls.Add(this.sourceDirJB);
            this.sourcePanel.Controls.Add(this.sourceFilenameJB);
            this.sourcePanel.Controls.Add(this.pictureBox4);
            this.sourcePanel.Controls.Add(this.label15);
            this.sourcePanel.Controls.Add(this.sourcePB);
            this.sourcePanel.Name = "sourcePanel";
            this.sourcePanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.sourcePanel_MouseClick);
            this.sourcePanel.MouseEnter += new System.EventHandler(this.sourcePanel_MouseEnter);
            this.sourcePanel.MouseLeave += new System.EventHandler(this.sourcePanel_MouseLeave);
            // 
            // sourceDateJB
            // 
            resources.ApplyResources(this.sourceDateJB, "sourceDateJB");
            this.sourceDateJB.Name = "sourceDateJB";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // sourceSizeJB
            // 
            resources.ApplyResources(this.sourceSizeJB, "sourceSizeJB");
            this.sourceSizeJB.Name = "sourceSizeJB";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // sourceDirJB
            // 
            resources.ApplyResources(this.sourceDirJB, "sourceDirJB");
            this.sourceDirJB.AutoEllipsis = true;
            this.sourceDirJB.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.sourceDirJB.Name = "sourceDirJB";
            // 
            // sourceFilenameJB
            // 
            resources.ApplyResources(this.sourceFilenameJB, "sourceFilenameJB");
            this.sourceFilenameJB.Name = "sourceFilenameJB";
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.BackgroundImage = global::DSLib.Properties.Resources.bt_right;
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label15.Name = "label15";
            // 
            // sourcePB
            // 
            resources.ApplyResources(this.sourcePB, "sourcePB");
            this.sourcePB.Name = "sourcePB";
            this.sourcePB.TabStop = false;
            // 
            // checkForAllJCB
            // 
            resources.ApplyResources(this.checkForAllJCB, "checkForAllJCB");
            this.checkForAllJCB.Name = "checkForAllJCB";
            this.checkForAllJCB.UseVisualStyleBackColor = true;
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // OverWriteCheckForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.checkForAllJCB);
            this.Controls.Add(this.sourcePanel);
            this.Controls.Add(this.targetPanel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OverWriteCheckForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OverWriteCheckForm_FormClosed);
            this.Load += new System.EventHandler(this.OverWriteCheckForm_Load);
            this.Shown += new System.EventHandler(this.OverWriteCheckForm_Shown);
            this.targetPanel.ResumeLayout(false);
            this.targetPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.sourcePanel.ResumeLayout(false);
            this.sourcePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourcePB)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
