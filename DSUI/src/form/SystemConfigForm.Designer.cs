using System;
using System.ComponentModel;
using System.Windows.Forms;

using ServerStub;
using DSUI.com.lanmeno.dsclient.ui.property;



namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class SystemConfigForm : Form, ILanguageForm
    { 
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemConfigForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.slavePortMTF = new System.Windows.Forms.MaskedTextBox();
            this.masterPortMTF = new System.Windows.Forms.MaskedTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.slaveIPTF = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.masterIPTF = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.OKJB = new System.Windows.Forms.Button();
            this.cancelJB = new System.Windows.Forms.Button();
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.probeLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.slavePortMTF);
            this.groupBox1.Controls.Add(this.masterPortMTF);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.slaveIPTF);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.masterIPTF);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.validateTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.Name = "label7";
            this.validateTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
            // 
            // slavePortMTF
            // 
            resources.ApplyResources(this.slavePortMTF, "slavePortMTF");
            this.slavePortMTF.BackColor = System.Drawing.SystemColors.Info;
            this.slavePortMTF.Name = "slavePortMTF";
            this.validateTip.SetToolTip(this.slavePortMTF, resources.GetString("slavePortMTF.ToolTip"));
            this.slavePortMTF.Click += new System.EventHandler(this.slavePortMTF_Click);
            this.slavePortMTF.Enter += new System.EventHandler(this.slavePortMTF_Enter);
            this.slavePortMTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.slavePortMTF_KeyDown);
            // 
            // masterPortMTF
            // 
            resources.ApplyResources(this.masterPortMTF, "masterPortMTF");
            this.masterPortMTF.BackColor = System.Drawing.SystemColors.Info;
            this.masterPortMTF.Name = "masterPortMTF";
            this.validateTip.SetToolTip(this.masterPortMTF, resources.GetString("masterPortMTF.ToolTip"));
            this.masterPortMTF.Click += new System.EventHandler(this.masterPortMTF_Click);
            this.masterPortMTF.Enter += new System.EventHandler(this.masterPortMTF_Enter);
            this.masterPortMTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.masterPortMTF_KeyDown);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.validateTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.validateTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.validateTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // slaveIPTF
            // 
            resources.ApplyResources(this.slaveIPTF, "slaveIPTF");
            this.slaveIPTF.BackColor = System.Drawing.SystemColors.Info;
            this.slaveIPTF.Name = "slaveIPTF";
            this.validateTip.SetToolTip(this.slaveIPTF, resources.GetString("slaveIPTF.ToolTip"));
            this.slaveIPTF.Click += new System.EventHandler(this.slaveIPTF_Click);
            this.slaveIPTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.slaveIPTF_KeyDown);
            this.slaveIPTF.Leave += new System.EventHandler(this.slaveIPTF_Leave);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.validateTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // masterIPTF
            // 
            resources.ApplyResources(this.masterIPTF, "masterIPTF");
            this.masterIPTF.BackColor = System.Drawing.SystemColors.Info;
            this.masterIPTF.Name = "masterIPTF";
            this.validateTip.SetToolTip(this.masterIPTF, resources.GetString("masterIPTF.ToolTip"));
            this.masterIPTF.Click += new System.EventHandler(this.masterIPTF_Click);
            this.masterIPTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.masterIPTF_KeyDown);
            this.masterIPTF.Leave += new System.EventHandler(this.masterIPTF_Leave);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.validateTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "label1";
            this.validateTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // OKJB
            // 
            resources.ApplyResources(this.OKJB, "OKJB");
            this.OKJB.Name = "OKJB";
            this.validateTip.SetToolTip(this.OKJB, resources.GetString("OKJB.ToolTip"));
            this.OKJB.UseVisualStyleBackColor = true;
            this.OKJB.Click += new System.EventHandler(this.OKJB_Click);
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.validateTip.SetToolTip(this.cancelJB, resources.GetString("cancelJB.ToolTip"));
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // probeLabel
            // 
            resources.ApplyResources(this.probeLabel, "probeLabel");
            this.probeLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.probeLabel.Name = "probeLabel";
            this.validateTip.SetToolTip(this.probeLabel, resources.GetString("probeLabel.ToolTip"));
            // 
            // SystemConfigForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.probeLabel);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.OKJB);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemConfigForm";
            this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SystemConfigForm_FormClosed);
            this.Load += new System.EventHandler(this.SystemConfigForm_Load);
            this.Shown += new System.EventHandler(this.SystemConfigForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SystemConfigForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.TextBox masterIPTF;
        public System.Windows.Forms.TextBox slaveIPTF;
        public System.Windows.Forms.Button OKJB;
        public System.Windows.Forms.Button cancelJB;
        private ToolTip validateTip;
        public MaskedTextBox slavePortMTF;
        public MaskedTextBox masterPortMTF;
        private System.Windows.Forms.Label label7;
        public Label probeLabel;
    }
}
