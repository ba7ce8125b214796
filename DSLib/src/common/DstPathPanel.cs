/*
 * Provides a panel for choosing where output goes: either a checkbox for using the source
 * location, or a typed, browsed or dropped destination folder. Two checkbox handlers keep the two
 * modes mutually exclusive and enable the browse and open buttons only in destination mode.
 * initPanel must supply the library and owner before validation, language changes, opening a
 * folder or dropping, since those use them for messages, logging and Explorer. The Load handler
 * records the UI thread so changeLanguage can switch its culture before it reapplies the
 * resources.
 */
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
	public class DstPathPanel : UserControl
	{
		private DSFormLib dsLib;

		private IDstPathPanel owner;

		private Thread ownerThread;

		/// <summary>
		/// Set on the first click after the text box gains focus, and cleared on Leave, so only
		/// that first click selects all the text.
		/// </summary>
		private bool dstPathTA_firstEnter;

		private IContainer components;

		private Panel panel1;

		public CheckBox sourceJC;

		private Panel panel2;

		public Button openDirJB;

		public Button browseDirJB;

		private Panel panel3;

		public TextBox dstPathTA;

		public CheckBox isSelectDstJC;

		public FolderBrowserDialog browseDirDialog;

		public ToolTip validateTip;

		public DstPathPanel()
		{
			this.InitializeComponent();
		}

		public void initPanel(DSFormLib lib, IDstPathPanel o)
		{
			this.dsLib = lib;
			this.owner = o;
		}

		/// <summary>
		/// ownerThread is only set after Load, so a call before that reapplies resources without
		/// changing the thread's culture.
		/// </summary>
		public void changeLanguage(CultureInfo info)
		{
			if (this.ownerThread != null)
			{
				this.ownerThread.CurrentCulture = info;
				this.ownerThread.CurrentUICulture = info;
			}
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DstPathPanel));
			componentResourceManager.ApplyResources(this, "$this");
			this.dsLib.ApplyResouce(this, componentResourceManager);
			this.dsLib.ApplyResouce(this.components, componentResourceManager);
			componentResourceManager.ApplyResources(this.browseDirDialog, "browseDirDialog");
			// Reruns the checkbox handler so the button states and sourceJC match isSelectDstJC's
			// current value again after resources are reapplied.
			this.isSelectDstJC_CheckedChanged(null, null);
		}

		/// <summary>
		/// Passes at once in source mode; otherwise it needs a non-empty path to an existing
		/// directory, and on failure it focuses the box and shows a balloon 50 pixels above for 5
		/// seconds.
		/// </summary>
		public bool checkDecryptJB()
		{
			bool @checked = this.sourceJC.Checked;
			string path = "";
			if (!@checked)
			{
				path = this.dstPathTA.Text.Trim();
				if (path.Length == 0)
				{
					this.dstPathTA.Focus();
					this.dstPathTA.SelectAll();
					this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg4()), this.dstPathTA, 0, -50, 5000);
					return false;
				}
				DirectoryInfo directoryInfo = new DirectoryInfo(path);
				if (!directoryInfo.Exists)
				{
					this.dstPathTA.Focus();
					this.dstPathTA.SelectAll();
					this.validateTip.Show(this.dsLib.getResString(this.owner.getMsg_InfoMsg_EncryptForm_Msg5()), this.dstPathTA, 0, -50, 5000);
					return false;
				}
				path = directoryInfo.FullName;
				if (!path.EndsWith("\\"))
				{
					path += "\\";
				}
			}
			return true;
		}

		public bool isSourceDecrypt()
		{
			return this.sourceJC.Checked;
		}

		/// <summary>
		/// Does not check the mode or validate; for example, "C:\out" becomes "C:\out\".
		/// </summary>
		public string getDstPath()
		{
			string dstPath = this.dstPathTA.Text.Trim();
			if (!dstPath.EndsWith("\\"))
			{
				dstPath += "\\";
			}
			return dstPath;
		}

		/// <summary>
		/// Unchecking one box checks the other, and the chain stops because a box set to its
		/// current value raises no further CheckedChanged.
		/// </summary>
		private void isSelectDstJC_CheckedChanged(object sender, EventArgs e)
		{
			if (this.isSelectDstJC.Checked)
			{
				this.browseDirJB.Enabled = true;
				this.openDirJB.Enabled = true;
				this.sourceJC.Checked = false;
				return;
			}
			this.sourceJC.Checked = true;
		}

		private void sourceJC_CheckedChanged(object sender, EventArgs e)
		{
			if (this.sourceJC.Checked)
			{
				this.browseDirJB.Enabled = false;
				this.openDirJB.Enabled = false;
				this.isSelectDstJC.Checked = false;
				return;
			}
			this.isSelectDstJC.Checked = true;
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

		private void dstPathTA_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}
			e.Effect = DragDropEffects.None;
		}

		private void dstPathTA_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				// Only the first dropped item is used; a file yields its folder, so dropping
				// C:\a\b.txt gives C:\a.
				Array array = (Array)e.Data.GetData(DataFormats.FileDrop);
				if (array != null && array.Length > 0)
				{
					FileInfo fileInfo = new FileInfo(array.GetValue(0).ToString());
					if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
					{
						this.dstPathTA.Text = fileInfo.FullName;
					}
					else
					{
						this.dstPathTA.Text = fileInfo.DirectoryName;
					}
					// A drop switches to destination mode, which clears sourceJC through the
					// handlers.
					this.isSelectDstJC.Checked = true;
				}
			}
			catch (Exception currEx)
			{
				this.dsLib.logException(currEx);
			}
		}

		private void dstPathTA_Leave(object sender, EventArgs e)
		{
			this.dstPathTA_firstEnter = false;
		}

		private void dstPathTA_Enter(object sender, EventArgs e)
		{
			// Focusing the text box also switches to destination mode.
			this.isSelectDstJC.Checked = true;
		}

		private void DstPathPanel_Load(object sender, EventArgs e)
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

		/// <summary>
		/// sourceJC starts checked, so the panel opens in source mode.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::DSLib.com.lanmeno.dslib.form.common.DstPathPanel));
			this.panel1 = new System.Windows.Forms.Panel();
			this.sourceJC = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.openDirJB = new System.Windows.Forms.Button();
			this.browseDirJB = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.dstPathTA = new System.Windows.Forms.TextBox();
			this.isSelectDstJC = new System.Windows.Forms.CheckBox();
			this.browseDirDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.validateTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.sourceJC);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// sourceJC
			// 
			resources.ApplyResources(this.sourceJC, "sourceJC");
			this.sourceJC.Checked = true;
			this.sourceJC.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sourceJC.Name = "sourceJC";
			this.sourceJC.UseVisualStyleBackColor = true;
			this.sourceJC.CheckedChanged += new System.EventHandler(this.sourceJC_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.openDirJB);
			this.panel2.Controls.Add(this.browseDirJB);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// openDirJB
			// 
			resources.ApplyResources(this.openDirJB, "openDirJB");
			this.openDirJB.Name = "openDirJB";
			this.openDirJB.UseVisualStyleBackColor = true;
			this.openDirJB.Click += new System.EventHandler(this.openDirJB_Click);
			// 
			// browseDirJB
			// 
			resources.ApplyResources(this.browseDirJB, "browseDirJB");
			this.browseDirJB.Name = "browseDirJB";
			this.browseDirJB.UseVisualStyleBackColor = true;
			this.browseDirJB.Click += new System.EventHandler(this.browseDirJB_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.dstPathTA);
			this.panel3.Controls.Add(this.panel2);
			this.panel3.Controls.Add(this.isSelectDstJC);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// dstPathTA
			// 
			this.dstPathTA.AllowDrop = true;
			this.dstPathTA.BackColor = System.Drawing.SystemColors.Info;
			resources.ApplyResources(this.dstPathTA, "dstPathTA");
			this.dstPathTA.Name = "dstPathTA";
			this.dstPathTA.Click += new System.EventHandler(this.dstPathTA_Click);
			this.dstPathTA.DragDrop += new System.Windows.Forms.DragEventHandler(this.dstPathTA_DragDrop);
			this.dstPathTA.DragEnter += new System.Windows.Forms.DragEventHandler(this.dstPathTA_DragEnter);
			this.dstPathTA.Enter += new System.EventHandler(this.dstPathTA_Enter);
			this.dstPathTA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dstPathTA_KeyDown);
			this.dstPathTA.Leave += new System.EventHandler(this.dstPathTA_Leave);
			// 
			// isSelectDstJC
			// 
			resources.ApplyResources(this.isSelectDstJC, "isSelectDstJC");
			this.isSelectDstJC.Name = "isSelectDstJC";
			this.isSelectDstJC.UseVisualStyleBackColor = true;
			this.isSelectDstJC.CheckedChanged += new System.EventHandler(this.isSelectDstJC_CheckedChanged);
			// 
			// browseDirDialog
			// 
			resources.ApplyResources(this.browseDirDialog, "browseDirDialog");
			// 
			// validateTip
			// 
			this.validateTip.IsBalloon = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel1);
			this.MaximumSize = new System.Drawing.Size(1024, 53);
			this.Name = "DstPathPanel";
			this.Load += new System.EventHandler(this.DstPathPanel_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
