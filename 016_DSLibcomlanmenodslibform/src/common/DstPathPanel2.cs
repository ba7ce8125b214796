using DSLib.com.lanmeno.dslib.form.common.ctrl;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
    /// <summary>
    /// Destination folder panel for the actions that always write to another folder (exchange,
    /// out of vault): the same API as DstPathPanel, without its "next to the source" choice.
    /// </summary>
    public class DstPathPanel2 : UserControl
    {
        private DSFormLib dsLib;
        private IDstPathPanel owner;
        private Thread ownerThread;
        private bool dstPathTA_firstEnter;

        private IContainer components;
        private Panel panel2;
        public Button openDirJB;
        public Button browseDirJB;
        public TextBox dstPathTA;
        public FolderBrowserDialog browseDirDialog;
        public ToolTip validateTip;

        public DstPathPanel2()
        {
            InitializeComponent();
        }

        public void initPanel(DSFormLib lib, IDstPathPanel o)
        {
            this.dsLib = lib;
            this.owner = o;
        }

        public void changeLanguage(CultureInfo info)
        {
            if (this.ownerThread != null)
            {
                this.ownerThread.CurrentCulture = info;
                this.ownerThread.CurrentUICulture = info;
            }
            this.dsLib.RTLComponent(this);
        }

        /// <summary>
        /// An empty or nonexistent folder focuses the box, shows a balloon for 5 seconds and
        /// returns false.
        /// </summary>
        public bool checkDecryptJB()
        {
            string path = this.dstPathTA.Text.Trim();
            if (path.Length == 0)
            {
                this.dstPathTA.Focus();
                this.dstPathTA.SelectAll();
                this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg4()), this.dstPathTA, 0, -50, 5000);
                return false;
            }
            if (!new DirectoryInfo(path).Exists)
            {
                this.dstPathTA.Focus();
                this.dstPathTA.SelectAll();
                this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg5()), this.dstPathTA, 0, -50, 5000);
                return false;
            }
            return true;
        }

        /// <summary>
        /// No existence check here; checkDecryptJB does that. A trailing backslash is always added.
        /// </summary>
        public string getDstPath()
        {
            string text = this.dstPathTA.Text.Trim();
            if (!text.EndsWith("\\"))
            {
                text += "\\";
            }
            return text;
        }

        private void browseDirJB_Click(object sender, EventArgs e)
        {
            if (this.browseDirDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.dstPathTA.Text = this.browseDirDialog.SelectedPath;
            }
        }

        private void openDirJB_Click(object sender, EventArgs e)
        {
            string text = this.dstPathTA.Text.Trim();
            if (text.Length == 0)
            {
                this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg2()), this.dstPathTA, 0, -50, 5000);
                return;
            }
            if (!new DirectoryInfo(text).Exists)
            {
                this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg3()), this.dstPathTA, 0, -50, 5000);
                return;
            }
            this.dsLib.getGUtilCtrl().startWindowsExplorer(text);
        }

        private void dstPathTA_KeyDown(object sender, KeyEventArgs e)
        {
            this.validateTip.Hide(this.dstPathTA);
        }

        private void dstPathTA_Click(object sender, EventArgs e)
        {
            if (!this.dstPathTA_firstEnter)
            {
                this.dstPathTA.SelectAll();
                this.dstPathTA_firstEnter = true;
            }
        }

        private void dstPathTA_Leave(object sender, EventArgs e)
        {
            this.dstPathTA_firstEnter = false;
        }

        private void dstPathTA_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// The first dropped item is used; a dropped file gives its folder.
        /// </summary>
        private void dstPathTA_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Array array = (Array)e.Data.GetData(DataFormats.FileDrop);
                if (array != null && array.Length > 0)
                {
                    string path = array.GetValue(0).ToString();
                    this.dstPathTA.Text = Directory.Exists(path) ? new DirectoryInfo(path).FullName : new FileInfo(path).DirectoryName;
                }
            }
            catch (Exception currEx)
            {
                this.dsLib.logException(currEx);
            }
        }

        private void DstPathPanel2_Load(object sender, EventArgs e)
        {
            this.ownerThread = Thread.CurrentThread;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel2 = new System.Windows.Forms.Panel();
            this.openDirJB = new System.Windows.Forms.Button();
            this.browseDirJB = new System.Windows.Forms.Button();
            this.dstPathTA = new System.Windows.Forms.TextBox();
            this.browseDirDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.openDirJB);
            this.panel2.Controls.Add(this.browseDirJB);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(150, 27);
            // 
            // openDirJB
            // 
            this.openDirJB.Location = new System.Drawing.Point(78, 1);
            this.openDirJB.Name = "openDirJB";
            this.openDirJB.Size = new System.Drawing.Size(70, 23);
            this.openDirJB.TabIndex = 2;
            this.openDirJB.Text = "開啟";
            this.openDirJB.UseVisualStyleBackColor = true;
            this.openDirJB.Click += new System.EventHandler(this.openDirJB_Click);
            // 
            // browseDirJB
            // 
            this.browseDirJB.Location = new System.Drawing.Point(4, 1);
            this.browseDirJB.Name = "browseDirJB";
            this.browseDirJB.Size = new System.Drawing.Size(70, 23);
            this.browseDirJB.TabIndex = 1;
            this.browseDirJB.Text = "瀏覽...";
            this.browseDirJB.UseVisualStyleBackColor = true;
            this.browseDirJB.Click += new System.EventHandler(this.browseDirJB_Click);
            // 
            // dstPathTA
            // 
            this.dstPathTA.AllowDrop = true;
            this.dstPathTA.BackColor = System.Drawing.SystemColors.Info;
            this.dstPathTA.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dstPathTA.Name = "dstPathTA";
            this.dstPathTA.TabIndex = 0;
            this.dstPathTA.Click += new System.EventHandler(this.dstPathTA_Click);
            this.dstPathTA.DragDrop += new System.Windows.Forms.DragEventHandler(this.dstPathTA_DragDrop);
            this.dstPathTA.DragEnter += new System.Windows.Forms.DragEventHandler(this.dstPathTA_DragEnter);
            this.dstPathTA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dstPathTA_KeyDown);
            this.dstPathTA.Leave += new System.EventHandler(this.dstPathTA_Leave);
            // 
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // DstPathPanel2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dstPathTA);
            this.Controls.Add(this.panel2);
            this.Name = "DstPathPanel2";
            this.Size = new System.Drawing.Size(500, 27);
            this.Load += new System.EventHandler(this.DstPathPanel2_Load);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
