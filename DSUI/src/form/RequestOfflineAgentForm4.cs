/*
 * Collects a request to put another host's agent offline: a user looked up in an organisation
 * tree, one of that user's groups, a start and end time, a host name and host ID, and a reason.
 * Resolving the account through OrgTreeXML fills the group combo box and groupTable, and OkJBClick
 * later reads both. Text typed into the reason box, or a single file dropped on the box or the
 * form, is parsed by OfflineOtherContent, and fillContent copies its host, reason and dates into
 * the controls. OkJBClick checks the fields in a fixed order, stores the results in public fields,
 * hides the form and calls OfflineAgentCtrl to send the request. setOfflineAgentCtrl must run
 * before any account lookup, because it creates orgTreeXml.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSShared.com.lanmeno.dsclient.messages;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.common;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
	/// <summary>
	/// GUICtrl holds this form in its language list from Load until FormClosed, so changeLanguage
	/// can be called at any time while the form is open.
	/// </summary>
	public class RequestOfflineAgentForm4 : Form, ILanguageForm
	{
		private TextBox pastBox;
		/// <summary>
		/// Set in Load to the thread that runs the form. changeLanguage switches this thread's
		/// culture before it reloads resources.
		/// </summary>
		private Thread ownerThread = null;
		/// <summary>
		/// Null until setOfflineAgentCtrl runs. The account lookup and the Up and Down keys
		/// dereference it without a check.
		/// </summary>
		private OrgTreeXML orgTreeXml;
		private OfflineAgentCtrl oaCtrl;
		private bool isInCheckUser = false;
		/// <summary>
		/// Maps group id to group name for the groups of the last looked-up user. OkJBClick uses it
		/// to turn the selected id into groupName.
		/// </summary>
		private Hashtable groupTable = null;
		/// <summary>
		/// Bound to groupCB. Column "Name" holds the displayed "name(id)" text and column "Id"
		/// holds the value returned by SelectedValue.
		/// </summary>
		private DataTable list = null;
		/// <summary>
		/// This is the start of the day the form was created, not the time OK is pressed.
		/// </summary>
		public DateTime applyNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
		/// <summary>
		/// Set by OkJBClick only after both time checks pass, from the combined date and time
		/// values.
		/// </summary>
		public long startTimeLong;
		public long endTimeLong;
		
		private System.ComponentModel.IContainer components;
		private Label label15;
		public TextBox userAccountTF;
		private Label label16;
		public Button cancelJB;
		public ToolTip validateTip;
		public Button okJB;
		private Label label12;
		public TextBox hostNameTF;
		private Label label11;
		private Label label10;
		private GroupBox groupBox1;
		private Label label9;
		private Label label8;
		private Label label7;
		public Button checkUserJB;
		private Label label6;
		private Label label5;
		public DateTimePicker endTime;
		public DateTimePicker endDate;
		public DateTimePicker startTime;
		public DateTimePicker startDate;
		public ComboBox groupCB;
		public TextBox becauseTA;
		private Label label1;
		private Label label4;
		private Label label2;
		private Label label3;
		private Label label13;
		public TextBox hostIDTF;
		private Label label14;
		
		/// <summary>
		/// Results of OkJBClick. account holds the bare id recovered by getPatternAccount, not the
		/// "name(id)" text shown in the box.
		/// </summary>
		public string account = "";
		public string groupID = "";
		public string groupName = "";
		
		/// <summary>
		/// Starts true, so closing from the window frame goes through the discard prompt in
		/// FormClosing. The Close overloads set it before closing.
		/// </summary>
		private bool isConfirmClose = true;
		
		public RequestOfflineAgentForm4()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			this.InitializeComponent();
			pastBox = new TextBox();
			pastBox.Multiline = true;
			pastBox.Visible = false;
			GUICtrl.getInstance().RTLComponent(this);
		}
		
		void ILanguageForm.changeLanguage(CultureInfo info)
		{
			// ownerThread is recorded in Load. Before that, only the resources are reapplied and
			// the culture is left alone.
			if (this.ownerThread != null) {
				this.ownerThread.CurrentCulture = info;
				this.ownerThread.CurrentUICulture = info;
			}
		
			// The culture was set on the thread just above, so resources load for the new
			// language. The form's own "$this" entry is applied here, then GUICtrl applies the
			// same set to the controls and the component container.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequestOfflineAgentForm4));
			resources.ApplyResources(this, "$this");
			GUICtrl.getInstance().ApplyResouce(this, resources);
			GUICtrl.getInstance().ApplyResouce(this.components, resources);
			GUICtrl.getInstance().RTLComponent(this);
		}
		
		public void setVisible(bool isVisible)
		{
			this.Visible = isVisible;
		}
		
		public void setOfflineAgentCtrl(OfflineAgentCtrl c)
		{
			this.oaCtrl = c;
			// A new tree is built and loaded on every call, so setting the controller again
			// reloads the organisation data.
			orgTreeXml = new OrgTreeXML(GUICtrl.getInstance().dsFormLib);
			orgTreeXml.loadXML();
		}
		
		void RequestOfflineAgentForm_Shown(object sender, EventArgs e)
		{
			GUICtrl.getInstance().dsFormLib.formShown(this);
		}
		
		/// <summary>
		/// Keeps only the text between the last '(' and the last ')', so "Ann Lee(alee)" gives
		/// "alee". Text with no ')' or no '(' comes back unchanged.
		/// </summary>
		protected string getPatternAccount(string account)
		{
			int index = account.LastIndexOf(')');
			if (index != -1){
				int index2 = account.LastIndexOf('(');
				if (index2 != -1){
					account = account.Substring(index2 + 1, index - index2 - 1);
				}
			}
			return account;
		}
		
		void CheckUserJBClick(object sender, EventArgs e)
		{
			// CheckUserJBClick rewrites userAccountTF.Text, which fires UserAccountTFTextChanged.
			// This flag stops that handler from wiping the group list being built here.
			isInCheckUser = true;
			try{
				validateTip.Hide(userAccountTF);
				// Clearing the binding before any check means every early return below leaves no
				// group bound, which OkJBClick reports as a missing group.
				groupCB.DataSource = null;
				groupTable = new Hashtable();
				list = new DataTable();
				list.Columns.Add(new DataColumn("Name", typeof(string)));
				list.Columns.Add(new DataColumn("Id", typeof(string)));
				
				string account = userAccountTF.Text;
				if (account == string.Empty){
					string tipMsg = GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg1");
					validateTip.Show(tipMsg, userAccountTF, 0, -50, 5000);
					return;
				}
				account = getPatternAccount(account);
				
				// An exact account match is tried first, then a prefix match. The box is then
				// rewritten as "name(id)" so that later calls to getPatternAccount recover the id.
				UserNode user = orgTreeXml.getUserByAccount(account);
				if (user == null){
					user = orgTreeXml.getUserByStartWithAccount(account);
					if (user == null){
						string tipMsg = GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg2");
						validateTip.Show(tipMsg, userAccountTF, 0, -50, 5000);
						return;
					}
				}
				userAccountTF.Text = user.name + "(" + user.id + ")";
				// Groups are listed by the resolved user's id, not by the possibly partial text
				// the user typed.
				List<GroupNode> groupList = orgTreeXml.listGroupByUserAccount(user.id);
				// The group box's DataSource stays null here, and OkJBClick refuses to submit
				// while it is null.
				if (groupList.Count == 0){
					groupCB.DataSource = null;
					string tipMsg = GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg3");
					validateTip.Show(tipMsg, userAccountTF, 0, -50, 5000);
					return;
				}
				int index = 0;
				foreach(GroupNode g in groupList){
					// Each new row is filled by index, so the first group goes to row 0, the
					// second to row 1, and so on.
					list.Rows.Add(list.NewRow());
					list.Rows[index][0] = g.name + "(" + g.id + ")";
					list.Rows[index][1] = g.id;
					// Each group id must appear once in groupList, because Hashtable.Add throws on
					// a repeated key.
					groupTable.Add(g.id, g.name);
					index++;
				}
				// After binding, SelectedValue returns the Id column's string, which OkJBClick
				// casts to string and looks up in groupTable.
				groupCB.DataSource = list;
				groupCB.DisplayMember = "Name";
				groupCB.ValueMember = "Id";
			}finally{
				isInCheckUser = false;
			}
		}
		
		/// <summary>
		/// Validation stops at the first failure and shows a balloon tip on the offending control.
		/// The order is: account, group, start not before today, start before end, host name, host
		/// ID, host ID differing from this host, reason present, reason length.
		/// </summary>
		void OkJBClick(object sender, EventArgs e)
		{
			account = userAccountTF.Text;
			account = getPatternAccount(account);
			// getPatternAccount can return an empty string, for example "Ann()" gives "", which
			// this check rejects.
			if (account == null || account.Length == 0){
				string tipMsg = GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg4");
				validateTip.Show(tipMsg, userAccountTF, 0, -50, 5000);
				return;
			}
			if (groupCB.DataSource == null){
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"), groupCB, 0, -50, 5000);
				return;
			}
			
			// groupCB is a drop-down list bound to list, so the selected value is one of the ids
			// that CheckUserJBClick added to groupTable.
			groupID = (string)groupCB.SelectedValue;
			groupName = (string)groupTable[groupID];
			
			// The date comes from the date picker and the time of day from the time picker. Both
			// ends get the same millisecond, so it has no effect on the comparisons below.
			DateTime startTime = new DateTime(this.startDate.Value.Year, this.startDate.Value.Month, this.startDate.Value.Day, this.startTime.Value.Hour, 
			                                  this.startTime.Value.Minute, this.startTime.Value.Second, 1);
			DateTime endTime = new DateTime(this.endDate.Value.Year, this.endDate.Value.Month, this.endDate.Value.Day, this.endTime.Value.Hour,
			                                this.endTime.Value.Minute, this.endTime.Value.Second, 1);
			// applyNow is midnight on the day the form was created. A start earlier that same day
			// still passes, and only earlier days are rejected.
			if (startTime.Ticks < applyNow.Ticks){
				// The resource text receives a newline as argument 0 and the rejected midnight
				// boundary as argument 1.
				string tipMsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg6"), "\n", applyNow.ToString());
				validateTip.Show(tipMsg, startDate, 0, -65, 5000);
				return;
			}
			// The window must be non-empty: a start equal to the end (for example 10:00 to 10:00
			// on one day) is rejected.
			if (startTime.Ticks >= endTime.Ticks)
			{
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg2"), startDate, 0, -65, 5000);
				return;
			}
			// These are computed before the host and reason checks. A later failure therefore
			// leaves them set to the values from this attempt.
			startTimeLong = GUtilCtrl.getInstance().convertToCLongTime(startTime);
			endTimeLong = GUtilCtrl.getInstance().convertToCLongTime(endTime);
			
			// Whitespace-only host names and host IDs count as empty because both are trimmed
			// before the length test.
			if (hostNameTF.Text.Trim().Length == 0){
				hostNameTF.Focus();
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg7"), hostNameTF, 0, -50, 5000);
				return;
			}
			
			if (hostIDTF.Text.Trim().Length == 0){
				hostIDTF.Focus();
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg10"), hostIDTF, 0, -50, 5000);
				return;
			}
			
			// The request must name a host other than the one this client runs on.
			if (hostIDTF.Text.Trim() == GUICtrl.getInstance().dsSettingCtrl.getHostGUID()){
				hostIDTF.Focus();
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg11"), hostIDTF, 0, -50, 5000);
				return;
			}
			
			if (becauseTA.Text.Trim().Length == 0)
			{
				becauseTA.Focus();
				validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg3"), becauseTA, 60, -50, 5000);
				return;
			}
			// The limit counts the untrimmed text, including surrounding whitespace.
			if (becauseTA.Text.Length > 1000)
			{
				becauseTA.Focus();
				string fillTip = string.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length);
				validateTip.Show(fillTip, becauseTA, 60, -50, 5000);
				return;
			}
			// Nothing is sent unless the user accepts this confirmation. Declining leaves the form
			// open with its fields intact.
			string confirmMsg = GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg4");
			if (GUICtrl.getInstance().showSystemCheckMsgBox(confirmMsg)){
				// Hide, not Close, so the form and its public fields stay alive while the request
				// is sent.
				Hide();
				oaCtrl.online_requestOfflineOther_Do();
			}
			
		}
		
		void CancelJBClick(object sender, EventArgs e)
		{
			// Passing true keeps the discard prompt, so a typed reason is not lost without asking.
			Close(true);
		}
		
		void BecauseTAKeyDown(object sender, KeyEventArgs e)
		{
			validateTip.Hide(becauseTA);
		}
		
		void StartDateMouseEnter(object sender, EventArgs e)
		{
			validateTip.Hide(startDate);
		}
		
		void GroupCBMouseEnter(object sender, EventArgs e)
		{
			validateTip.Hide(groupCB);
		}
		
		void RequestOfflineAgentFormLoad(object sender, EventArgs e)
		{
			// Load runs on the form's own thread, which is the thread changeLanguage must change.
			this.ownerThread = Thread.CurrentThread;
			GUICtrl.getInstance().putToLangUIList(this);
		}
		
		void RequestOfflineAgentFormFormClosed(object sender, FormClosedEventArgs e)
		{
			// Registration and removal pair with putToLangUIList in Load, so a closed form no
			// longer receives language changes.
			GUICtrl.getInstance().removeFromLangUIList(this);
			// Drops the shared reference held by GUICtrl now that this form is closed.
			GUICtrl.getInstance().requestOAForm4 = null;
		}
		
		void RequestOfflineAgentFormKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape){
				// Escape behaves like Cancel and also goes through the discard prompt.
				Close(true);
			}
		}
		
		void StartDateDropDown(object sender, EventArgs e)
		{
			validateTip.Hide(this);
		}
		
		void EndDateDropDown(object sender, EventArgs e)
		{
			validateTip.Hide(this);
		}
		
		void StartTimeValueChanged(object sender, EventArgs e)
		{
			validateTip.Hide(this);
		}
		
		void EndTimeValueChanged(object sender, EventArgs e)
		{
			validateTip.Hide(this);
		}
		
		/// <summary>
		/// These methods hide Form.Close rather than override it. A call through a Form reference
		/// reaches base Close and leaves isConfirmClose unchanged. The parameterless Close skips
		/// the discard prompt.
		/// </summary>
		public void Close()
		{
			// Closing from code with the parameterless overload skips the prompt even when a
			// reason has been typed.
			this.isConfirmClose = false;
			base.Close();
		}
		
		public void Close(bool iscc)
		{
			this.isConfirmClose = iscc;
			base.Close();
		}
		
		void RequestOfflineAgentFormFormClosing(object sender, FormClosingEventArgs e)
		{
			// A close started with isConfirmClose false always proceeds.
			if (!this.isConfirmClose)
				return;
			// The discard prompt appears only when a reason has been typed. Refusing it cancels
			// the close.
			if (becauseTA.Text.Length != 0 && !GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg5")))
				e.Cancel = true;
		}
		
		/// <summary>
		/// Returns true whenever no exception occurs. An out-of-range date only shows a message
		/// box, and the method still returns true. Any exception is logged and gives false.
		/// </summary>
		protected bool fillContent(OfflineOtherContent ooContent)
		{
			
			try{
				// Used only to format dates in the out-of-range messages.
				string dtFormat = "yyyy/MM/dd";
				// The reason is cleared first so that text from an earlier request does not
				// survive when the new content has no reason. Setting becauseTA.Text re-enters
				// BecauseTATextChanged.
				becauseTA.Text = "";
				// A null host name or host GUID leaves that box as it was. The reason alone is
				// always cleared first.
				if (ooContent.hostName != null) hostNameTF.Text = ooContent.hostName.Trim();
				if (ooContent.hostGUID != null) hostIDTF.Text = ooContent.hostGUID.Trim();
				if (ooContent.reason != null) becauseTA.Text = ooContent.reason;
				// DateTime.MinValue means the content carried no start date. An out-of-range date
				// is reported and the picker keeps its value.
				if (ooContent.startDate != DateTime.MinValue){
					// The allowed range is the picker's own MinDate to MaxDate. The message shows
					// the rejected date and both bounds in yyyy/MM/dd form.
					if (ooContent.startDate < this.startDate.MinDate || ooContent.startDate > this.startDate.MaxDate){
						string tipMsg = String.Format(GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg5"), ooContent.startDate.ToString(dtFormat), this.startDate.MinDate.ToString(dtFormat), this.startDate.MaxDate.ToString(dtFormat));
						GUICtrl.getInstance().showSystemMsgBox(tipMsg);
					}else{
						this.startDate.Value = ooContent.startDate;
						// One DateTime feeds both pickers: its date goes to the date picker and
						// its time of day to the time picker.
						this.startTime.Value = ooContent.startDate;
					}
				}
				if (ooContent.endDate != DateTime.MinValue){
					if (ooContent.endDate < this.endDate.MinDate || ooContent.endDate > this.endDate.MaxDate){
						string tipMsg = String.Format(GUICtrl.getInstance().getResString("Info_RequestOfflineAgentForm4_Msg6"), ooContent.endDate.ToString(dtFormat), this.endDate.MinDate.ToString(dtFormat), this.endDate.MaxDate.ToString(dtFormat));
						GUICtrl.getInstance().showSystemMsgBox(tipMsg);
					}else{
						this.endDate.Value = ooContent.endDate;
						this.endTime.Value = ooContent.endDate;
					}
				}
				
				return true;
			}catch(Exception e){
				Logger.getInstance().logException(e);
			}
			return false;
		}
		
		/// <summary>
		/// Controls change only when the text parses. Parse failures and exceptions both return
		/// false, so callers treat the text as ordinary input.
		/// </summary>
		protected bool fillContent(string text)
		{
			try{
				OfflineOtherContent ooContent = new OfflineOtherContent();
				if (ooContent.parseContent(text)){
					return fillContent(ooContent);
				}
			}catch(Exception e){
				Logger.getInstance().logException(e);
			}
			return false;
		}
		
		/// <summary>
		/// This runs on every edit, and fillContent assigns becauseTA.Text itself, so filling from
		/// parsed text enters this handler again with the new text.
		/// </summary>
		void BecauseTATextChanged(object sender, EventArgs e)
		{
			// If the whole text parses as a request, the form is filled from it and separator
			// filtering is skipped.
			if (fillContent(becauseTA.Text))
				return;
			
			// The caret position is saved before filtering so it can be put back after Text is
			// replaced, since assigning Text moves the caret.
			int selection = becauseTA.SelectionStart;
			int delcount = 0;
			bool isHas = false;
			int index = -1;
			string filterText = becauseTA.Text;
			// ';' and '|' are stripped from the reason. The caret moves back by the number
			// removed, so a caret at 10 with two separators removed lands at 8. Assigning the
			// filtered text fires this handler again, but it then finds nothing to strip.
			while ((index = filterText.IndexOf(';')) != -1){
				filterText = filterText.Remove(index, 1);
				isHas = true;
				delcount++;
			}
			while ((index = filterText.IndexOf('|')) != -1){
				filterText = filterText.Remove(index, 1);
				isHas = true;
				delcount++;
			}
			if (isHas){
				validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg2"), becauseTA, 60, -50, 5000);
				becauseTA.Text = filterText;
				becauseTA.SelectionStart = selection - delcount;
				becauseTA.ScrollToCaret();
			}
		}
		
		/// <summary>
		/// The arrow keys replace the box text with "name(id)", which fires
		/// UserAccountTFTextChanged and clears any groups already loaded.
		/// </summary>
		void UserAccountTFKeyDown(object sender, KeyEventArgs e)
		{
			// Up and Down step to the previous or next user in the tree and fall back to a prefix
			// match when there is no neighbour.
			if (e.KeyCode == Keys.Up){
				string account = userAccountTF.Text;
				account = getPatternAccount(account);
				UserNode user = orgTreeXml.getPreUserByAccount(account);
				if (user == null){
					user = orgTreeXml.getUserByStartWithAccount(account);
				}
				if (user != null){
					userAccountTF.Text = user.name + "(" + user.id + ")";
					return;
				}
			}else if (e.KeyCode == Keys.Down){
				string account = userAccountTF.Text;
				account = getPatternAccount(account);
				UserNode user = orgTreeXml.getNextUserByAccount(account);
				if (user == null){
					user = orgTreeXml.getUserByStartWithAccount(account);
				}
				if (user != null){
					userAccountTF.Text = user.name + "(" + user.id + ")";
					return;
				}
			}else if (e.KeyCode == Keys.Enter){
				// The handler ignores its sender and arguments, so passing null is enough to run
				// the same lookup as the button.
				CheckUserJBClick(null, null);
			}
		}
		
		void UserAccountTFTextChanged(object sender, EventArgs e)
		{
			// A manual edit discards the looked-up groups, so OK cannot submit a group that
			// belongs to a different user.
			if (!isInCheckUser){
				groupCB.DataSource = null;
				groupTable = new Hashtable();
				list = new DataTable();
			}
		}
		
		void UserAccountTFLeave(object sender, EventArgs e)
		{
			// Leaving the account box runs the same lookup as the Check button.
			CheckUserJBClick(null, null);
		}
		
		void BecauseTADragEnter(object sender, DragEventArgs e)
		{
			// Passing false checks only for the exact file-drop format, with no conversion from
			// other formats.
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false)){
				string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);
				// Only a single dropped file is accepted. With several files the effect stays None
				// and the drop is refused.
				if (fileName != null && fileName.Length == 1){
					e.Effect = DragDropEffects.All;
				}
			}
		}
		
		/// <summary>
		/// A file that readFromFile cannot read leaves the form unchanged. Exceptions from reading
		/// or filling are logged and not shown to the user.
		/// </summary>
		void BecauseTADragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false)){
				string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (fileName != null && fileName.Length == 1){
					string filePath = fileName[0];
					try{
						OfflineOtherContent ooContent = new OfflineOtherContent();
						if (ooContent.readFromFile(filePath)){
							fillContent(ooContent);
						}
					}catch(Exception ex){
						Logger.getInstance().logException(ex);
					}
				}
			}
		}
		
		/// <summary>
		/// These form-level handlers repeat the reason box's drag logic, so one file dropped
		/// anywhere on the form fills it in the same way.
		/// </summary>
		void RequestOfflineAgentForm4DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false)){
				string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (fileName != null && fileName.Length == 1){
					e.Effect = DragDropEffects.All;
				}
			}
		}
		
		void RequestOfflineAgentForm4DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false)){
				string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (fileName != null && fileName.Length == 1){
					string filePath = fileName[0];
					try{
						OfflineOtherContent ooContent = new OfflineOtherContent();
						if (ooContent.readFromFile(filePath)){
							fillContent(ooContent);
						}
					}catch(Exception ex){
						Logger.getInstance().logException(ex);
					}
				}
			}
		}
		
		/// <summary>
		/// components owns validateTip, so disposing the container also disposes the tooltip.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Wires every event handler used above. Both the form and becauseTA set AllowDrop, which
		/// the drag handlers need in order to receive drops. Layout and text come from the form's
		/// resources, the same set that changeLanguage reapplies.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequestOfflineAgentForm4));
			this.label15 = new System.Windows.Forms.Label();
			this.userAccountTF = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.cancelJB = new System.Windows.Forms.Button();
			this.validateTip = new System.Windows.Forms.ToolTip(this.components);
			this.okJB = new System.Windows.Forms.Button();
			this.label12 = new System.Windows.Forms.Label();
			this.hostNameTF = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label13 = new System.Windows.Forms.Label();
			this.hostIDTF = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.checkUserJB = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.endTime = new System.Windows.Forms.DateTimePicker();
			this.endDate = new System.Windows.Forms.DateTimePicker();
			this.startTime = new System.Windows.Forms.DateTimePicker();
			this.startDate = new System.Windows.Forms.DateTimePicker();
			this.groupCB = new System.Windows.Forms.ComboBox();
			this.becauseTA = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			this.validateTip.SetToolTip(this.label15, resources.GetString("label15.ToolTip"));
			// 
			// userAccountTF
			// 
			resources.ApplyResources(this.userAccountTF, "userAccountTF");
			this.userAccountTF.BackColor = System.Drawing.SystemColors.Info;
			this.userAccountTF.Name = "userAccountTF";
			this.validateTip.SetToolTip(this.userAccountTF, resources.GetString("userAccountTF.ToolTip"));
			this.userAccountTF.TextChanged += new System.EventHandler(this.UserAccountTFTextChanged);
			this.userAccountTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UserAccountTFKeyDown);
			this.userAccountTF.Leave += new System.EventHandler(this.UserAccountTFLeave);
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.ForeColor = System.Drawing.Color.Red;
			this.label16.Name = "label16";
			this.validateTip.SetToolTip(this.label16, resources.GetString("label16.ToolTip"));
			// 
			// cancelJB
			// 
			resources.ApplyResources(this.cancelJB, "cancelJB");
			this.cancelJB.Name = "cancelJB";
			this.validateTip.SetToolTip(this.cancelJB, resources.GetString("cancelJB.ToolTip"));
			this.cancelJB.UseVisualStyleBackColor = true;
			this.cancelJB.Click += new System.EventHandler(this.CancelJBClick);
			// 
			// validateTip
			// 
			this.validateTip.IsBalloon = true;
			// 
			// okJB
			// 
			resources.ApplyResources(this.okJB, "okJB");
			this.okJB.Name = "okJB";
			this.validateTip.SetToolTip(this.okJB, resources.GetString("okJB.ToolTip"));
			this.okJB.UseVisualStyleBackColor = true;
			this.okJB.Click += new System.EventHandler(this.OkJBClick);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			this.validateTip.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
			// 
			// hostNameTF
			// 
			resources.ApplyResources(this.hostNameTF, "hostNameTF");
			this.hostNameTF.BackColor = System.Drawing.SystemColors.Info;
			this.hostNameTF.Name = "hostNameTF";
			this.validateTip.SetToolTip(this.hostNameTF, resources.GetString("hostNameTF.ToolTip"));
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.ForeColor = System.Drawing.Color.Red;
			this.label11.Name = "label11";
			this.validateTip.SetToolTip(this.label11, resources.GetString("label11.ToolTip"));
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.ForeColor = System.Drawing.Color.Red;
			this.label10.Name = "label10";
			this.validateTip.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.hostIDTF);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Controls.Add(this.label16);
			this.groupBox1.Controls.Add(this.label15);
			this.groupBox1.Controls.Add(this.userAccountTF);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.hostNameTF);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.checkUserJB);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.endTime);
			this.groupBox1.Controls.Add(this.endDate);
			this.groupBox1.Controls.Add(this.startTime);
			this.groupBox1.Controls.Add(this.startDate);
			this.groupBox1.Controls.Add(this.groupCB);
			this.groupBox1.Controls.Add(this.becauseTA);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.validateTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			this.validateTip.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
			// 
			// hostIDTF
			// 
			resources.ApplyResources(this.hostIDTF, "hostIDTF");
			this.hostIDTF.BackColor = System.Drawing.SystemColors.Info;
			this.hostIDTF.Name = "hostIDTF";
			this.validateTip.SetToolTip(this.hostIDTF, resources.GetString("hostIDTF.ToolTip"));
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.ForeColor = System.Drawing.Color.Red;
			this.label14.Name = "label14";
			this.validateTip.SetToolTip(this.label14, resources.GetString("label14.ToolTip"));
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.ForeColor = System.Drawing.Color.Red;
			this.label9.Name = "label9";
			this.validateTip.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.ForeColor = System.Drawing.Color.Red;
			this.label8.Name = "label8";
			this.validateTip.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.ForeColor = System.Drawing.Color.Red;
			this.label7.Name = "label7";
			this.validateTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// checkUserJB
			// 
			resources.ApplyResources(this.checkUserJB, "checkUserJB");
			this.checkUserJB.Name = "checkUserJB";
			this.validateTip.SetToolTip(this.checkUserJB, resources.GetString("checkUserJB.ToolTip"));
			this.checkUserJB.UseVisualStyleBackColor = true;
			this.checkUserJB.Click += new System.EventHandler(this.CheckUserJBClick);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label6.Name = "label6";
			this.validateTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Name = "label5";
			this.validateTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
			// 
			// endTime
			// 
			resources.ApplyResources(this.endTime, "endTime");
			this.endTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.endTime.Name = "endTime";
			this.endTime.ShowUpDown = true;
			this.validateTip.SetToolTip(this.endTime, resources.GetString("endTime.ToolTip"));
			this.endTime.ValueChanged += new System.EventHandler(this.EndTimeValueChanged);
			// 
			// endDate
			// 
			resources.ApplyResources(this.endDate, "endDate");
			this.endDate.Name = "endDate";
			this.validateTip.SetToolTip(this.endDate, resources.GetString("endDate.ToolTip"));
			this.endDate.DropDown += new System.EventHandler(this.EndDateDropDown);
			// 
			// startTime
			// 
			resources.ApplyResources(this.startTime, "startTime");
			this.startTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.startTime.Name = "startTime";
			this.startTime.ShowUpDown = true;
			this.validateTip.SetToolTip(this.startTime, resources.GetString("startTime.ToolTip"));
			this.startTime.ValueChanged += new System.EventHandler(this.StartTimeValueChanged);
			// 
			// startDate
			// 
			resources.ApplyResources(this.startDate, "startDate");
			this.startDate.Name = "startDate";
			this.validateTip.SetToolTip(this.startDate, resources.GetString("startDate.ToolTip"));
			this.startDate.DropDown += new System.EventHandler(this.StartDateDropDown);
			this.startDate.MouseEnter += new System.EventHandler(this.StartDateMouseEnter);
			// 
			// groupCB
			// 
			resources.ApplyResources(this.groupCB, "groupCB");
			this.groupCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupCB.FormattingEnabled = true;
			this.groupCB.Name = "groupCB";
			this.validateTip.SetToolTip(this.groupCB, resources.GetString("groupCB.ToolTip"));
			// 
			// becauseTA
			// 
			resources.ApplyResources(this.becauseTA, "becauseTA");
			this.becauseTA.AllowDrop = true;
			this.becauseTA.BackColor = System.Drawing.SystemColors.Info;
			this.becauseTA.Name = "becauseTA";
			this.validateTip.SetToolTip(this.becauseTA, resources.GetString("becauseTA.ToolTip"));
			this.becauseTA.TextChanged += new System.EventHandler(this.BecauseTATextChanged);
			this.becauseTA.DragDrop += new System.Windows.Forms.DragEventHandler(this.BecauseTADragDrop);
			this.becauseTA.DragEnter += new System.Windows.Forms.DragEventHandler(this.BecauseTADragEnter);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.validateTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.validateTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.validateTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.validateTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// RequestOfflineAgentForm4
			// 
			resources.ApplyResources(this, "$this");
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.cancelJB);
			this.Controls.Add(this.okJB);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RequestOfflineAgentForm4";
			this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RequestOfflineAgentFormFormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RequestOfflineAgentFormFormClosed);
			this.Load += new System.EventHandler(this.RequestOfflineAgentFormLoad);
			this.Shown += new System.EventHandler(this.RequestOfflineAgentForm_Shown);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.RequestOfflineAgentForm4DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.RequestOfflineAgentForm4DragEnter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RequestOfflineAgentFormKeyDown);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
