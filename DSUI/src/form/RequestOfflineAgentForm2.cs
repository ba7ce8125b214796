/*
 * Collects a request for an offline agent: a group, a start and end time, a host name, the text in
 * macTF and a reason. Groups are fetched when the form is first shown and bound to the combo box
 * on the UI thread. okJB_Click validates the inputs in order and fills the public result fields
 * groupID, groupName, startTimeLong and endTimeLong. After the user confirms, it hides the form
 * and calls the controller, so setOfflineAgentCtrl must be called before OK can succeed. The form
 * joins the language list on Load and leaves it on FormClosed, and closing asks for confirmation
 * when the reason box has text unless isConfirmClose was cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Globalization;

using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form.common;

using System.Data;
using DSUI.com.lanmeno.dsclient.ui;

using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.form {
    public class RequestOfflineAgentForm2 : Form, ILanguageForm {
        /// <summary>
        /// Captured in the Load handler. It stays null before Load, and then changeLanguage skips
        /// the culture switch and only reapplies resources.
        /// </summary>
        private Thread ownerThread = null;
        private OfflineAgentCtrl oaCtrl;
        /// <summary>
        /// Maps group ID to group name. fillGroups rebuilds it, and okJB_Click reads it to turn the
        /// selected ID into groupName.
        /// </summary>
        private Hashtable groupTable;
        /// <summary>
        /// Bound to groupCB; the Name column holds the display text and the Id column holds the
        /// selected value.
        /// </summary>
        private DataTable list;

        public DateTime applyNow = DateTime.Now;
        /// <summary>
        /// groupID and groupName stay empty strings until OK gets past the date checks.
        /// </summary>
        public string groupID = "";
        public string groupName = "";

        public long startTimeLong;
        public long endTimeLong;

        /// <summary>
        /// True makes FormClosing ask before discarding a non-empty reason. Close() sets it to
        /// false and Close(bool) sets it to the argument.
        /// </summary>
        private bool isConfirmClose = true;

        private IContainer components;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        public Button cancelJB;
        public Button updateGroupJB;
        private Label label6;
        public Button okJB;
        private Label label5;
        public DateTimePicker endTime;
        public DateTimePicker endDate;
        public DateTimePicker startTime;
        public ComboBox groupCB;
        public ToolTip validateTip;
        public DateTimePicker startDate;
        private GroupBox groupBox1;
        public TextBox becauseTA;
        private Label label1;
        private Label label4;
        private Label label2;
        private Label label3;
        private Label label13;
        private Label label12;
        private Label label11;
        private Label label14;
        public TextBox hostNameTF;
        public matb macTF;

        public RequestOfflineAgentForm2() {
            InitializeComponent();

			// Right-to-left layout is applied after the controls exist, so it reaches every child
			// control.
			GUICtrl.getInstance ().RTLComponent (this);
        }

        /// <summary>
        /// Reapplies the localized resources and right-to-left layout after a culture change.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {
            if (ownerThread != null) {
                // The culture is switched before the resources are reapplied, so the lookups on
                // the owner thread use the new culture.
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager rm = new ComponentResourceManager(typeof(RequestOfflineAgentForm2));
            rm.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, rm);
            // The form and its controls are updated first, then the components container that
            // holds validateTip.
            GUICtrl.getInstance().ApplyResouce(components, rm);
			GUICtrl.getInstance ().RTLComponent (this);
        }

        public void setVisible(bool isVisible) {
            Visible = isVisible;
        }

        public void setOfflineAgentCtrl(OfflineAgentCtrl c) {
            oaCtrl = c;
        }

        private void RequestOfflineAgentForm_Shown(object sender, EventArgs e) {
			GUICtrl.getInstance ().dsFormLib.formShown (this);
            // The group fetch runs off the UI thread, so showing the form does not wait on the
            // network call.
            GUICtrl.getInstance().newThread(new ThreadStart(updateGroupRun)).Start();
        }

        private void updateGroupJB_Click(object sender, EventArgs e) {
            updateGroupRun();
        }

        /// <summary>
        /// Rebuilds the group list from scratch on each call. The groups are fetched on a new thread
        /// when the form is shown, and on the UI thread from the refresh button; the list itself is
        /// always filled on the UI thread. Hashtable.Add throws if two
        /// groups share an ID. An empty list shows a message, while a null result clears the combo
        /// box without any message.
        /// </summary>
        public void updateGroupRun() {
            DSGroup[] groups = NetCtrl.getInstance().listUserGroup();
            if (InvokeRequired) {
                // BeginInvoke queues fillGroups on the UI thread and returns at once. The groups
                // array reaches it through the closure.
                BeginInvoke(new MethodInvoker(delegate { fillGroups(groups); }));
                return;
            }
            fillGroups(groups);
        }

        private void fillGroups(DSGroup[] groups) {
            // A fresh table and map on each call drop any groups from an earlier load.
            groupTable = new Hashtable();
            list = new DataTable();
            list.Columns.Add(new DataColumn("Name", typeof(string)));
            list.Columns.Add(new DataColumn("Id", typeof(string)));
            if (groups != null && groups.Length != 0) {
                int i = 0;
                foreach (DSGroup g in groups) {
                    // The row is appended empty and then filled through index i, which matches the
                    // new row because the table starts empty.
                    list.Rows.Add(list.NewRow());
                    // The display text is "Name(ID)", and the selected value is the bare ID.
                    list.Rows[i][0] = g.Name + "(" + g.ID + ")";
                    list.Rows[i][1] = g.ID;
                    groupTable.Add(g.ID, g.Name);
                    i++;
                }
                groupCB.DataSource = list;
                groupCB.DisplayMember = "Name";
                groupCB.ValueMember = "Id";
                // Brings the form to the front once a background load has filled the list.
                Activate();
            } else if (groups != null && groups.Length == 0) {
                GUICtrl.getInstance().showSystemMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"));
                // A null DataSource is the signal okJB_Click checks to refuse submission.
                groupCB.DataSource = null;
                groupCB.Focus();
            } else {
                groupCB.DataSource = null;
            }
        }

        private void okJB_Click(object sender, EventArgs e) {
            // A null DataSource means loading groups returned an empty or null list.
            if (groupCB.DataSource == null) {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"), groupCB, 0, -50, 5000);
                return;
            }
            // For a group named Sales with ID 7, the box shows "Sales(7)", groupID becomes "7" and
            // groupName becomes "Sales". An ID that is missing from the map yields a null name.
            groupID = (string)groupCB.SelectedValue;
            groupName = (string)groupTable[groupID];
            // Each bound joins the date part of one picker with the time part of its paired time
            // picker.
            DateTime start = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day,
                startTime.Value.Hour, startTime.Value.Minute, startTime.Value.Second, DateTimeKind.Utc);
            // Milliseconds are dropped, so whole seconds are the finest precision of either bound.
            DateTime end = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day,
                endTime.Value.Hour, endTime.Value.Minute, endTime.Value.Second, DateTimeKind.Utc);
            // Ticks are compared directly, so the Utc kind on start does not matter against
            // applyNow. applyNow is taken once when the form is created, not when OK is pressed.
            // The start may equal it but not be earlier.
            if (start.Ticks < applyNow.Ticks) {
                // The resource string gets a line break as its first format argument and
                // applyNow's text as its second.
                String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg6"), "\n", applyNow.ToString());
                validateTip.Show(msg, startDate, 0, -65, 5000);
                return;
            }
            // The end must be strictly after the start, so a zero-length window is rejected.
            if (start.Ticks >= end.Ticks) {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg2"), startDate, 0, -65, 5000);
                return;
            }

			// These public fields are assigned before the host, address and reason checks. If a
			// later check fails, they keep the values from the rejected attempt.
			startTimeLong = GUtilCtrl.getInstance().convertToCLongTime(start);
			// Both bounds go through the same conversion, so their order and their gap carry over
			// to the stored values.
			endTimeLong = GUtilCtrl.getInstance().convertToCLongTime(end);

            // Trimming means text made only of spaces counts as empty.
            if (hostNameTF.Text.Trim().Length == 0) {
                hostNameTF.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg7"), hostNameTF, 0, -50, 5000);
                return;
            }
            if (macTF.Text.Trim().Length == 0) {
                macTF.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg8"), macTF, 0, -50, 5000);
                return;
            }
            if (becauseTA.Text.Trim().Length == 0) {
                becauseTA.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg3"), becauseTA, 60, -50, 5000);
                return;
            }
            else if (becauseTA.Text.Length > 1000)
            {
                becauseTA.Focus();
                string msg = String.Format (GUICtrl.getInstance ().getResString ("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length);
                validateTip.Show(msg, becauseTA, 60, -50, 5000);
                return;
            }

            // Declining the confirmation leaves the form open with every value as it was, so the
            // user can edit and press OK again.
            if (
                GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg4"))) {
                // The form is only hidden, not closed, before the request is sent. It stays alive
                // and keeps its field values.
                this.Hide();
                // The controller is reached only after every check and the confirmation have
                // passed.
                oaCtrl.online_requestOfflineOther_Do();
            }
        }

        private void cancelJB_Click(object sender, EventArgs e) {
            // Passing true keeps the discard prompt for a non-empty reason.
            Close(true);
        }

        private void becauseTA_KeyDown(object sender, KeyEventArgs e) {
            // Any key in the reason box removes the balloon that an earlier failed check showed
            // there.
            validateTip.Hide(becauseTA);
        }

        private void startDate_MouseEnter(object sender, EventArgs e) {
            validateTip.Hide(startDate);
        }

        private void groupCB_MouseEnter(object sender, EventArgs e) {
            validateTip.Hide(groupCB);
        }

        private void RequestOfflineAgentForm_Load(object sender, EventArgs e) {
            // Remembers the UI thread so changeLanguage can switch its culture later.
            ownerThread = Thread.CurrentThread;
            // Registration lets the language list call changeLanguage on this form. FormClosed
            // removes it again.
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void RequestOfflineAgentForm_FormClosed(object sender, FormClosedEventArgs e) {
            GUICtrl.getInstance().removeFromLangUIList(this);
            // Clears the shared reference to this dialog once it has closed.
            GUICtrl.getInstance().requestOAForm2 = null;
        }

        /// <summary>
        /// Escape reaches this handler because KeyPreview is on.
        /// </summary>
        private void RequestOfflineAgentForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                Close(true);
            }
        }

        private void startDate_DropDown(object sender, EventArgs e) {
            // The date and time handlers all clear the tip shown against the form window while a
            // bound is being changed.
            validateTip.Hide(this);
        }

        private void endDate_DropDown(object sender, EventArgs e) {
            validateTip.Hide(this);
        }

        private void startTime_ValueChanged(object sender, EventArgs e) {
            validateTip.Hide(this);
        }

        private void endTime_ValueChanged(object sender, EventArgs e) {
            validateTip.Hide(this);
        }

        /// <summary>
        /// Hides Form.Close, so it skips the discard prompt only when called through this type. A
        /// call through a Form reference keeps the current isConfirmClose.
        /// </summary>
        public new void Close() {
            isConfirmClose = false;
            // The flag is cleared before base.Close, so FormClosing never prompts on this path.
            base.Close();
        }

        /// <summary>
        /// Cancel and Escape pass true, so unsaved reason text triggers a confirmation.
        /// </summary>
        public void Close(bool iscc) {
            isConfirmClose = iscc;
            base.Close();
        }

        private void RequestOfflineAgentForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Asks only when the reason box has text. Declining cancels the close.
            if (isConfirmClose && becauseTA.Text.Length != 0) {
                if (!GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg5")))
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Strips every ';' and '|' from the reason and moves the caret back by the number removed.
        /// For example, "ab;c|d" with the caret at 6 becomes "abcd" with the caret at 4. Assigning
        /// Text raises TextChanged again, but that second pass finds nothing and stops.
        /// </summary>
        private void becauseTA_TextChanged(object sender, EventArgs e) {
            int pos = becauseTA.SelectionStart;
            int rplCount = 0;
            bool isfound = false;
            int idx = -1;
            string t = becauseTA.Text;
            // Semicolons are removed first and then pipes, and each removal adds one to the count
            // used for the caret.
            while ((idx = t.IndexOf(';')) != -1) {
                t = t.Remove(idx, 1);
                isfound = true;
                rplCount++;
            }
            while ((idx = t.IndexOf('|')) != -1) {
                t = t.Remove(idx, 1);
                isfound = true;
                rplCount++;
            }
            if (isfound) {
                // The tip is shown before Text is reassigned, and the second TextChanged pass
                // finds nothing to remove, so it leaves the tip alone.
                validateTip.Show(GUICtrl.getInstance().getResString("Validate_Toolip_Msg2"), becauseTA, 60, -50, 5000);
                becauseTA.Text = t;
                becauseTA.SelectionStart = pos - rplCount;
                becauseTA.ScrollToCaret();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                // components holds validateTip, so disposing it also releases the balloon tooltip.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, loads localized text, layout and tooltips from the form's
        /// resources, and wires all the event handlers the class defines, including the form's
        /// Load, Shown, closing and key events.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RequestOfflineAgentForm2));
            label10 = new Label();
            label9 = new Label();
            label8 = new Label();
            label7 = new Label();
            cancelJB = new Button();
            updateGroupJB = new Button();
            label6 = new Label();
            okJB = new Button();
            label5 = new Label();
            endTime = new DateTimePicker();
            endDate = new DateTimePicker();
            startTime = new DateTimePicker();
            groupCB = new ComboBox();
            validateTip = new ToolTip(components);
            startDate = new DateTimePicker();
            groupBox1 = new GroupBox();
            macTF = new matb();
            label14 = new Label();
            label13 = new Label();
            label12 = new Label();
            hostNameTF = new TextBox();
            label11 = new Label();
            becauseTA = new TextBox();
            label1 = new Label();
            label4 = new Label();
            label2 = new Label();
            label3 = new Label();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // label10
            resources.ApplyResources(label10, "label10");
            label10.ForeColor = Color.Red;
            label10.Name = "label10";
            validateTip.SetToolTip(label10, resources.GetString("label10.ToolTip"));
            // label9
            resources.ApplyResources(label9, "label9");
            label9.ForeColor = Color.Red;
            label9.Name = "label9";
            validateTip.SetToolTip(label9, resources.GetString("label9.ToolTip"));
            // label8
            resources.ApplyResources(label8, "label8");
            label8.ForeColor = Color.Red;
            label8.Name = "label8";
            validateTip.SetToolTip(label8, resources.GetString("label8.ToolTip"));
            // label7
            resources.ApplyResources(label7, "label7");
            label7.ForeColor = Color.Red;
            label7.Name = "label7";
            validateTip.SetToolTip(label7, resources.GetString("label7.ToolTip"));
            // cancelJB
            resources.ApplyResources(cancelJB, "cancelJB");
            cancelJB.Name = "cancelJB";
            validateTip.SetToolTip(cancelJB, resources.GetString("cancelJB.ToolTip"));
            cancelJB.UseVisualStyleBackColor = true;
            cancelJB.Click += new EventHandler(cancelJB_Click);
            // updateGroupJB
            resources.ApplyResources(updateGroupJB, "updateGroupJB");
            updateGroupJB.Name = "updateGroupJB";
            validateTip.SetToolTip(updateGroupJB, resources.GetString("updateGroupJB.ToolTip"));
            updateGroupJB.UseVisualStyleBackColor = true;
            updateGroupJB.Click += new EventHandler(updateGroupJB_Click);
            // label6
            resources.ApplyResources(label6, "label6");
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Name = "label6";
            validateTip.SetToolTip(label6, resources.GetString("label6.ToolTip"));
            // okJB
            resources.ApplyResources(okJB, "okJB");
            okJB.Name = "okJB";
            validateTip.SetToolTip(okJB, resources.GetString("okJB.ToolTip"));
            okJB.UseVisualStyleBackColor = true;
            okJB.Click += new EventHandler(okJB_Click);
            // label5
            resources.ApplyResources(label5, "label5");
            label5.BorderStyle = BorderStyle.Fixed3D;
            label5.Name = "label5";
            validateTip.SetToolTip(label5, resources.GetString("label5.ToolTip"));
            // endTime
            resources.ApplyResources(endTime, "endTime");
            endTime.Format = DateTimePickerFormat.Time;
            endTime.Name = "endTime";
            endTime.ShowUpDown = true;
            validateTip.SetToolTip(endTime, resources.GetString("endTime.ToolTip"));
            endTime.ValueChanged += new EventHandler(endTime_ValueChanged);
            // endDate
            resources.ApplyResources(endDate, "endDate");
            endDate.Name = "endDate";
            validateTip.SetToolTip(endDate, resources.GetString("endDate.ToolTip"));
            endDate.DropDown += new EventHandler(endDate_DropDown);
            // startTime
            resources.ApplyResources(startTime, "startTime");
            startTime.Format = DateTimePickerFormat.Time;
            startTime.Name = "startTime";
            startTime.ShowUpDown = true;
            validateTip.SetToolTip(startTime, resources.GetString("startTime.ToolTip"));
            startTime.ValueChanged += new EventHandler(startTime_ValueChanged);
            // groupCB
            resources.ApplyResources(groupCB, "groupCB");
            groupCB.DropDownStyle = ComboBoxStyle.DropDownList;
            groupCB.FormattingEnabled = true;
            groupCB.Name = "groupCB";
            validateTip.SetToolTip(groupCB, resources.GetString("groupCB.ToolTip"));
            groupCB.MouseEnter += new EventHandler(groupCB_MouseEnter);
            // validateTip
            validateTip.IsBalloon = true;
            // startDate
            resources.ApplyResources(startDate, "startDate");
            startDate.Name = "startDate";
            validateTip.SetToolTip(startDate, resources.GetString("startDate.ToolTip"));
            startDate.DropDown += new EventHandler(startDate_DropDown);
            startDate.MouseEnter += new EventHandler(startDate_MouseEnter);
            // groupBox1
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(macTF);
            groupBox1.Controls.Add(label14);
            groupBox1.Controls.Add(label13);
            groupBox1.Controls.Add(label12);
            groupBox1.Controls.Add(hostNameTF);
            groupBox1.Controls.Add(label11);
            groupBox1.Controls.Add(label10);
            groupBox1.Controls.Add(label9);
            groupBox1.Controls.Add(label8);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(updateGroupJB);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(endTime);
            groupBox1.Controls.Add(endDate);
            groupBox1.Controls.Add(startTime);
            groupBox1.Controls.Add(startDate);
            groupBox1.Controls.Add(groupCB);
            groupBox1.Controls.Add(becauseTA);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label3);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            validateTip.SetToolTip(groupBox1, resources.GetString("groupBox1.ToolTip"));
            // macTF
            resources.ApplyResources(macTF, "macTF");
            macTF.BackColor = SystemColors.Info;
            macTF.BorderStyle = BorderStyle.Fixed3D;
            macTF.Name = "macTF";
            validateTip.SetToolTip(macTF, resources.GetString("macTF.ToolTip"));
            // label14
            resources.ApplyResources(label14, "label14");
            label14.ForeColor = Color.Red;
            label14.Name = "label14";
            validateTip.SetToolTip(label14, resources.GetString("label14.ToolTip"));
            // label13
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            validateTip.SetToolTip(label13, resources.GetString("label13.ToolTip"));
            // label12
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            validateTip.SetToolTip(label12, resources.GetString("label12.ToolTip"));
            // hostNameTF
            resources.ApplyResources(hostNameTF, "hostNameTF");
            hostNameTF.BackColor = SystemColors.Info;
            hostNameTF.Name = "hostNameTF";
            validateTip.SetToolTip(hostNameTF, resources.GetString("hostNameTF.ToolTip"));
            // label11
            resources.ApplyResources(label11, "label11");
            label11.ForeColor = Color.Red;
            label11.Name = "label11";
            validateTip.SetToolTip(label11, resources.GetString("label11.ToolTip"));
            // becauseTA
            resources.ApplyResources(becauseTA, "becauseTA");
            becauseTA.BackColor = SystemColors.Info;
            becauseTA.Name = "becauseTA";
            validateTip.SetToolTip(becauseTA, resources.GetString("becauseTA.ToolTip"));
            becauseTA.TextChanged += new EventHandler(becauseTA_TextChanged);
            becauseTA.KeyDown += new KeyEventHandler(becauseTA_KeyDown);
            // label1
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            validateTip.SetToolTip(label1, resources.GetString("label1.ToolTip"));
            // label4
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            validateTip.SetToolTip(label4, resources.GetString("label4.ToolTip"));
            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            validateTip.SetToolTip(label2, resources.GetString("label2.ToolTip"));
            // label3
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            validateTip.SetToolTip(label3, resources.GetString("label3.ToolTip"));
            // RequestOfflineAgentForm2
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(cancelJB);
            Controls.Add(okJB);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RequestOfflineAgentForm2";
            validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            FormClosing += new FormClosingEventHandler(RequestOfflineAgentForm_FormClosing);
            FormClosed += new FormClosedEventHandler(RequestOfflineAgentForm_FormClosed);
            Load += new EventHandler(RequestOfflineAgentForm_Load);
            Shown += new EventHandler(RequestOfflineAgentForm_Shown);
            KeyDown += new KeyEventHandler(RequestOfflineAgentForm_KeyDown);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
