/*
 * Shows an exception message in a small dialog. A setMsg overload stores an IExceptionInfo, copies
 * a message into msgTF, and shows detailJB only when that info reports a detail message. On Load
 * the form records its thread and registers with DSFormLib's language list, and on FormClosed it
 * unregisters, so changeLanguage can be applied while the form is open. OK or Escape sets isOK
 * before closing, while Cancel closes with isOK still false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Resources;
using DSLib.Properties;
using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form
{
    public class ExceptionMsgForm2 : Form, ILanguageForm
    {
        private DSFormLib dsLib;

        /// <summary>
        /// Assigned in the Load handler, so changeLanguage changes thread cultures only after the
        /// form has loaded.
        /// </summary>
        private Thread ownerThread;
        /// <summary>
        /// Set to true only by okJB_Click, which OK and Escape both reach; callers can read it
        /// after the form closes.
        /// </summary>
        public bool isOK = false;

        /// <summary>
        /// Null until a setMsg overload runs; changeLanguage re-shows it only when it is set.
        /// </summary>
        private IExceptionInfo exInfo;
        ///////////////////////////////////////////////////
        //自動產生之程式碼
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button detailJB;
        public System.Windows.Forms.Button okJB;
        private System.Windows.Forms.PictureBox pictureBox2;
        public System.Windows.Forms.Label msgTF;
        private System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Button cancelJB;

        public ExceptionMsgForm2(DSFormLib lib)
        {
            dsLib = lib;
            InitializeComponent();
            // Runs after InitializeComponent so the controls it adjusts already exist.
            dsLib.RTLComponent(this);
            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                // Setting the cultures before the resource manager is used lets ApplyResources,
                // which reads CurrentUICulture, load the new language.
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager reso = new ComponentResourceManager(typeof(ExceptionMsgForm2));
            reso.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, reso);
            dsLib.ApplyResouce(components, reso);
            // Calling setMsg again re-reads the message and detail-button state from the stored
            // info after resources are reapplied.
            if (exInfo != null)
            {
                setMsg(exInfo);
            }
            // Runs last so it acts on the text and layout just reapplied.
            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }

        public void setMsg(IExceptionInfo ei)
        {
            exInfo = ei;
            msgTF.Text = exInfo.getShowMessage();
            if (exInfo.hasDetailMsg())
            {
                detailJB.Visible = true;
            }
            else
            {
                detailJB.Visible = false;
            }
        }

        public void setMsg(Exception ex)
        {
            DefaultExceptionInfo info = new DefaultExceptionInfo(ex);
            setMsg(info);
        }

        public void setMsg(string errorMsg, Exception ex)
        {
            // Unlike the IExceptionInfo overload, this shows errorMsg directly instead of the
            // info's show message.
            exInfo = new DefaultExceptionInfo(errorMsg, ex);
            msgTF.Text = errorMsg;
            if (exInfo.hasDetailMsg())
            {
                detailJB.Visible = true;
            }
            else
            {
                detailJB.Visible = false;
            }
        }

        private void ExceptionMsgForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        private void detailJB_Click(object sender, EventArgs e)
        {
            // Passes the exception's Message as the short text and ToString(), which includes type
            // and stack trace, as the full body.
            dsLib.showTextMsgBox(this, exInfo.getException().Message, exInfo.getException().ToString());
        }

        private void ExceptionMsgForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            isOK = true;
            Close();
        }

        private void ExceptionMsgForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape goes through the OK path, so it also sets isOK to true.
                okJB_Click(sender, null);
            }
        }

        private void ExceptionMsgForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            com.lanmeno.dslib.util.GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            // Closing here leaves isOK false, which is how callers tell Cancel from OK.
            Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionMsgForm2));
            this.detailJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.msgTF = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cancelJB = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // detailJB
            // 
            this.detailJB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.detailJB.Location = new System.Drawing.Point(11, 110);
            this.detailJB.Name = "detailJB";
            this.detailJB.Size = new System.Drawing.Size(69, 23);
            this.detailJB.TabIndex = 21;
            this.detailJB.Text = "詳細訊息";
            this.detailJB.UseVisualStyleBackColor = true;
            this.detailJB.Click += new System.EventHandler(this.detailJB_Click);
            // 
            // okJB
            // 
            this.okJB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.okJB.Location = new System.Drawing.Point(231, 110);
            this.okJB.Name = "okJB";
            this.okJB.Size = new System.Drawing.Size(69, 23);
            this.okJB.TabIndex = 20;
            this.okJB.Text = "確定";
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::DSLib.Properties.Resources._1279110272_adept_notifier_warning;
            this.pictureBox2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox2.Location = new System.Drawing.Point(11, 62);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(31, 36);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 19;
            this.pictureBox2.TabStop = false;
            // 
            // msgTF
            // 
            this.msgTF.BackColor = System.Drawing.SystemColors.Control;
            this.msgTF.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.msgTF.Location = new System.Drawing.Point(48, 62);
            this.msgTF.Name = "msgTF";
            this.msgTF.Size = new System.Drawing.Size(327, 36);
            this.msgTF.TabIndex = 18;
            this.msgTF.Text = "正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...正在處理中...";
            this.msgTF.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox1.Location = new System.Drawing.Point(-1, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(387, 49);
            this.pictureBox1.TabIndex = 17;
            this.pictureBox1.TabStop = false;
            // 
            // cancelJB
            // 
            this.cancelJB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cancelJB.Location = new System.Drawing.Point(306, 110);
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.Size = new System.Drawing.Size(69, 23);
            this.cancelJB.TabIndex = 22;
            this.cancelJB.Text = "取消";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // ExceptionMsgForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 145);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.detailJB);
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.msgTF);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.Name = "ExceptionMsgForm2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " 警示訊息 ";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExceptionMsgForm_FormClosed);
            this.Load += new System.EventHandler(this.ExceptionMsgForm_Load);
            this.Shown += new System.EventHandler(this.ExceptionMsgForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExceptionMsgForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
