/*
 * Runs a dialog for filing an offline-agent request on behalf of another user. setOfflineAgentCtrl
 * must run first, because it loads the organisation tree that every account lookup uses. Checking
 * an account (by button, Enter or leaving the field) resolves it to a user and binds that user's
 * groups to groupCB. okJB_Click then validates the group, time range, host, MAC and reason, and
 * stores the results in public fields. It hides the form and hands off to the OfflineAgentCtrl.
 * Text typed or pasted into the reason box is first tried as structured content that fills the
 * other fields; otherwise ';' and '|' are removed from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.common;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using System.Threading;
using System.Globalization;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib.form.common.data;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public class RequestOfflineAgentForm3 : Form, ILanguageForm
    {
        /// <summary>
        /// 之前文字內容框
        /// </summary>
        private TextBox pastBox;
        /// <summary>
        /// Thread captured in the Load handler; changeLanguage sets both of its cultures so later
        /// resource lookups on that thread follow the new language.
        /// </summary>
        private Thread ownerThread;
        private OrgTreeXML orgTreeXml;
        /// <summary>
        /// Midnight of the day the form was constructed; okJB_Click rejects start times earlier
        /// than this, so any time on that day is accepted.
        /// </summary>
        public DateTime applyNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
        private OfflineAgentCtrl oaCtrl;
        /// <summary>
        /// True only while checkUserJB_Click runs, so that rewriting userAccountTF.Text to
        /// "name(id)" does not let userAccountTF_TextChanged wipe the group list being built.
        /// </summary>
        private bool isInCheckUser = false;
        /// <summary>
        /// Set by okJB_Click to the account part of userAccountTF.Text, extracted with
        /// getPatternAccount.
        /// </summary>
        public string account = "";
        /// <summary>
        /// 群組ID
        /// </summary>
        public string groupID = "";
        /// <summary>
        /// 群組名稱
        /// </summary>
        public string groupName = "";
        /// <summary>
        /// 群組暫存Hashtable<br/>
        /// key:群組ID<br/>
        /// value:群組名稱
        /// </summary>
        private Hashtable groupTable;
        /// <summary>
        /// Binding source for groupCB, with a "Name" column shown as "name(id)" and an "Id" column
        /// used as the selected value.
        /// </summary>
        private DataTable list = null;
        /// <summary>
        /// Set by okJB_Click through convertToCLongTime once the time range has passed validation.
        /// </summary>
        public long startTimeLong = 0;
        public long endTimeLong = 0;

        /// <summary>
        /// Read by the FormClosing handler; when false, the form closes without asking about an
        /// unsaved reason.
        /// </summary>
        private bool isConfirmClose = true;

        /// <summary>
        /// RTLComponent runs after InitializeComponent so that the controls it adjusts already
        /// exist.
        /// </summary>
        public RequestOfflineAgentForm3()
        {
            this.InitializeComponent();
            pastBox = new TextBox();
            pastBox.Multiline = true;
            pastBox.Visible = false;

            GUICtrl.getInstance().RTLComponent(this);
        }

        /// <summary>
        /// Re-applies localized resources to the form and its components, then repeats the RTL
        /// adjustment, which the resource reload may have reset.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            ComponentResourceManager resMgr = new ComponentResourceManager(typeof(RequestOfflineAgentForm3));
            resMgr.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resMgr);
            GUICtrl.getInstance().ApplyResouce(this.components, resMgr);

            GUICtrl.getInstance().RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }

        /// <summary>
        /// Stores the controller and builds and loads the organisation tree; until this runs
        /// orgTreeXml is null, so account checks and arrow-key browsing depend on it.
        /// </summary>
        public void setOfflineAgentCtrl(OfflineAgentCtrl c)
        {
            oaCtrl = c;
            orgTreeXml = new OrgTreeXML(GUICtrl.getInstance().dsFormLib);
            orgTreeXml.loadXML();
        }

        private void RequestOfflineAgentForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
        }

        /// <summary>
        /// Returns the text between the last '(' and the last ')', so "abc(u01)" becomes "u01".
        /// Input with no ')' or no '(' is returned unchanged, which lets a bare account pass
        /// through.
        /// </summary>
        protected String getPatternAccount(String account)
        {
            int lIndex = account.LastIndexOf(')');
            if (lIndex != -1)
            {
                int fIndex = account.LastIndexOf('(');
                if (fIndex != -1)
                {
                    account = account.Substring(fIndex + 1, lIndex - fIndex - 1);
                }
            }
            return account;
        }

        /// <summary>
        /// Rebuilds the group binding from scratch on every call. The binding and table are cleared
        /// before any validation, so a failed check leaves groupCB unbound and okJB_Click refuses
        /// to proceed.
        /// </summary>
        private void checkUserJB_Click(object sender, EventArgs e)
        {
            isInCheckUser = true;
            try
            {
                validateTip.Hide(userAccountTF);
                groupCB.DataSource = null;
                groupTable = new Hashtable();
                list = new DataTable();
                list.Columns.Add(new DataColumn("Name", typeof(string)));
                list.Columns.Add(new DataColumn("Id", typeof(string)));

                String userAccount = userAccountTF.Text;
                if (userAccount.Equals(String.Empty))
                {
                    String noData = "請輸入使用者帳號後, 進行檢查.";
                    validateTip.Show(noData, userAccountTF, 0, -50, 5000);
                    return;
                }
                userAccount = getPatternAccount(userAccount);

                // Exact account match is tried first; only if it fails is the first account
                // starting with the typed text used.
                UserNode user = orgTreeXml.getUserByAccount(userAccount);
                if (user == null)
                {
                    user = orgTreeXml.getUserByStartWithAccount(userAccount);
                    if (user == null)
                    {
                        String result = "無法找到該使用者帳號.";
                        validateTip.Show(result, userAccountTF, 0, -50, 5000);
                        return;
                    }
                }
                // Normalises the field to "name(id)"; the TextChanged this raises is ignored
                // because isInCheckUser is true.
                userAccountTF.Text = user.name + "(" + user.id + ")";
                List<GroupNode> gList = orgTreeXml.listGroupByUserAccount(user.id);
                if (gList.Count == 0)
                {
                    groupCB.DataSource = null;
                    String result = "無法找到該使用者帳號的所屬群組.";
                    validateTip.Show(result, userAccountTF, 0, -50, 5000);
                    return;
                }
                else
                {
                    // i tracks the index of the row just added. Hashtable.Add throws on a repeated
                    // group id; the finally block still resets isInCheckUser.
                    int i = 0;
                    foreach (GroupNode g in gList)
                    {
                        list.Rows.Add(list.NewRow());
                        list.Rows[i][0] = g.name + "(" + g.id + ")";
                        list.Rows[i][1] = g.id;
                        groupTable.Add(g.id, g.name);
                        i++;
                    }
                    // DisplayMember and ValueMember are set after binding; SelectedValue then
                    // yields the "Id" column as a string.
                    groupCB.DataSource = list;
                    groupCB.DisplayMember = "Name";
                    groupCB.ValueMember = "Id";
                }
            }
            finally
            {
                // Reset in finally so that early returns and exceptions do not leave
                // userAccountTF_TextChanged disabled.
                isInCheckUser = false;
            }
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first failure, showing a balloon tip next to
        /// the offending control. Only when everything passes and the user confirms does it hand
        /// off to the controller.
        /// </summary>
        private void okJB_Click(object sender, EventArgs e)
        {
            account = userAccountTF.Text;
            account = getPatternAccount(account);

            if (account == null || account.Length == 0)
            {
                validateTip.Show("未指定任何申請者帳號，無法執行申請作業。", userAccountTF, 0, -50, 5000);
                return;
            }

            // A null DataSource means no successful account check since the account text last
            // changed.
            if (groupCB.DataSource == null)
            {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"), groupCB, 0, -50, 5000);
                return;
            }
            groupID = (String)groupCB.SelectedValue;
            // Group name comes from the table filled by checkUserJB_Click, keyed by the selected
            // id.
            groupName = (String)groupTable[groupID];

            // Date comes from the date picker and time of day from the time picker. Millisecond 1
            // makes a start of 00:00:00 today 1 ms after applyNow, so it passes the check below.
            DateTime startTime = new DateTime(this.startDate.Value.Year, this.startDate.Value.Month, this.startDate.Value.Day, this.startTime.Value.Hour, this.startTime.Value.Minute, this.startTime.Value.Second, 1);
            DateTime endTime = new DateTime(this.endDate.Value.Year, this.endDate.Value.Month, this.endDate.Value.Day, this.endTime.Value.Hour, this.endTime.Value.Minute, this.endTime.Value.Second, 1);

            if (startTime.Ticks < applyNow.Ticks)
            {
                String warn = String.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg6"), "\n", applyNow.ToString());
                validateTip.Show(warn, startDate, 0, -65, 5000);
                return;
            }

            // Equal start and end are rejected as well as a reversed range.
            if (startTime.Ticks >= endTime.Ticks)
            {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg2"), startDate, 0, -65, 5000);
                return;
            }

            // Stored before the host, MAC and reason checks, so these fields are updated even if a
            // later check fails.
            this.startTimeLong = GUtilCtrl.getInstance().convertToCLongTime(startTime);
            this.endTimeLong = GUtilCtrl.getInstance().convertToCLongTime(endTime);

            if (hostNameTF.Text.Trim().Length == 0)
            {
                hostNameTF.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg7"), hostNameTF, 0, -50, 5000);
                return;
            }
            if (macTF.Text.Trim().Length == 0)
            {
                macTF.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg8"), macTF, 0, -50, 5000);
                return;
            }

            if (becauseTA.Text.Trim().Length == 0)
            {
                becauseTA.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg3"), becauseTA, 60, -50, 5000);
                return;
            }

            // Reason is limited to 1000 characters; the message receives the actual length.
            if (becauseTA.Text.Length > 1000)
            {
                becauseTA.Focus();
                String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length);
                validateTip.Show(msg, becauseTA, 60, -50, 5000);
                return;
            }

            // On confirmation the form is hidden rather than closed, so it and its public fields
            // remain in place when the controller method runs.
            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg4")))
            {
                this.Hide();
                oaCtrl.online_requestOfflineOther_Do();
            }
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            // Closes with confirmation enabled, so a non-empty reason prompts before the form goes
            // away.
            this.Close(true);
        }

        /// <summary>
        /// Any key in the reason box dismisses its validation balloon.
        /// </summary>
        private void becauseTA_KeyDown(object sender, KeyEventArgs e)
        {
            validateTip.Hide(becauseTA);
        }

        private void startDate_MouseEnter(object sender, EventArgs e)
        {
            validateTip.Hide(startDate);
        }

        private void groupCB_MouseEnter(object sender, EventArgs e)
        {
            validateTip.Hide(groupCB);
        }

        /// <summary>
        /// Registers for language-change callbacks; FormClosed removes the registration.
        /// </summary>
        private void RequestOfflineAgentForm_Load(object sender, EventArgs e)
        {
            this.ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void RequestOfflineAgentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
            // Clears the GUICtrl field requestOAForm2.
            GUICtrl.getInstance().requestOAForm2 = null;
        }

        /// <summary>
        /// Receives keys from any child control because KeyPreview is enabled in
        /// InitializeComponent.
        /// </summary>
        private void RequestOfflineAgentForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close(true);
            }
        }

        private void startDate_DropDown(object sender, EventArgs e)
        {
            validateTip.Hide(this);
        }

        private void endDate_DropDown(object sender, EventArgs e)
        {
            validateTip.Hide(this);
        }

        private void startTime_ValueChanged(object sender, EventArgs e)
        {
            validateTip.Hide(this);
        }

        private void endTime_ValueChanged(object sender, EventArgs e)
        {
            validateTip.Hide(this);
        }

        /// <summary>
        /// Hides Form.Close and skips the unsaved-reason prompt. A call through a Form-typed
        /// reference runs base Close with whatever isConfirmClose was last set to.
        /// </summary>
        public new void Close()
        {
            this.isConfirmClose = false;
            base.Close();
        }

        /// <summary>
        /// Closes and lets the caller decide whether the unsaved-reason prompt is shown.
        /// </summary>
        public void Close(bool iscc)
        {
            this.isConfirmClose = iscc;
            base.Close();
        }

        /// <summary>
        /// Cancels closing only when confirmation is enabled, the reason is non-empty and the user
        /// declines the prompt.
        /// </summary>
        private void RequestOfflineAgentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.isConfirmClose && becauseTA.Text.Length != 0 && !GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg5")))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Tries to parse text as OfflineOtherContent and copies each non-null or non-MinValue part
        /// into the matching control. Returns true whenever parsing succeeds, even if a date was
        /// rejected. Returns false on parse failure or on any exception, which is logged.
        /// </summary>
        protected bool fillContent(String text)
        {
            try
            {
                String dtFormat = "yyyy/MM/dd";
                OfflineOtherContent oo = new OfflineOtherContent();

                if (oo.parseContent(text))
                {
                    // Assigning becauseTA.Text raises becauseTA_TextChanged again, which runs
                    // fillContent on the new text before this call continues.
                    becauseTA.Text = "";
                    if (oo.hostName != null)
                    {
                        this.hostNameTF.Text = oo.hostName.Trim();
                    }
                    if (oo.macAddress != null)
                    {
                        this.macTF.Text = oo.macAddress.Trim();
                    }
                    if (oo.reason != null)
                    {
                        this.becauseTA.Text = oo.reason;
                    }

                    // DateTime.MinValue means no date was supplied, so the picker is left
                    // unchanged.
                    if (oo.startDate != DateTime.MinValue)
                    {
                        // DateTimePicker.Value throws if set outside MinDate..MaxDate, so
                        // out-of-range dates are reported in a message box instead.
                        if (oo.startDate < this.startDate.MinDate || oo.startDate > this.startDate.MaxDate)
                        {
                            String msg = String.Format("無法將申請開始日期設定為{0}.\n(可設期間為:{1} ~ {2})"
                                                        , oo.startDate.ToString(dtFormat)
                                                        , this.startDate.MinDate.ToString(dtFormat)
                                                        , this.startDate.MaxDate.ToString(dtFormat)
                                                        );
                            GUICtrl.getInstance().showSystemMsgBox(msg);
                        }
                        else
                        {
                            this.startDate.Value = oo.startDate;
                        }
                    }

                    if (oo.endDate != DateTime.MinValue)
                    {
                        if (oo.endDate < this.endDate.MinDate || oo.endDate > this.endDate.MaxDate)
                        {
                            String msg = String.Format("無法將申請結束日期設定為{0}.\n(可設期間為:{1} ~ {2})"
                                                        , oo.endDate.ToString(dtFormat)
                                                        , this.endDate.MinDate.ToString(dtFormat)
                                                        , this.endDate.MaxDate.ToString(dtFormat)
                                                        );
                            GUICtrl.getInstance().showSystemMsgBox(msg);
                        }
                        else
                        {
                            this.endDate.Value = oo.endDate;
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return false;
        }

        /// <summary>
        /// Text that parses as structured content is left to fillContent. Otherwise every ';' and
        /// '|' is removed and the caret is moved back by the number removed. For example, "a;b|c"
        /// with the caret at 5 becomes "abc" with the caret at 3.
        /// </summary>
        private void becauseTA_TextChanged(object sender, EventArgs e)
        {
            if (fillContent(becauseTA.Text))
            {
                return;
            }

            int cs = becauseTA.SelectionStart, f = 0;
            bool wr = false;
            int idx = -1;

            String b = becauseTA.Text;

            // Removes one occurrence per pass, so f counts every removed character.
            while ((idx = b.IndexOf(';')) != -1)
            {
                b = b.Remove(idx, 1);
                wr = true;
                f++;
            }

            while ((idx = b.IndexOf('|')) != -1)
            {
                b = b.Remove(idx, 1);
                wr = true;
                f++;
            }

            if (wr)
            {
                validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg2"), becauseTA, 60, -50, 5000);
                // Setting Text raises this handler again; the second pass finds nothing to strip,
                // so it does not loop.
                becauseTA.Text = b;
                becauseTA.SelectionStart = cs - f;
                becauseTA.ScrollToCaret();
            }
        }

        /// <summary>
        /// Up and Down replace the field with the previous or next user relative to the current
        /// account, falling back to a prefix match. Enter runs the full account check.
        /// </summary>
        private void userAccountTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                String userAccount = userAccountTF.Text;
                userAccount = getPatternAccount(userAccount);

                UserNode user = orgTreeXml.getPreUserByAccount(userAccount);
                if (user == null)
                {
                    user = orgTreeXml.getUserByStartWithAccount(userAccount);
                }
                if (user != null)
                {
                    userAccountTF.Text = user.name + "(" + user.id + ")";
                    return;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                String userAccount = userAccountTF.Text;
                userAccount = getPatternAccount(userAccount);

                UserNode user = orgTreeXml.getNextUserByAccount(userAccount);
                if (user == null)
                {
                    user = orgTreeXml.getUserByStartWithAccount(userAccount);
                }
                if (user != null)
                {
                    userAccountTF.Text = user.name + "(" + user.id + ")";
                    return;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                checkUserJB_Click(null, null);
            }
        }

        /// <summary>
        /// Any manual edit unbinds groupCB, so okJB_Click blocks until the account is checked
        /// again.
        /// </summary>
        private void userAccountTF_TextChanged(object sender, EventArgs e)
        {
            if (!isInCheckUser)
            {
                groupCB.DataSource = null;
                groupTable = new Hashtable();
                list = new DataTable();
            }
        }

        /// <summary>
        /// Leaving the field runs the account check, so tabbing away validates the account and
        /// loads its groups.
        /// </summary>
        private void userAccountTF_Leave(object sender, EventArgs e)
        {
            checkUserJB_Click(null, null);
        }

        /// <summary>
        /// Owns validateTip, which is created with this container, and is disposed with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies localized resources and wires the event handlers the rest
        /// of the form relies on. It also enables KeyPreview for the Escape handler and makes
        /// validateTip show balloon tips.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequestOfflineAgentForm3));
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.userAccountTF = new System.Windows.Forms.TextBox();
            this.macTF = new DSLib.com.lanmeno.dslib.form.common.matb();
            this.hostNameTF = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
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
            this.validateTip = new System.Windows.Forms.ToolTip(this.components);
            this.cancelJB = new System.Windows.Forms.Button();
            this.okJB = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.ForeColor = System.Drawing.Color.Red;
            this.label14.Name = "label14";
            this.validateTip.SetToolTip(this.label14, resources.GetString("label14.ToolTip"));
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.validateTip.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.validateTip.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.userAccountTF);
            this.groupBox1.Controls.Add(this.macTF);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.label13);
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
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.ForeColor = System.Drawing.Color.Red;
            this.label16.Name = "label16";
            this.validateTip.SetToolTip(this.label16, resources.GetString("label16.ToolTip"));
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
            this.userAccountTF.TextChanged += new System.EventHandler(this.userAccountTF_TextChanged);
            this.userAccountTF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.userAccountTF_KeyDown);
            this.userAccountTF.Leave += new System.EventHandler(this.userAccountTF_Leave);
            // 
            // macTF
            // 
            resources.ApplyResources(this.macTF, "macTF");
            this.macTF.BackColor = System.Drawing.SystemColors.Info;
            this.macTF.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.macTF.Name = "macTF";
            this.validateTip.SetToolTip(this.macTF, resources.GetString("macTF.ToolTip"));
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
            this.checkUserJB.Click += new System.EventHandler(this.checkUserJB_Click);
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
            this.endTime.ValueChanged += new System.EventHandler(this.endTime_ValueChanged);
            // 
            // endDate
            // 
            resources.ApplyResources(this.endDate, "endDate");
            this.endDate.Name = "endDate";
            this.validateTip.SetToolTip(this.endDate, resources.GetString("endDate.ToolTip"));
            this.endDate.DropDown += new System.EventHandler(this.endDate_DropDown);
            // 
            // startTime
            // 
            resources.ApplyResources(this.startTime, "startTime");
            this.startTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.startTime.Name = "startTime";
            this.startTime.ShowUpDown = true;
            this.validateTip.SetToolTip(this.startTime, resources.GetString("startTime.ToolTip"));
            this.startTime.ValueChanged += new System.EventHandler(this.startTime_ValueChanged);
            // 
            // startDate
            // 
            resources.ApplyResources(this.startDate, "startDate");
            this.startDate.Name = "startDate";
            this.validateTip.SetToolTip(this.startDate, resources.GetString("startDate.ToolTip"));
            this.startDate.DropDown += new System.EventHandler(this.startDate_DropDown);
            this.startDate.MouseEnter += new System.EventHandler(this.startDate_MouseEnter);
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
            this.becauseTA.BackColor = System.Drawing.SystemColors.Info;
            this.becauseTA.Name = "becauseTA";
            this.validateTip.SetToolTip(this.becauseTA, resources.GetString("becauseTA.ToolTip"));
            this.becauseTA.TextChanged += new System.EventHandler(this.becauseTA_TextChanged);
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
            // validateTip
            // 
            this.validateTip.IsBalloon = true;
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.validateTip.SetToolTip(this.cancelJB, resources.GetString("cancelJB.ToolTip"));
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.validateTip.SetToolTip(this.okJB, resources.GetString("okJB.ToolTip"));
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new System.EventHandler(this.okJB_Click);
            // 
            // RequestOfflineAgentForm3
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.okJB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestOfflineAgentForm3";
            this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RequestOfflineAgentForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RequestOfflineAgentForm_FormClosed);
            this.Load += new System.EventHandler(this.RequestOfflineAgentForm_Load);
            this.Shown += new System.EventHandler(this.RequestOfflineAgentForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RequestOfflineAgentForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Controls declared public can be reached from outside the form, unlike the private
        /// labels.
        /// </summary>
        public DSLib.com.lanmeno.dslib.form.common.matb macTF;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.TextBox hostNameTF;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.Button checkUserJB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.DateTimePicker endTime;
        public System.Windows.Forms.DateTimePicker endDate;
        public System.Windows.Forms.DateTimePicker startTime;
        public System.Windows.Forms.DateTimePicker startDate;
        public System.Windows.Forms.ComboBox groupCB;
        public System.Windows.Forms.TextBox becauseTA;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.ToolTip validateTip;
        public System.Windows.Forms.Button cancelJB;
        public System.Windows.Forms.Button okJB;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        public System.Windows.Forms.TextBox userAccountTF;
    }
}
