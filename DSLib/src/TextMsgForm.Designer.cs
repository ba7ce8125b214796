using System;
using System.ComponentModel;
using System.Windows.Forms;

using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib.form
{
    public partial class TextMsgForm : Form,ILanguageForm
    {
       
	
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextMsgForm));
			this.label4 = new System.Windows.Forms.Label();
			this.detailTB = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.msgTB = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.okJB = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.Name = "label4";
			// 
			// detailTB
			// 
			resources.ApplyResources(this.detailTB, "detailTB");
			this.detailTB.BackColor = System.Drawing.SystemColors.Info;
			this.detailTB.Name = "detailTB";
			this.detailTB.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// msgTB
			// 
			resources.ApplyResources(this.msgTB, "msgTB");
			this.msgTB.BackColor = System.Drawing.SystemColors.Info;
			this.msgTB.Name = "msgTB";
			this.msgTB.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// okJB
			// 
			resources.ApplyResources(this.okJB, "okJB");
			this.okJB.Name = "okJB";
			this.okJB.UseVisualStyleBackColor = true;
			this.okJB.Click += new System.EventHandler(this.okJB_Click);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// TextMsgForm
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.detailTB);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.msgTB);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.okJB);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextMsgForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TextMsgForm_FormClosed);
			this.Load += new System.EventHandler(this.TextMsgForm_Load);
			this.Shown += new System.EventHandler(this.TextMsgForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextMsgForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.TextBox detailTB;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox msgTB;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.Button okJB;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
