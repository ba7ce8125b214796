/*
 * Runs a dialog that gathers files on its first tab and a list of roles on its second, then hands
 * the work to an AuthorizeCtrl. Files reach the controller's authorizeList through the
 * IFileSelectOwner callbacks that FileSelectPanel invokes. Roles reach authorizeDM from RolePanel
 * events, drag and drop, dropped files and saved templates, and every change resets
 * objectListView1 from authorizeDM.authorizeList. The constructor must be followed by
 * initAuthorizeForm and setAuthorizeCtrl before the form is used. OK validates, asks for
 * confirmation and starts the controller's work on a new thread, while ownerDoing runs the same
 * work synchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.common.ctrl;

using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib.form.authorize
{
	public class AuthorizeForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel, IDstPathPanel
	{
		/// <summary>
		/// Holds the roles shown in objectListView1. It is created in initAuthorizeForm, so it is
		/// null until that call.
		/// </summary>
		private AuthorizeDataModel authorizeDM;

		private DSFormLib dsLib;

		/// <summary>
		/// Captured in the Load handler. Until then, changeLanguage leaves thread cultures
		/// untouched.
		/// </summary>
		private Thread ownerThread;

		/// <summary>
		/// Dereferenced without null checks by the file callbacks, validation, closing and OK, so
		/// setAuthorizeCtrl must run before any of them.
		/// </summary>
		private AuthorizeCtrl authorizeCtrl;

		private IContainer components;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private TabPage tabPage2;

		public Button cancelJB;

		public Button okJB;

		private GroupBox groupBox2;

		private GroupBox groupBox1;

		private SplitContainer splitContainer1;

		private GroupBox groupBox3;

		private RolePanel rolePanel1;

		private GroupBox groupBox4;

		private ObjectListView objectListView1;

		public OLVColumn nameCol;

		public OLVColumn idCol;

		public OLVColumn pathCol1;
		private OLVColumn noCol;

		public ImageList imageList1;

		public ToolStripMenuItem newTemplateMI;

		public ToolStripMenuItem saveTemplateMI;

		public ToolStripMenuItem delTemplateMI;

		public ContextMenuStrip contextMenuStrip1;

		/// <summary>
		/// True from disableDecryptButton until enableDecryptButton; while set, Escape does not
		/// close the form.
		/// </summary>
		private bool isInActionTime;

		/// <summary>
		/// Read by the FormClosing handler. True means ask the user before closing while the
		/// controller still has a job, and each Close overload sets it first.
		/// </summary>
		private bool isConfirmClose = true;

		private ContextMenuStrip contextMenuStrip2;

		public ToolStripMenuItem removeMI;

		public com.lanmeno.dslib.form.common.FileSelectPanel fileSelectPanel1;

		public com.lanmeno.dslib.form.common.DstPathPanel dstPathPanel1;

		private Panel panel1;

		private Button settingJB;

		private ComboBox comboBox1;

		private Label label1;

		private Panel panel2;

		private Panel panel3;

		public AuthorizeDataModel getAuthorizeDM()
		{
			return this.authorizeDM;
		}

		public AuthorizeForm()
		{
			this.InitializeComponent();

			HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

		/// <summary>
		/// Order matters here: authorizeDM must exist before loadRoleTemplate fills comboBox1, and
		/// both panels need dsLib before they are shown.
		/// </summary>
		public void initAuthorizeForm(DSFormLib lib)
		{
			this.dsLib = lib;

			this.TopMost = this.dsLib.getFormOwner().isAlwaysOnTop();

			this.authorizeDM = new AuthorizeDataModel(this.dsLib);

			this.objectListView1.SmallImageList = this.imageList1;

			this.objectListView1.LargeImageList = this.imageList1;

			// Picks each role's icon by indexing imageList1 with the role's type.
			this.nameCol.ImageGetter = delegate(object x)
            {
				RoleData roleData = x as RoleData;

				return this.imageList1.Images[roleData.type];
			};

			this.objectListView1.RowFormatter = delegate(OLVListItem item)
            {
			};

			// The four RolePanel gestures all add roles through authorizeDM.addSelectNode and then
			// refresh the list.
			this.rolePanel1.DoubleClickNode += OnOrgTreeViewDoubleClick;
            this.rolePanel1.DoubleClickRow += OnSearchListViewDoubleClick;
			this.rolePanel1.SelectListItem += OnSearchListViewSelectItem;
			this.rolePanel1.SelectTreeNode += OnOrgTreeViewSelectNode;

			this.fileSelectPanel1.initFileSelectPanel(this.dsLib, this);

			this.dstPathPanel1.initPanel(this.dsLib, this);

			this.rolePanel1.initRolePanel(this.dsLib, HighDpiHelper.GetDpiScale(this));

			// The first item is a RoleTemplateItem built from lib alone and stays at index 0. The
			// selection handler and the settings menu treat index 0 as no template, and
			// loadRoleTemplate appends the saved templates after it.
			this.comboBox1.Items.Add(new RoleTemplateItem(lib));
			this.comboBox1.DisplayMember = "DisplayText";
			this.comboBox1.ValueMember = "Value";

			authorizeDM.loadRoleTemplate(this.comboBox1);
			// This raises SelectedIndexChanged, which returns at once for index 0, so the empty
			// role list is kept.
			this.comboBox1.SelectedIndex = 0;

			this.dsLib.RTLComponent(this);
		}

		void ILanguageForm.changeLanguage(CultureInfo info)
		{
			// ApplyResources without a culture argument reads the current UI culture, so the
			// culture is switched before resources are reapplied.
			if (this.ownerThread != null)
			{
				this.ownerThread.CurrentCulture = info;
				this.ownerThread.CurrentUICulture = info;
			}

			ComponentResourceManager resources = new ComponentResourceManager(typeof(AuthorizeForm));

			resources.ApplyResources(this, "$this");

			this.dsLib.ApplyResouce(this, resources);
			this.dsLib.ApplyResouce(this.components, resources);

			this.fileSelectPanel1.changeLanguage(info);

			this.dstPathPanel1.changeLanguage(info);

			this.rolePanel1.changeLanguage(info);

			// The column headers are reapplied one by one and the list rebuilt so the new header
			// text appears.
			resources.ApplyResources(this.nameCol, "nameCol");
			resources.ApplyResources(this.idCol, "idCol");
			resources.ApplyResources(this.pathCol1, "pathCol1");

			this.objectListView1.BuildList(true);

			this.dsLib.RTLComponent(this);
		}

		public void setVisible(bool isVisible)
		{
			this.Visible = isVisible;
		}

		public void setAuthorizeCtrl(AuthorizeCtrl dc)
		{
			this.authorizeCtrl = dc;
		}

		/// <summary>
		/// Disables OK, Cancel and the window's close button by handle, so the form cannot be
		/// dismissed during the action.
		/// </summary>
		public void disableDecryptButton()
		{
			this.isInActionTime = true;

			this.okJB.Enabled = false;

			this.cancelJB.Enabled = false;

			this.dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
		}

		public void enableDecryptButton()
		{
			this.okJB.Enabled = true;
			this.cancelJB.Enabled = true;

			this.dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());

			this.isInActionTime = false;
		}

		/// <summary>
		/// These four return the resource key itself, not the looked-up text;
		/// getMsg_InfoMsg_EncryptForm_Msg9 below resolves through getResString instead.
		/// </summary>
		public string getMsg_InfoMsg_EncryptForm_Msg4()
		{
			return "InfoMsg_EncryptForm_Msg4";
		}

		public string getMsg_InfoMsg_EncryptForm_Msg5()
		{
			return "InfoMsg_EncryptForm_Msg5";
		}

		public string getMsg_InfoMsg_EncryptForm_Msg2()
		{
			return "InfoMsg_EncryptForm_Msg2";
		}

		public string getMsg_InfoMsg_EncryptForm_Msg3()
		{
			return "InfoMsg_EncryptForm_Msg3";
		}

		public string getFormName()
		{
			return base.Name;
		}

		public IFileSelectOwner getIFileSelectOwner()
		{
			return this;
		}

		/// <summary>
		/// Returns the controller's list itself, so the file panel and this form share one
		/// collection.
		/// </summary>
		public List<IData> getFileList()
		{
			return this.authorizeCtrl.authorizeList;
		}

		public int getEncryptedFileType(string filename)
		{
			return this.authorizeCtrl.authorizeOwner.getEncryptedFileType(filename);
		}

		public string getFileSubIconByEncryptedFileType(string fullname)
		{
			return this.authorizeCtrl.authorizeOwner.getFileSubIconByEncryptedFileType(fullname);
		}

		public string getMsg_InfoMsg_EncryptForm_Msg9()
		{
			return this.dsLib.getResString("InfoMsg_EncryptForm_Msg9");
		}

		public DSFormLib getDSLib()
		{
			return this.dsLib;
		}

        /// <summary>
        /// Synchronous path: validates, then runs the controller's authorization on the calling
        /// thread. On success, Close() closes without asking. If validation or the work fails, the
        /// buttons disabled by addSelectFile_OwnerDoing are enabled again.
        /// </summary>
        public void ownerDoing()
        {
            if (checkDecryptJB() && authorizeCtrl.online_authorizeDo_authorize())
            {
				Close();
            }
            else
            {
				enableDecryptButton();
            }
        }

		Form IFileSelectOwner.getOwnerForm()
		{
			return this;
		}

		/// <summary>
		/// Every item is cast before anything is added, so a non-AuthorizeFile item throws
		/// InvalidCastException and leaves authorizeList unchanged.
		/// </summary>
		void IFileSelectOwner.addRange(List<IData> range)
		{
			List<IData> list = new List<IData>();

			foreach (IData d in range)
			{
				list.Add((AuthorizeFile)d);
			}

			this.authorizeCtrl.authorizeList.AddRange(list);
		}

		/// <summary>
		/// The argument is ignored; the shared list is simply reassigned as the view's objects.
		/// </summary>
		void IFileSelectOwner.buildList(bool isTrue)
		{
			this.fileSelectPanel1.fileListView.Objects = this.authorizeCtrl.authorizeList;
		}

		IData IFileSelectOwner.createDataInstance(string filename)
		{
			return new AuthorizeFile(this.dsLib, this.authorizeCtrl.authorizeOwner, filename);
		}

		/// <summary>
		/// True means the file is skipped. That happens when its exact full path is already listed
		/// (case-sensitive Equals), when the path has a "\.wnjbk\" folder segment (e.g.
		/// C:\a\.wnjbk\b.doc), or when the owner filters it.
		/// </summary>
		bool IFileSelectOwner.checkIsInFileList(IData data, WaitingCancelForm wf)
		{
			AuthorizeFile authorizeFile = (AuthorizeFile)data;
			foreach (IData d in this.authorizeCtrl.authorizeList)
			{
				if (((AuthorizeFile)d).fileInfo.FullName.Equals(authorizeFile.fileInfo.FullName))
				{
					return true;
				}
			}

			if (authorizeFile.fileInfo.FullName.IndexOf("\\.wnjbk\\") >= 0)
			{
				return true;
			}

			if (this.authorizeCtrl.authorizeOwner.isFilterData(data))
			{
				return true;
			}

			return false;
		}

		public void OnOrgTreeViewDoubleClick(OrgTreeNode otNode)
		{
			// A node that yields no RoleData is ignored silently.
			RoleData roleData = otNode.createAuthorizeRoleData();
			if (roleData == null)
			{
				return;
			}

			// addSelectNode returns null when it refuses the role, and the else path shows
			// AuthorizeForm_Msg1 formatted with 32. On success the list is rebuilt, and the new
			// row is selected, focused and scrolled into view.
			roleData = this.authorizeDM.addSelectNode(roleData);
			if (roleData != null)
			{
				this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

				this.objectListView1.BuildList(true);

				this.objectListView1.SelectObject(roleData);

				this.objectListView1.Select();

				this.objectListView1.EnsureModelVisible(roleData);
				return;
			}

			string msg = string.Format(this.dsLib.getResString("AuthorizeForm_Msg1"), 32);
			this.dsLib.showSystemMsgBox(msg);
		}

		public void OnSearchListViewDoubleClick(RoleData dataRow)
		{
			RoleData roleData = this.authorizeDM.addSelectNode(dataRow);
			if (roleData != null)
			{
				this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

				this.objectListView1.BuildList(true);

				this.objectListView1.SelectObject(roleData);

				this.objectListView1.Select();

				this.objectListView1.EnsureModelVisible(roleData);
				return;
			}

			string msg = string.Format(this.dsLib.getResString("AuthorizeForm_Msg1"), 32);
			this.dsLib.showSystemMsgBox(msg);
		}

		/// <summary>
		/// The list overload returns the rows it added. That list may be empty, so
		/// EnsureModelVisible is guarded by the count check.
		/// </summary>
		public void OnSearchListViewSelectItem(IList list)
        {
			List<RoleData> roleData = this.authorizeDM.addSelectNode(list);
			if (roleData == null)
			{
				string msg = string.Format(this.dsLib.getResString("AuthorizeForm_Msg1"), 32);
				this.dsLib.showSystemMsgBox(msg);
				return;
			}

			this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

			this.objectListView1.BuildList(true);

			this.objectListView1.SelectObjects(roleData);

			this.objectListView1.Select();

			if (roleData.Count != 0)
			{
				this.objectListView1.EnsureModelVisible(roleData[0]);
			}
		}

		public void OnOrgTreeViewSelectNode(IList list)
		{
			List<RoleData> roleData = this.authorizeDM.addSelectNode(list);
			if (roleData == null)
			{
				string msg = string.Format(this.dsLib.getResString("AuthorizeForm_Msg1"), 32);
				this.dsLib.showSystemMsgBox(msg);
				return;
			}

			this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

			this.objectListView1.BuildList(true);

			this.objectListView1.SelectObjects(roleData);

			this.objectListView1.Select();

			if (roleData.Count != 0)
			{
				this.objectListView1.EnsureModelVisible(roleData[0]);
			}
		}

		/// <summary>
		/// Builds the label used in the drag hint; objects of any other type contribute an empty
		/// line.
		/// </summary>
		protected string getShowStr(object obj)
		{
			if (obj is OrgTreeNode)
			{
				return (obj as OrgTreeNode).name;
			}
			if (obj is RoleData)
			{
				return (obj as RoleData).name;
			}
			return "";
		}

		private void canDrop_RolePanel(object sender, OlvDropEventArgs e)
		{
			try
			{
				// The payload is read under its first format and must be an IList. Any failure
				// here, such as no formats or a null list, lands in the catch and refuses the
				// drop.
				IList list = (e.DataObject as DataObject).GetData((e.DataObject as DataObject).GetFormats()[0]) as IList;
				e.Effect = DragDropEffects.Copy;
				string hint = "";
				int count = 0;
				// Shows at most three names. With five items the hint is three names and then
				// "...". With exactly three items there is no "...", because the loop ends before
				// count reaches 3 again.
				foreach (object obj in list)
				{
					if (count < 3)
					{
						hint = hint + this.getShowStr(obj) + "\n";
					}
					else
					{
						hint += "...\n";
						break;
					}
					count++;
				}

				e.InfoMessage = hint;
			}
			catch (Exception)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
		}

		/// <summary>
		/// Accepts exactly one path that File.Exists confirms, so two files or a folder are
		/// refused.
		/// </summary>
		private void canDrop_File(object sender, OlvDropEventArgs e)
		{
			StringCollection stringCollection = ((DataObject)e.DataObject).GetFileDropList();
			if (stringCollection.Count != 1)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			if (!File.Exists(stringCollection[0]))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Copy;
		}

		/// <summary>
		/// File drops go to the file handlers, any other DataObject payload to the role handlers,
		/// and anything else is refused.
		/// </summary>
		private void objectListView1_CanDrop(object sender, OlvDropEventArgs e)
		{
			if (e.DataObject != null && e.DataObject is DataObject)
			{
				if (((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
				{
					this.canDrop_File(sender, e);
					return;
				}
				this.canDrop_RolePanel(sender, e);
				return;
			}
			e.Effect = DragDropEffects.None;
		}

		private void dropped_RolePanel(object sender, OlvDropEventArgs e)
		{
			try
			{
				// Same steps as the select handlers. Any exception, including indexing an empty
				// result at roleData[0] after the rebuild, ends the handler without a message.
				IList list = (e.DataObject as DataObject).GetData((e.DataObject as DataObject).GetFormats()[0]) as IList;
				List<RoleData> roleData = this.authorizeDM.addSelectNode(list);
				if (roleData == null)
				{
					string msg = string.Format(this.dsLib.getResString("AuthorizeForm_Msg1"), 32);
					this.dsLib.showSystemMsgBox(msg);
					return;
				}

				this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

				this.objectListView1.BuildList(true);

				this.objectListView1.SelectObjects(roleData);

				this.objectListView1.Select();

				this.objectListView1.EnsureModelVisible(roleData[0]);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Replaces the whole selection with the roles for the given IDs; a null or empty array
		/// just clears it.
		/// </summary>
		protected void setRoleList(int[] roleAry)
        {
			try
			{
				if (roleAry == null || roleAry.Length == 0)
				{
					this.authorizeDM.cleanRow();

					this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

					this.objectListView1.BuildList(true);
					return;
				}

				this.authorizeDM.cleanRow();

				// IDs that rolePanel1 cannot resolve are skipped, and refusals from addSelectNode
				// are ignored. For example, [3, 7] with 7 unknown leaves only role 3.
				foreach (int roleID in roleAry)
				{
					RoleData roleData = this.rolePanel1.getRoleDataByRoleID(roleID);
					if (roleData != null)
					{
						this.authorizeDM.addSelectNode(roleData);
					}
				}

				this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

				this.objectListView1.BuildList(true);

			}
			catch (Exception e)
			{
				this.dsLib.logException(e);
			}

		}

		/// <summary>
		/// Reads the role IDs the owner reports for the single dropped file and shows exactly those
		/// roles.
		/// </summary>
		private void dropped_File(object sender, OlvDropEventArgs e)
		{
			try
			{
				string[] files = (string[])((DataObject)e.DataObject).GetData(DataFormats.FileDrop, false);

				if (files == null || files.Length != 1)
				{
					return;
				}

                string filepath = files[0];

				int[] roleIDAry = authorizeCtrl.authorizeOwner.getFileRoleList(filepath);

				setRoleList(roleIDAry);

            }
            catch (Exception e2)
			{
				this.dsLib.logException(e2);
			}
		}

		private void objectListView1_Dropped(object sender, OlvDropEventArgs e)
		{
			if (e.DataObject != null && e.DataObject is DataObject)
			{
				if (((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
				{
					this.dropped_File(sender, e);
					return;
				}
				this.dropped_RolePanel(sender, e);
			}
		}

		/// <summary>
		/// Removes the double-clicked (selected) role and rebuilds the list.
		/// </summary>
		private void objectListView1_DoubleClick(object sender, EventArgs e)
		{
			this.authorizeDM.removeRow(this.objectListView1.SelectedObject as RoleData);

			this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

			this.objectListView1.BuildList(true);
		}

		/// <summary>
		/// Delete removes all selected rows, the same as removeMI.
		/// </summary>
		private void objectListView1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				this.authorizeDM.removeRows(this.objectListView1.SelectedObjects);

				this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

				this.objectListView1.BuildList(true);
			}
		}

		private void removeMI_Click(object sender, EventArgs e)
		{
			this.authorizeDM.removeRows(this.objectListView1.SelectedObjects);

			this.objectListView1.SetObjects(this.authorizeDM.authorizeList);

			this.objectListView1.BuildList(true);
		}

		private void closeJB_Click(object sender, EventArgs e)
		{
			Close(true);
		}

		/// <summary>
		/// Brings the first tab forward before checking, so the fields being validated are on
		/// screen. The destination path is checked first, then a non-empty file list
		/// (AuthorizeForm_Msg3); roles are not checked here.
		/// </summary>
		private bool checkDecryptJB()
		{
			this.tabControl1.SelectTab(this.tabPage1);

			if (!this.dstPathPanel1.checkDecryptJB())
			{
				return false;
			}

			if (this.authorizeCtrl.authorizeList.Count == 0)
			{
				this.dsLib.showSystemMsgBox(this, this.dsLib.getResString("AuthorizeForm_Msg3"));
				return false;
			}
			return true;
		}

        /// <summary>
        /// After the user confirms AuthorizeForm_Msg5, the work runs on a thread from
        /// dsLib.newThread. The thread is started and not awaited, so the form stays open.
        /// </summary>
        private void decryptJB_Click(object sender, EventArgs e)
        {
            if (this.checkDecryptJB())
            {
				if (this.dsLib.showSystemCheckMsgBox(this, this.dsLib.getResString("AuthorizeForm_Msg5")))
				{
					Thread th = this.dsLib.newThread(authorizeCtrl.online_authorizeDo_authorize_Void);

					th.Start();
				}
			}
        }

        public void addSelectFile(string[] files)
		{
			this.fileSelectPanel1.addSelectFile(files);
		}

		/// <summary>
		/// Buttons stay disabled until enableDecryptButton runs, as ownerDoing does when it does
		/// not close.
		/// </summary>
		public void addSelectFile_OwnerDoing(string[] files)
        {
			this.disableDecryptButton();

			this.addSelectFile(files);
		}

		/// <summary>
		/// Registers for language changes; FormClosed unregisters the form.
		/// </summary>
		private void DecryptForm_Load(object sender, EventArgs e)
		{
			this.ownerThread = Thread.CurrentThread;
			this.dsLib.putToLangUIList(this);
		}

		/// <summary>
		/// Clears the controller's back-reference to this form. It then saves the file list view
		/// state to a user config file named from the form's Name plus ".state", truncating an
		/// existing file or creating a new one; errors are only logged.
		/// </summary>
		private void DecryptForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.dsLib.removeFromLangUIList(this);

			this.authorizeCtrl.authorizeForm = null;

			try
			{
				byte[] ary = this.fileSelectPanel1.fileListView.SaveState();

				string path = this.dsLib.getFormOwner().getUserConfigPath(this.Name + ".state");

				FileStream fs = null;
				if (File.Exists(path))
				{
					fs = new FileStream(path, FileMode.Truncate);
				}
				else
				{
					fs = new FileStream(path, FileMode.CreateNew);
				}

				fs.Write(ary, 0, ary.Length);
				fs.Flush();
				fs.Close();
			}
			catch (Exception x)
			{
                this.dsLib.logException(x);
			}
		}

		private void DecryptForm_Move(object sender, EventArgs e)
        {
		}

		/// <summary>
		/// KeyPreview is on, so the form sees Escape before its controls. Escape closes with
		/// confirmation unless an action is running.
		/// </summary>
		private void DecryptForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (!this.isInActionTime && e.KeyCode == Keys.Escape)
			{
				Close(true);
			}
		}

		/// <summary>
		/// Hides Form.Close with new, so calls made through a Form reference reach base.Close with
		/// isConfirmClose unchanged.
		/// </summary>
		public new void Close()
		{
			this.isConfirmClose = false;

			base.Close();
		}

		public void Close(bool iscc)
		{
			this.isConfirmClose = iscc;
			
			base.Close();
		}

		/// <summary>
		/// Close is cancelled only when confirmation is wanted, the controller has a job and the
		/// user declines. Short-circuiting means the dialog appears only when the first two
		/// conditions hold.
		/// </summary>
		private void DecryptForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            if (this.isConfirmClose &&
                this.authorizeCtrl.online_authorizeDo_hasJob() &&
                !this.dsLib.showSystemCheckMsgBox(this, this.dsLib.getResString("InfoMsg_EncryptForm_Msg1")))
			{
				e.Cancel = true;
			}
		}

		private void EncryptForm_Shown(object sender, EventArgs e)
        {
			this.dsLib.formShown(this);
		}

		/// <summary>
		/// The number column has no aspect. It shows the display position plus one, so the third
		/// visible row reads "3" whatever the sort order.
		/// </summary>
		private void objectListView1_FormatCell(object sender, FormatCellEventArgs e)
		{
			if (e.Column == this.noCol)
			{
				e.Item.Text = (e.RowIndex + 1) + "";
				e.Item.BackColor = Color.LightBlue;
			}
		}

		private void objectListView1_AfterSorting(object sender, AfterSortingEventArgs e)
		{
		}

		private void settingJB_Click(object sender, EventArgs e)
		{
			this.contextMenuStrip1.Show(Control.MousePosition);
		}

		/// <summary>
		/// Index 0 is the no-template entry and leaves the roles unchanged; any other entry
		/// replaces them with the template's role IDs.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (this.comboBox1.SelectedIndex == 0)
			{
				return;
			}

			RoleTemplateItem item = this.comboBox1.SelectedItem as RoleTemplateItem;

			int[] roleIDAry = item.roles;

			this.setRoleList(roleIDAry);
        }

		/// <summary>
		/// A null result means the prompt was cancelled and nothing is added. Otherwise the current
		/// role IDs are stored under the typed name, the new entry is selected, and all templates
		/// are saved.
		/// </summary>
		private void newTemplateMI_Click(object sender, EventArgs e)
        {
			string txt = this.dsLib.showConfirmTextBox(this.dsLib.getResString("AuthorizeForm_Msg2"), 20, new string[1] {"="});
			
			if(txt != null)
            {
				RoleTemplateItem templateItem = new RoleTemplateItem(this.dsLib);

				templateItem.name = txt;
				templateItem.roles = this.authorizeDM.getAuthorizeRoleIDAry();

				this.comboBox1.Items.Add(templateItem);

				this.comboBox1.SelectedIndex = this.comboBox1.Items.Count - 1;


				RoleTemplateItem.saveRoleTemplate(this.dsLib, this.comboBox1);
			}
		}


		/// <summary>
		/// Overwrites the selected template's roles with the current list. The Opening handler
		/// disables this item while index 0 is selected.
		/// </summary>
		private void saveTemplateMI_Click(object sender, EventArgs e)
        {
			RoleTemplateItem item = this.comboBox1.SelectedItem as RoleTemplateItem;

			item.roles = this.authorizeDM.getAuthorizeRoleIDAry();


			RoleTemplateItem.saveRoleTemplate(this.dsLib, this.comboBox1);
		}

		/// <summary>
		/// Removes the selected template, returns to index 0 and saves the remaining templates.
		/// </summary>
		private void delTemplateMI_Click(object sender, EventArgs e)
        {
			this.comboBox1.Items.RemoveAt(this.comboBox1.SelectedIndex);
			this.comboBox1.SelectedIndex = 0;


			RoleTemplateItem.saveRoleTemplate(this.dsLib, this.comboBox1);
		}

		/// <summary>
		/// Save and Delete apply only to real templates, so they are disabled for index 0.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
			if (this.comboBox1.SelectedIndex == 0)
			{
				this.delTemplateMI.Enabled = false;
				this.saveTemplateMI.Enabled = false;
			}
			else
			{
				this.delTemplateMI.Enabled = true;
				this.saveTemplateMI.Enabled = true;
			}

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
		/// Layout and text come from the form's resources; the event wiring below is what connects
		/// the handlers above. The image keys 0 to 2 set here are the icons the ImageGetter picks
		/// by role type.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizeForm));

			this.splitContainer1 = new System.Windows.Forms.SplitContainer();

			this.groupBox3 = new System.Windows.Forms.GroupBox();

			this.rolePanel1 = new RolePanel();

			this.groupBox4 = new System.Windows.Forms.GroupBox();

			this.panel3 = new System.Windows.Forms.Panel();

			this.objectListView1 = new BrightIdeasSoftware.ObjectListView();

			this.noCol = new BrightIdeasSoftware.OLVColumn();

			this.nameCol = new BrightIdeasSoftware.OLVColumn();

			this.idCol = new BrightIdeasSoftware.OLVColumn();

			this.pathCol1 = new BrightIdeasSoftware.OLVColumn();

			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);

			this.removeMI = new System.Windows.Forms.ToolStripMenuItem();

			this.panel1 = new System.Windows.Forms.Panel();

			this.panel2 = new System.Windows.Forms.Panel();

			this.comboBox1 = new System.Windows.Forms.ComboBox();

			this.settingJB = new System.Windows.Forms.Button();

			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);

			this.newTemplateMI = new System.Windows.Forms.ToolStripMenuItem();

			this.saveTemplateMI = new System.Windows.Forms.ToolStripMenuItem();

			this.delTemplateMI = new System.Windows.Forms.ToolStripMenuItem();

			this.label1 = new System.Windows.Forms.Label();

			this.tabControl1 = new System.Windows.Forms.TabControl();

			this.tabPage1 = new System.Windows.Forms.TabPage();

			this.groupBox2 = new System.Windows.Forms.GroupBox();

			this.dstPathPanel1 = new DstPathPanel();

			this.groupBox1 = new System.Windows.Forms.GroupBox();

			this.fileSelectPanel1 = new FileSelectPanel();

			this.tabPage2 = new System.Windows.Forms.TabPage();

			this.imageList1 = new System.Windows.Forms.ImageList(this.components);

			this.cancelJB = new System.Windows.Forms.Button();

			this.okJB = new System.Windows.Forms.Button();

			this.splitContainer1.Panel1.SuspendLayout();

			this.splitContainer1.Panel2.SuspendLayout();

			this.splitContainer1.SuspendLayout();

			this.groupBox3.SuspendLayout();

			this.groupBox4.SuspendLayout();

			this.panel3.SuspendLayout();

			((System.ComponentModel.ISupportInitialize)this.objectListView1).BeginInit();

			this.contextMenuStrip2.SuspendLayout();

			this.panel1.SuspendLayout();

			this.panel2.SuspendLayout();

			this.contextMenuStrip1.SuspendLayout();

			this.tabControl1.SuspendLayout();

			this.tabPage1.SuspendLayout();

			this.groupBox2.SuspendLayout();

			this.groupBox1.SuspendLayout();

			this.tabPage2.SuspendLayout();

			this.SuspendLayout();

			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";

			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.groupBox3);

			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.groupBox4);

			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.rolePanel1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;

			resources.ApplyResources(this.rolePanel1, "rolePanel1");
			this.rolePanel1.Name = "rolePanel1";

			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.panel3);
			this.groupBox4.Controls.Add(this.panel1);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;

			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.objectListView1);
			this.panel3.Name = "panel3";

			resources.ApplyResources(this.objectListView1, "objectListView1");
			this.objectListView1.AllColumns.Add(this.noCol);
			this.objectListView1.AllColumns.Add(this.nameCol);
			this.objectListView1.AllColumns.Add(this.idCol);
			this.objectListView1.AllColumns.Add(this.pathCol1);
			this.objectListView1.AlternateRowBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
			this.objectListView1.BackColor = System.Drawing.SystemColors.Info;
			this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
			{
				this.noCol,
				this.nameCol,
				this.idCol,
				this.pathCol1
			});
			this.objectListView1.ContextMenuStrip = this.contextMenuStrip2;
			this.objectListView1.FullRowSelect = true;
			this.objectListView1.IsSimpleDropSink = true;
			this.objectListView1.Name = "objectListView1";
			this.objectListView1.OverlayText.Text = resources.GetString("resource.Text");
			this.objectListView1.OwnerDraw = true;
			this.objectListView1.RowHeight = 17;
			this.objectListView1.ShowGroups = false;
			this.objectListView1.UseAlternatingBackColors = true;
			this.objectListView1.UseCellFormatEvents = true;
			this.objectListView1.UseCompatibleStateImageBehavior = false;
			this.objectListView1.UseOverlays = false;
			this.objectListView1.View = System.Windows.Forms.View.Details;
			this.objectListView1.AfterSorting += new System.EventHandler<BrightIdeasSoftware.AfterSortingEventArgs>(this.objectListView1_AfterSorting);
			this.objectListView1.CanDrop += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.objectListView1_CanDrop);
			this.objectListView1.Dropped += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.objectListView1_Dropped);
			this.objectListView1.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.objectListView1_FormatCell);
			this.objectListView1.DoubleClick += new System.EventHandler(this.objectListView1_DoubleClick);
			this.objectListView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.objectListView1_KeyDown);

			this.noCol.AspectName = "";

			resources.ApplyResources(this.noCol, "noCol");

			this.noCol.MaximumWidth = 30;
			this.noCol.MinimumWidth = 30;
			this.noCol.Sortable = false;

			this.nameCol.AspectName = "getName";

			resources.ApplyResources(this.nameCol, "nameCol");

			this.idCol.AspectName = "getID";

			resources.ApplyResources(this.idCol, "idCol");

			this.pathCol1.AspectName = "getPath";

			resources.ApplyResources(this.pathCol1, "pathCol1");

			resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");

			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.removeMI
			});
			this.contextMenuStrip2.Name = "contextMenuStrip2";

			resources.ApplyResources(this.removeMI, "removeMI");
			this.removeMI.Name = "removeMI";
			this.removeMI.Click += new System.EventHandler(this.removeMI_Click);

			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.settingJB);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Name = "panel1";

			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.comboBox1);
			this.panel2.Name = "panel2";

			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);

			resources.ApplyResources(this.settingJB, "settingJB");
			this.settingJB.ContextMenuStrip = this.contextMenuStrip1;
			this.settingJB.Image = global::DSLib.Properties.Resources._1374076553_cog_icon_2_48x48;
			this.settingJB.Name = "settingJB";
			this.settingJB.UseVisualStyleBackColor = true;
			this.settingJB.Click += new System.EventHandler(this.settingJB_Click);

			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.newTemplateMI,
				this.saveTemplateMI,
				this.delTemplateMI
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);

			resources.ApplyResources(this.newTemplateMI, "newTemplateMI");
			this.newTemplateMI.Name = "newTemplateMI";
			this.newTemplateMI.Click += new System.EventHandler(this.newTemplateMI_Click);

			resources.ApplyResources(this.saveTemplateMI, "saveTemplateMI");
			this.saveTemplateMI.Name = "saveTemplateMI";
			this.saveTemplateMI.Click += new System.EventHandler(this.saveTemplateMI_Click);

			resources.ApplyResources(this.delTemplateMI, "delTemplateMI");
			this.delTemplateMI.Name = "delTemplateMI";
			this.delTemplateMI.Click += new System.EventHandler(this.delTemplateMI_Click);

			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;

			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.groupBox2);
			this.tabPage1.Controls.Add(this.groupBox1);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.dstPathPanel1);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;

			resources.ApplyResources(this.dstPathPanel1, "dstPathPanel1");
			this.dstPathPanel1.Name = "dstPathPanel1";

			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.fileSelectPanel1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;

			resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
			this.fileSelectPanel1.Name = "fileSelectPanel1";

			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.splitContainer1);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;

			this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "base.gif");
			this.imageList1.Images.SetKeyName(1, "Doc_tree_ou.gif");
			this.imageList1.Images.SetKeyName(2, "Doc_tree_Users.gif");

			resources.ApplyResources(this.cancelJB, "cancelJB");
			this.cancelJB.Name = "cancelJB";
			this.cancelJB.UseVisualStyleBackColor = true;
			this.cancelJB.Click += new System.EventHandler(this.closeJB_Click);

			resources.ApplyResources(this.okJB, "okJB");
			this.okJB.Name = "okJB";
			this.okJB.UseVisualStyleBackColor = true;
			this.okJB.Click += new System.EventHandler(this.decryptJB_Click);

			resources.ApplyResources(this, "$this");

			this.AutoScaleMode = AutoScaleMode.Dpi;

			this.Controls.Add(this.cancelJB);
			this.Controls.Add(this.okJB);
			this.Controls.Add(this.tabControl1);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuthorizeForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DecryptForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DecryptForm_FormClosed);
			this.Load += new System.EventHandler(this.DecryptForm_Load);
			this.Shown += new System.EventHandler(this.EncryptForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DecryptForm_KeyDown);
			this.Move += new System.EventHandler(this.DecryptForm_Move);

			this.splitContainer1.Panel1.ResumeLayout(false);

			this.splitContainer1.Panel2.ResumeLayout(false);

			this.splitContainer1.ResumeLayout(false);

			this.groupBox3.ResumeLayout(false);

			this.groupBox4.ResumeLayout(false);

			this.panel3.ResumeLayout(false);

			((System.ComponentModel.ISupportInitialize)this.objectListView1).EndInit();

			this.contextMenuStrip2.ResumeLayout(false);

			this.panel1.ResumeLayout(false);

			this.panel1.PerformLayout();

			this.panel2.ResumeLayout(false);

			this.contextMenuStrip1.ResumeLayout(false);

			this.tabControl1.ResumeLayout(false);

			this.tabPage1.ResumeLayout(false);

			this.groupBox2.ResumeLayout(false);

			this.groupBox1.ResumeLayout(false);

			this.tabPage2.ResumeLayout(false);

			this.ResumeLayout(false);
		}
	}
}
