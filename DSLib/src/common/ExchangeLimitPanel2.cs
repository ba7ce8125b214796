/*
 * Collects exchange limits: an open-count limit, a password, a MAC value, a watermark template, a
 * print flag and a list of security ID key files. initPanel must run before the other methods,
 * because it sets dsLib, owner and the data model that they all read. getInputData copies the
 * checkbox-gated control values into that one data model. Key files arrive through the browse
 * dialog or drag and drop, are passed to FileSelectCtrl with this control as owner, and the
 * IFileSelectOwner members here create, screen and append the SecuIDFile items.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using BrightIdeasSoftware;
using System.Collections.Generic;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using System.Threading;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.common.data;

namespace DSLib.com.lanmeno.dslib.form.common
{
	public partial class ExchangeLimitPanel2 : UserControl , IFileSelectOwner
	{
		private DSFormLib dsLib;
		private IExchangeLimitPanel owner;

		private ExchangeLimitPanel_DataModel dataModel;

		/// <summary>
		/// Captured in Load; changeLanguage switches this thread's culture so resource lookups use
		/// the new language, and does nothing to it while still null before Load.
		/// </summary>
		private Thread ownerThread;

		public ExchangeLimitPanel2()
		{
			InitializeComponent();
		}

		public void initPanel(DSFormLib lib, IExchangeLimitPanel o)
		{
			this.dsLib = lib;
			this.owner = o;

			this.dataModel = new ExchangeLimitPanel_DataModel();

			// The list view shows dataModel.secuFileList, and each change to that list in this
			// class is followed by BuildList so the rows are redrawn.
			this.SecuIDListView.SetObjects(dataModel.secuFileList);
			this.SecuIDListView.BuildList();

			secuIDGroup.Enabled = false;

			// Raising the maximum to int.MaxValue keeps the (int) cast in getInputData in range;
			// the designer sets the minimum to 1.
			this.openTimesNum.Maximum = int.MaxValue;

			this.setTempalteTA.Items.Clear();
			List<string> templateList = this.owner.listWMTemplate();

			// With no templates, a message item is added and the template controls are hidden, so
			// the combo holds at least one item in both branches and SelectedIndex 0 is always
			// valid.
			if (templateList == null || templateList.Count == 0)
			{
				this.setTempalteTA.Items.Add(this.dsLib.getResString("InfoMsg_ExchangeForm_Msg14"));
				this.setTempalteTA.Visible = false;
				this.isSetTemplate.Visible = false;
			}
			else
			{
				this.setTempalteTA.Visible = true;
				this.isSetTemplate.Visible = true;
				foreach (string temp in templateList)
				{
					this.setTempalteTA.Items.Add(temp);
				}
			}
			this.setTempalteTA.SelectedIndex = 0;
			// The combo stays disabled until isSetTemplate is checked.
			this.setTempalteTA.Enabled = false;
		}

		public void changeLanguage(CultureInfo info)
		{
			if (ownerThread != null)
			{
				ownerThread.CurrentCulture = info;
				ownerThread.CurrentUICulture = info;
			}
			// Columns and the file dialog are not child controls, so their resources are applied
			// one by one after the control tree.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeLimitPanel2));

			resources.ApplyResources(this, "$this");
			this.dsLib.ApplyResouce(this, resources);
			this.dsLib.ApplyResouce(this.components, resources);

			resources.ApplyResources(this.secuFileCol, "secuFileCol");
			resources.ApplyResources(this.secuIDCol, "secuIDCol");
			resources.ApplyResources(this.secuPathCol, "secuPathCol");
			resources.ApplyResources(this.browseSecuIDDialog, "browseSecuIDDialog");

			if (this.SecuIDListView.Enabled)
			{
				this.SecuIDListView.EmptyListMsg = this.dsLib.getResString("InfoMsg_ExchangeForm_Msg12");
			}
			else
			{
				this.SecuIDListView.EmptyListMsg = "";
			}

			// Enabled states are re-derived from their checkboxes after the resources are
			// re-applied.
			this.openTimesNum.Enabled = this.isOpenTimesCB.Checked;
			this.secuIDGroup.Enabled = this.isHandleSecuID.Checked;

			this.SecuIDListView.BuildList();
		}

		/// <summary>
		/// Only the password is validated: a checked box with empty text fails and shows a balloon
		/// tip for five seconds.
		/// </summary>
		public bool checkInput()
		{
			if (this.isSetPassword.Checked && this.setPasswordTA.Text.Length == 0)
			{
				this.validateTip.Show(this.dsLib.getResString("InfoMsg_ExchangeForm_Msg13"), setPasswordTA, 0, -50, 5000);
				return false;
			}

			return true;
		}

		public ExchangeLimitPanel_DataModel getInputData()
		{
			// An unchecked limit gives 0 open times, and a null MAC or password.
			this.dataModel.openTimes = this.isOpenTimesCB.Checked ? (int)this.openTimesNum.Value : 0;

			this.dataModel.mac = this.isSetMac.Checked ? this.setMacTA.Text : null;
			this.dataModel.password = this.isSetPassword.Checked ? this.setPasswordTA.Text : null;

			// The following isPrint stores the negation of the checkbox, so a checked box gives
			// false.
			this.dataModel.isSecuList = this.isHandleSecuID.Checked;

			// WM
			this.dataModel.isPrint = !this.isPrint.Checked;
			this.dataModel.wmTemplate = "";
			// Items that begin with "<" are never taken as a template, leaving wmTemplate empty.
			if (this.isSetTemplate.Checked && this.setTempalteTA.SelectedItem != null && !((string)this.setTempalteTA.SelectedItem).StartsWith("<"))
			{
				this.dataModel.wmTemplate = (string)this.setTempalteTA.SelectedItem;
			}

			return this.dataModel;
		}

		private void isOpenTimesCB_CheckedChanged(object sender, EventArgs e)
		{
			this.openTimesNum.Enabled = this.isOpenTimesCB.Checked;
		}

		private void isHandleSecuID_CheckedChanged(object sender, EventArgs e)
		{
			this.secuIDGroup.Enabled = this.isHandleSecuID.Checked;
		}

		private void isSecuIDGroupCB_CheckedChanged(object sender, EventArgs e)
		{
			this.SecuIDListView.ShowGroups = this.isSecuIDGroupCB.Checked;
			this.SecuIDListView.BuildList();
		}

		private void browseSecuIDJB_Click(object sender, EventArgs e)
		{
			if (this.browseSecuIDDialog.ShowDialog(this) == DialogResult.OK)
			{
				new FileSelectCtrl(this, this.browseSecuIDDialog.FileNames, this.SecuIDListView).addSelectFileUI();
			}
		}

		private void deleteSecuIDJB_Click(object sender, EventArgs e)
		{
			// With an empty list this returns silently; with items but no selection a message box
			// is shown instead.
			if (this.dataModel.secuFileList.Count == 0)
			{
				return;
			}

			if (this.SecuIDListView.SelectedObjects == null || this.SecuIDListView.SelectedObjects.Count == 0)
			{
				this.dsLib.showSystemMsgBox(this.dsLib.getResString("InfoMsg_DecryptForm_Msg9"));
			}
			else
			{
				foreach (SecuIDFile file in this.SecuIDListView.SelectedObjects)
				{
					this.dataModel.secuFileList.Remove(file);
				}

				this.SecuIDListView.BuildList();
			}

		}
		/// <summary>
		/// The null arguments are fine because deleteSecuIDJB_Click never reads them.
		/// </summary>
		private void secuIDDeleteFileMI_Click(object sender, EventArgs e)
		{
			deleteSecuIDJB_Click(null, null);
		}

		private void secuIDSelectAllMI_Click(object sender, EventArgs e)
		{
			this.SecuIDListView.SelectAll();
		}

		private void SecuIDListView_CanDrop(object sender, OlvDropEventArgs e)
		{
			if ((e.DataObject != null) && (e.DataObject is DataObject)
					&& ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
			{
				// The data from the drag source is in the correct format. Enable dropping by setting the
				// effect parameter to something other than DragDropEffects.None
				e.Effect = DragDropEffects.Move;

				// Set the text that will be displayed during the drag. Setting this in the CanDrop event
				// allows the user to drop onto something to see what will happen.
				System.Collections.Specialized.StringCollection fileCollection = ((DataObject)e.DataObject).GetFileDropList();
				string showInfo = "";

				// The drag hint lists at most three paths, then "..."; five files give three lines
				// plus "...", while exactly three files give no ellipsis because the loop ends
				// first.
				int i = 0;
				foreach (String file in fileCollection)
				{
					if (i < 3)
					{
						showInfo = showInfo + file.ToString() + "\n";
						i++;
					}
					else
					{
						showInfo += "...\n";
						break;
					}

				}
				e.InfoMessage = showInfo;
			}
			else
			{
				// The data is not in a format that we know what to do with, so don't let it be dropped here.
				e.Effect = DragDropEffects.None;
			}
		}

		private void SecuIDListView_Dropped(object sender, OlvDropEventArgs e)
		{
			// Make sure that the data dropped on us is in the right format
			if ((e.DataObject != null) && (e.DataObject is DataObject)
					&& ((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
			{
				// The same format check as CanDrop is repeated, since Dropped receives the data on
				// its own.
				new FileSelectCtrl(this, (String[])((DataObject)e.DataObject).GetData(DataFormats.FileDrop, false), this.SecuIDListView).addSelectFileUI();
			}
		}

		private void SecuIDListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				deleteSecuIDJB_Click(sender, null);
			}
		}

		private void SecuIDListView_EnabledChanged(object sender, EventArgs e)
		{
			// The empty-list hint shows only while the list is usable; its Enabled follows
			// secuIDGroup, which isHandleSecuID drives.
			if (this.SecuIDListView.Enabled)
			{
				this.SecuIDListView.EmptyListMsg = this.dsLib.getResString("InfoMsg_ExchangeForm_Msg12");
			}
			else
			{
				this.SecuIDListView.EmptyListMsg = "";
			}

		}

		private void isSetPassword_CheckedChanged(object sender, EventArgs e)
		{
			this.setPasswordTA.Enabled = this.isSetPassword.Checked;
		}

		private void isSetMac_CheckedChanged(object sender, EventArgs e)
		{
			this.setMacTA.Enabled = this.isSetMac.Checked;
		}

		private void ExchangeLimitPanel_Load(object sender, EventArgs e)
		{
			// Load runs on the thread that owns the control, which changeLanguage later retargets.
			this.ownerThread = Thread.CurrentThread;
		}

		public DSFormLib getDSLib()
		{
			return this.dsLib;
		}

		public Form getOwnerForm()
		{
			return this.owner.getOwnerForm();
		}

		public void addRange(List<IData> range)
		{
			this.dataModel.secuFileList.AddRange(range);
		}

		public void buildList(bool isTrue)
		{
			// do nothing
		}

		public IData createDataInstance(string filename)
		{
			return new SecuIDFile(this.dsLib, this.owner, filename);
		}

		/// <summary>
		/// Returns true to reject a file: a duplicate full path, a missing file, a name not ending
		/// in ".key" compared case-insensitively (so "A.KEY" passes), or no readable security ID;
		/// false accepts it.
		/// </summary>
		public bool checkIsInFileList(IData data, WaitingCancelForm wf)
		{
			SecuIDFile f = data as SecuIDFile;

			foreach (IData d in this.dataModel.secuFileList)
			{
				if (d.fileInfo.FullName.Equals(f.fileInfo.FullName))
				{
					return true;
				}
			}

			if (!f.fileInfo.Exists)
			{
				return true;
			}

			if (!f.fileInfo.FullName.ToLower().EndsWith(".key"))
			{
				return true;
			}

			if (f.getSecuID() == null)
			{
				return true;
			}

			return false;
		}

		public void ownerDoing()
		{
			// do nothing
		}
		
		/// <summary>
		/// Removes every ';' and '|' from the password, shows a tip, and moves the caret back by
		/// the number removed; typing "ab;c" with the caret at 4 leaves "abc" and caret 3.
		/// </summary>
		private void setPasswordTA_TextChanged(object sender, EventArgs e)
		{
			int selLength = this.setPasswordTA.SelectionStart;
			int deleteLength = 0;
			bool isNeedToChange = false;

			int index = -1;
			string newStr = this.setPasswordTA.Text;
			while ((index = newStr.IndexOf(';')) != -1)
			{
				newStr = newStr.Remove(index, 1);
				isNeedToChange = true;
				deleteLength++;
			}

			while ((index = newStr.IndexOf('|')) != -1)
			{
				newStr = newStr.Remove(index, 1);
				isNeedToChange = true;
				deleteLength++;
			}

			if (isNeedToChange)
			{
				this.validateTip.Show(dsLib.getResString("Validate_Toolip_Msg2"), setPasswordTA, 60, -50, 5000);
				// Setting Text raises this handler again, but the new string has no banned
				// characters, so the second pass changes nothing.
				this.setPasswordTA.Text = newStr;

				this.setPasswordTA.SelectionStart = selLength - deleteLength;
				this.setPasswordTA.ScrollToCaret();
			}
		}

		private void isSetTemplate_CheckedChanged(object sender, EventArgs e)
		{
			this.setTempalteTA.Enabled = isSetTemplate.Checked;
		}

	}
}
