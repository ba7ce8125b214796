using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// The offline licence request for this host: the reviewing group, the period and the reason.
    /// OfflineAgentCtrl sets the pickers' bounds from the server's limit and sends the request
    /// (online_requestOfflineAgent_Do) when OK passes the checks; the checks are those of the
    /// request for another host (RequestOfflineAgentForm2) without host and address.
    /// </summary>
    public class RequestOfflineAgentForm : Form
    {
        private OfflineAgentCtrl oaCtrl;
        private Hashtable groupTable = new Hashtable();
        private bool isConfirmClose = false;

        public DateTime applyNow = DateTime.Now;
        public string groupID = "";
        public string groupName = "";
        public long startTimeLong;
        public long endTimeLong;

        public ComboBox groupCB;
        public DateTimePicker startDate;
        public DateTimePicker startTime;
        public DateTimePicker endDate;
        public DateTimePicker endTime;
        public TextBox becauseTA;
        public ToolTip validateTip;
        public Button okJB;
        public Button cancelJB;

        public RequestOfflineAgentForm()
        {
            GUICtrl gui = GUICtrl.getInstance();
            Text = gui.getResString("RequestOfflineAgentForm_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 300);
            KeyPreview = true;

            Controls.Add(new Label() { Location = new Point(12, 15), Size = new Size(90, 20), Text = gui.getResString("RequestOfflineAgentForm_Group") });
            Controls.Add(new Label() { Location = new Point(12, 50), Size = new Size(90, 20), Text = gui.getResString("RequestOfflineAgentForm_Start") });
            Controls.Add(new Label() { Location = new Point(12, 85), Size = new Size(90, 20), Text = gui.getResString("RequestOfflineAgentForm_End") });
            Controls.Add(new Label() { Location = new Point(12, 120), Size = new Size(90, 20), Text = gui.getResString("RequestOfflineAgentForm_Reason") });
            groupCB = new ComboBox() { Location = new Point(105, 12), Size = new Size(300, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            startDate = new DateTimePicker() { Location = new Point(105, 47), Size = new Size(160, 20), Format = DateTimePickerFormat.Short };
            startTime = new DateTimePicker() { Location = new Point(275, 47), Size = new Size(130, 20), Format = DateTimePickerFormat.Time, ShowUpDown = true };
            endDate = new DateTimePicker() { Location = new Point(105, 82), Size = new Size(160, 20), Format = DateTimePickerFormat.Short };
            endTime = new DateTimePicker() { Location = new Point(275, 82), Size = new Size(130, 20), Format = DateTimePickerFormat.Time, ShowUpDown = true };
            becauseTA = new TextBox() { Location = new Point(105, 117), Size = new Size(300, 130), Multiline = true, ScrollBars = ScrollBars.Vertical };
            okJB = new Button() { Location = new Point(225, 262), Size = new Size(85, 25), Text = gui.getResString("RequestOfflineAgentForm_OK") };
            cancelJB = new Button() { Location = new Point(320, 262), Size = new Size(85, 25), Text = gui.getResString("RequestOfflineAgentForm_Cancel") };
            validateTip = new ToolTip() { IsBalloon = true };
            Controls.AddRange(new Control[] { groupCB, startDate, startTime, endDate, endTime, becauseTA, okJB, cancelJB });

            okJB.Click += okJB_Click;
            cancelJB.Click += delegate { Close(true); };
            becauseTA.KeyDown += delegate { validateTip.Hide(becauseTA); };
            KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) Close(true); };
            Shown += delegate
            {
                GUICtrl.getInstance().dsFormLib.formShown(this);
                updateGroup();
            };
            FormClosing += delegate(object s, FormClosingEventArgs e)
            {
                if (isConfirmClose && becauseTA.Text.Length != 0
                    && !GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg5")))
                {
                    e.Cancel = true;
                }
            };
            FormClosed += delegate { GUICtrl.getInstance().requestOAForm = null; };
            gui.RTLComponent(this);
        }

        public void setOfflineAgentCtrl(OfflineAgentCtrl c)
        {
            oaCtrl = c;
        }

        /// <summary>
        /// The groups the user belongs to, "Name(ID)" in the list.
        /// </summary>
        public void updateGroup()
        {
            groupTable.Clear();
            groupCB.Items.Clear();
            DSGroup[] groups = NetCtrl.getInstance().listUserGroup();
            if (groups == null || groups.Length == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(this, GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"));
                return;
            }
            foreach (DSGroup g in groups)
            {
                groupTable[g.ID] = g.Name;
                groupCB.Items.Add(new GroupItem(g.ID, g.Name));
            }
            groupCB.SelectedIndex = 0;
        }

        private class GroupItem
        {
            public readonly string id;
            public readonly string name;

            public GroupItem(string id, string name)
            {
                this.id = id;
                this.name = name;
            }

            public override string ToString()
            {
                return name + "(" + id + ")";
            }
        }

        private void okJB_Click(object sender, EventArgs e)
        {
            GroupItem item = groupCB.SelectedItem as GroupItem;
            if (item == null)
            {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg1"), groupCB, 0, -50, 5000);
                return;
            }
            groupID = item.id;
            groupName = item.name;
            DateTime start = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day,
                startTime.Value.Hour, startTime.Value.Minute, startTime.Value.Second, DateTimeKind.Utc);
            DateTime end = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day,
                endTime.Value.Hour, endTime.Value.Minute, endTime.Value.Second, DateTimeKind.Utc);
            if (start.Ticks < applyNow.Ticks)
            {
                String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg6"), "\n", applyNow.ToString());
                validateTip.Show(msg, startDate, 0, -65, 5000);
                return;
            }
            if (start.Ticks >= end.Ticks)
            {
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg2"), startDate, 0, -65, 5000);
                return;
            }
            startTimeLong = GUtilCtrl.getInstance().convertToCLongTime(start);
            endTimeLong = GUtilCtrl.getInstance().convertToCLongTime(end);

            if (becauseTA.Text.Trim().Length == 0)
            {
                becauseTA.Focus();
                validateTip.Show(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg3"), becauseTA, 60, -50, 5000);
                return;
            }
            if (becauseTA.Text.Length > 1000)
            {
                becauseTA.Focus();
                validateTip.Show(String.Format(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length), becauseTA, 60, -50, 5000);
                return;
            }
            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_RequestOfflineAgentForm_Msg4")))
            {
                Hide();
                oaCtrl.online_requestOfflineAgent_Do();
            }
        }

        /// <summary>
        /// Closes without asking (after a sent request).
        /// </summary>
        public new void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        /// <summary>
        /// Cancel and Escape ask before an unsent reason is dropped.
        /// </summary>
        public void Close(bool iscc)
        {
            isConfirmClose = iscc;
            base.Close();
        }
    }
}
