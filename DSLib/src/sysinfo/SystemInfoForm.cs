/*
 * Shows system information as a grouped list of names and values, built from InfoData rows that a
 * SystemInfoCtrl supplies. initSystemInfoForm must run before the form loads. It wires the
 * grouping and display converters and restores the list view layout from SystemInfoForm.state,
 * which the FormClosed handler writes back. Load registers the form for language changes, and
 * changeLanguage reapplies resources and rebuilds the list. Closing detaches the form from its
 * controller.
 */
using DSLib.com.lanmeno.dslib.form.sysinfo.data;

using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace DSLib.com.lanmeno.dslib.form.sysinfo
{
	public class SystemInfoForm : System.Windows.Forms.Form, ILanguageForm
	{
		/// <summary>
		/// Set by initSystemInfoForm and used again by Load, Shown and FormClosed.
		/// </summary>
		private DSFormLib dsLib;
		private System.Threading.Thread ownerThread;
		
		/// <summary>
		/// Its sysInfoForm field is set back to null when this form closes.
		/// </summary>
		private SystemInfoCtrl sysInfoCtrl;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox1;
		public BrightIdeasSoftware.ObjectListView fileListView;
		private BrightIdeasSoftware.OLVColumn nameCol;
		private BrightIdeasSoftware.OLVColumn valueCol;
		/// <summary>
		/// Hidden in InitializeComponent; it serves only as the grouping key.
		/// </summary>
		public BrightIdeasSoftware.OLVColumn typeCol;


		public SystemInfoForm()
		{
			InitializeComponent();
		}
		
		public void initSystemInfoForm(DSFormLib lib) 
		{
			dsLib = lib;

            // Rows are grouped by InfoData.typeStr.
            typeCol.GroupKeyGetter = delegate(Object x) {
                return (x as InfoData).typeStr; 
            };
            // Group titles drop everything up to and including the first dot: a key "2.Disk" shows
            // as "Disk". A key without a dot is shown unchanged, and a null key shows as empty.
            typeCol.GroupKeyToTitleConverter = delegate(Object x) {
                if ( x == null )
                    return "";
                int index = (x as string).IndexOf('.');
                if ( index == -1 )
                    return (x as string);
                return (x as string).Substring(index+1);
            };

            // Name cells follow the same rule as group titles, so "3.Model" is displayed as
            // "Model".
            nameCol.AspectToStringConverter = delegate(Object x) {
                if ( x == null )
                    return "";
                int index = (x as string).IndexOf('.');
                if ( index == -1 )
                    return (x as string);
                return (x as string).Substring(index+1);
            };
           
            // If the state file is missing or fails to load, the designer's layout stays and the
            // error is only logged.
            try {
                string  stateFile = dsLib.getFormOwner().getUserConfigPath("SystemInfoForm.state");
                if ( File.Exists(stateFile) ) {
                    FileStream   fin = File.OpenRead(stateFile);
                    byte[]  bs = new byte[fin.Length];
                    fin.Read(bs, 0, (int)fin.Length);

                    fin.Close();

                    fileListView.RestoreState(bs);
                }
            } catch ( Exception e ) {
                this.dsLib.logException(e);
            }


            dsLib.RTLComponent((Control)this);
		}
		
		#region implements ILanguageForm
		
		/// <summary>
		/// Reapplies the column headers explicitly and then calls BuildList(true), which rebuilds
		/// the rows in the new language while keeping the view's current state.
		/// </summary>
		void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info) 
		{
			if ( this.ownerThread != null ) {
				this.ownerThread.CurrentCulture = info;
				this.ownerThread.CurrentUICulture = info;
			}
			
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInfoForm));
			
			resources.ApplyResources(this, "$this");
			
			this.dsLib.ApplyResouce(this, resources);
			this.dsLib.ApplyResouce(this.components, resources);

            resources.ApplyResources(this.nameCol, "nameCol");
            resources.ApplyResources(this.valueCol, "valueCol");

            fileListView.BuildList(true);

            dsLib.RTLComponent((Control)this);
		}
		#endregion
		
		public void setVisible(bool isVisible)
		{
			this.Visible = isVisible;
		}
		
		public void setSystemInfoCtrl(SystemInfoCtrl ctrl)
		{
			this.sysInfoCtrl = ctrl;
		}

        /// <summary>
        /// Writes the layout to the same fixed file name that initSystemInfoForm reads. An existing
        /// file is truncated first, and any failure is logged.
        /// </summary>
        void SystemInfoForm_FormClosed(object sender, FormClosedEventArgs e)
        {
			this.dsLib.removeFromLangUIList(this);
			this.sysInfoCtrl.sysInfoForm = null;
            try {
                byte[] sss = this.fileListView.SaveState();

                String  stateFile = dsLib.getFormOwner().getUserConfigPath("SystemInfoForm.state");
                FileStream  fos = null;
                if ( File.Exists(stateFile) ) {
                    fos = new FileStream(stateFile, FileMode.Truncate);
                } else {
                    fos = new FileStream(stateFile, FileMode.CreateNew);
                }
                fos.Write(sss, 0, sss.Length);
                fos.Flush();
                fos.Close();
            } catch ( Exception ex ) {
                this.dsLib.logException(ex);
            }
        }
        void SystemInfoForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        void SystemInfoForm_Load(object sender, EventArgs e)
        {
			this.ownerThread = System.Threading.Thread.CurrentThread;
			this.dsLib.putToLangUIList(this);
        }
        void SystemInfoForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }

        /// <summary>
        /// Escape closes the form straight away; this form has no confirmation step.
        /// </summary>
        void SystemInfoForm_KeyDown(object sender, KeyEventArgs e)
        {
			if ( e.KeyCode == Keys.Escape ) {
				this.Close();
			}
        }

        void button5_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Within each group, rows are ordered by name ascending, which matters because
        /// SortGroupItemsByPrimaryColumn is false.
        /// </summary>
        void fileListView_BeforeCreatingGroups(object sender, CreateGroupsEventArgs e)
        {
            e.Parameters.SecondarySort = this.nameCol;
            e.Parameters.SecondarySortOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// For the value column, the tooltip shows the row's full valueStr.
        /// </summary>
        private void fileListView_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            if ( e.Column == this.valueCol ) {
                e.Text = (e.Item.RowObject as InfoData).valueStr;
            }                
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// nameCol and valueCol are not sortable and typeCol is hidden, so the order inside groups
        /// comes only from the secondary sort set before groups are created.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInfoForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fileListView = new BrightIdeasSoftware.ObjectListView();
            this.typeCol = new BrightIdeasSoftware.OLVColumn();
            this.nameCol = new BrightIdeasSoftware.OLVColumn();
            this.valueCol = new BrightIdeasSoftware.OLVColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.button5 = new System.Windows.Forms.Button();
            this.panel7 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel7.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.fileListView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // fileListView
            // 
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.AllColumns.Add(this.typeCol);
            this.fileListView.AllColumns.Add(this.nameCol);
            this.fileListView.AllColumns.Add(this.valueCol);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.typeCol,
            this.nameCol,
            this.valueCol});
            this.fileListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.fileListView.EmptyListMsgFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileListView.FullRowSelect = true;
            this.fileListView.HideSelection = false;
            this.fileListView.IsSimpleDropSink = true;
            this.fileListView.Name = "fileListView";
            this.fileListView.OverlayText.Text = resources.GetString("resource.Text");
            this.fileListView.OwnerDraw = true;
            this.fileListView.RowHeight = 17;
            this.fileListView.ShowItemCountOnGroups = true;
            this.fileListView.ShowItemToolTips = true;
            this.fileListView.SortGroupItemsByPrimaryColumn = false;
            this.fileListView.UseAlternatingBackColors = true;
            this.fileListView.UseCellFormatEvents = true;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.UseOverlays = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.BeforeCreatingGroups += new System.EventHandler<BrightIdeasSoftware.CreateGroupsEventArgs>(this.fileListView_BeforeCreatingGroups);
            this.fileListView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.fileListView_CellToolTipShowing);
            // 
            // typeCol
            // 
            this.typeCol.AspectName = "getType";
            resources.ApplyResources(this.typeCol, "typeCol");
            this.typeCol.IsVisible = false;
            // 
            // nameCol
            // 
            this.nameCol.AspectName = "getName";
            resources.ApplyResources(this.nameCol, "nameCol");
            this.nameCol.Sortable = false;
            // 
            // valueCol
            // 
            this.valueCol.AspectName = "getValue";
            resources.ApplyResources(this.valueCol, "valueCol");
            this.valueCol.Sortable = false;
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.panel8);
            this.panel3.Controls.Add(this.panel7);
            this.panel3.Name = "panel3";
            // 
            // panel8
            // 
            resources.ApplyResources(this.panel8, "panel8");
            this.panel8.Controls.Add(this.button5);
            this.panel8.Name = "panel8";
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // panel7
            // 
            resources.ApplyResources(this.panel7, "panel7");
            this.panel7.Controls.Add(this.button2);
            this.panel7.Name = "panel7";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // SystemInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemInfoForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SystemInfoForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SystemInfoForm_FormClosed);
            this.Load += new System.EventHandler(this.SystemInfoForm_Load);
            this.Shown += new System.EventHandler(this.SystemInfoForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SystemInfoForm_KeyDown);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
