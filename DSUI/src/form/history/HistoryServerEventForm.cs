using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;

namespace DSUI.com.lanmeno.dsclient.ui.form.history
{
    /// <summary>
    /// The server events of this session (ServerEventCtrl.historyList), newest first: time, type
    /// and message, new ones in bold; a double click opens the event.
    /// </summary>
    public class HistoryServerEventForm : Form, IFlashWindow
    {
        public FormFlashCtrl formFlashCtrl;
        public ObjectListView eventListView;
        private ServerEventCtrl seCtrl;

        public HistoryServerEventForm()
        {
            GUICtrl gui = GUICtrl.getInstance();
            Text = gui.getResString("HistoryServerEventForm_Title");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(560, 320);

            eventListView = new ObjectListView() { Dock = DockStyle.Fill, FullRowSelect = true, View = View.Details, ShowGroups = false };
            OLVColumn timeCol = new OLVColumn() { Text = gui.getResString("HistoryServerEventForm_Col1"), Width = 140 };
            timeCol.AspectGetter = delegate(object x) { return (x as ServerEvent).getEventTime(); };
            OLVColumn typeCol = new OLVColumn() { Text = gui.getResString("HistoryServerEventForm_Col2"), Width = 120 };
            typeCol.AspectGetter = delegate(object x) { return (x as ServerEvent).getEventType(); };
            OLVColumn msgCol = new OLVColumn() { Text = gui.getResString("HistoryServerEventForm_Col3"), Width = 280 };
            msgCol.AspectGetter = delegate(object x) { return (x as ServerEvent).getEventMsg(); };
            eventListView.AllColumns.AddRange(new OLVColumn[] { timeCol, typeCol, msgCol });
            eventListView.Columns.AddRange(new ColumnHeader[] { timeCol, typeCol, msgCol });
            eventListView.FormatRow += delegate(object s, FormatRowEventArgs e)
            {
                if ((e.Model as ServerEvent).isEventNew())
                {
                    e.Item.Font = new Font(eventListView.Font, FontStyle.Bold);
                }
            };
            eventListView.DoubleClick += delegate
            {
                ServerEvent se = eventListView.SelectedObject as ServerEvent;
                if (se != null)
                {
                    se.eventAction();
                    reloadHistory(seCtrl);
                }
            };
            Controls.Add(eventListView);
            FormClosed += delegate
            {
                GUICtrl.getInstance().historySEForm = null;
                GUICtrl.getInstance().iconCtrl.cleanInMsg();
            };
            gui.RTLComponent(this);
        }

        public void initForm(ServerEventCtrl ctrl)
        {
            seCtrl = ctrl;
            setupFormFlashCtrl();
        }

        public void reloadHistory(ServerEventCtrl ctrl)
        {
            // Lists the events of the controller that reloads it (a relogin makes a new one).
            seCtrl = ctrl;
            List<ServerEvent> list = new List<ServerEvent>(seCtrl.historyList);
            list.Reverse();
            eventListView.SetObjects(list);
        }

        public void setupFormFlashCtrl()
        {
            formFlashCtrl = new FormFlashCtrl(this);
        }

        public Form getForm()
        {
            return this;
        }

        public void firstNormalEvent()
        {
            GUICtrl.getInstance().iconCtrl.cleanInMsg();
        }
    }
}
