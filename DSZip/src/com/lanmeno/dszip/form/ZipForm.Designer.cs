namespace DSZip.com.lanmeno.dszip.form
{
    partial class ZipForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblAction = new System.Windows.Forms.Label();
            this.lblActionName = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblFiles = new System.Windows.Forms.Label();
            this.lblFileCount = new System.Windows.Forms.Label();
            this.lblBytes = new System.Windows.Forms.Label();
            this.lblByteCount = new System.Windows.Forms.Label();
            this.picStatus = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picStatus)).BeginInit();
            this.SuspendLayout();
            //
            // lblAction
            //
            this.lblAction.Location = new System.Drawing.Point(12, 12);
            this.lblAction.Name = "lblAction";
            this.lblAction.Size = new System.Drawing.Size(410, 20);
            //
            // lblActionName
            //
            this.lblActionName.AutoEllipsis = true;
            this.lblActionName.Location = new System.Drawing.Point(12, 34);
            this.lblActionName.Name = "lblActionName";
            this.lblActionName.Size = new System.Drawing.Size(410, 20);
            //
            // progressBar
            //
            this.progressBar.Location = new System.Drawing.Point(12, 60);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(410, 20);
            //
            // lblFiles
            //
            this.lblFiles.Location = new System.Drawing.Point(12, 88);
            this.lblFiles.Name = "lblFiles";
            this.lblFiles.Size = new System.Drawing.Size(100, 20);
            //
            // lblFileCount
            //
            this.lblFileCount.Location = new System.Drawing.Point(118, 88);
            this.lblFileCount.Name = "lblFileCount";
            this.lblFileCount.Size = new System.Drawing.Size(304, 20);
            //
            // lblBytes
            //
            this.lblBytes.Location = new System.Drawing.Point(12, 110);
            this.lblBytes.Name = "lblBytes";
            this.lblBytes.Size = new System.Drawing.Size(100, 20);
            //
            // lblByteCount
            //
            this.lblByteCount.Location = new System.Drawing.Point(118, 110);
            this.lblByteCount.Name = "lblByteCount";
            this.lblByteCount.Size = new System.Drawing.Size(304, 20);
            //
            // picStatus
            //
            this.picStatus.Location = new System.Drawing.Point(12, 138);
            this.picStatus.Name = "picStatus";
            this.picStatus.Size = new System.Drawing.Size(24, 24);
            this.picStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            //
            // lblStatus
            //
            this.lblStatus.Location = new System.Drawing.Point(42, 142);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(290, 20);
            //
            // btnClose
            //
            this.btnClose.Location = new System.Drawing.Point(347, 138);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 25);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            //
            // ZipForm
            //
            this.AcceptButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(434, 175);
            this.Controls.Add(this.lblAction);
            this.Controls.Add(this.lblActionName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblFiles);
            this.Controls.Add(this.lblFileCount);
            this.Controls.Add(this.lblBytes);
            this.Controls.Add(this.lblByteCount);
            this.Controls.Add(this.picStatus);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZipForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.picStatus)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblAction;
        private System.Windows.Forms.Label lblActionName;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblFiles;
        private System.Windows.Forms.Label lblFileCount;
        private System.Windows.Forms.Label lblBytes;
        private System.Windows.Forms.Label lblByteCount;
        private System.Windows.Forms.PictureBox picStatus;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnClose;
    }
}
