/*
 * Shows the proxy's captured sessions in a virtual list, the details of the selected session in a
 * read-only text box, and toolbar and menu toggles that write global flags on the GUICtrl
 * singleton. initDebugForm starts a debug session on the session manager and binds the list to its
 * allSessionList. The event_ methods then rebind or rebuild the list as sessions arrive or change.
 * A selection change routes through event_DetailUpdate into getDetail. Unless stand-alone mode is
 * on, closing only hides the form and stops the debug session.
 */
using BrightIdeasSoftware;
using DSClientProxy.com.lanmeno.dsclient.proxy;
using DSClientProxy.com.lanmeno.dsclient.proxy.handler;
using DSLib.com.lanmeno.dslib.util;
using Fiddler;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;

namespace DSClientProxy.com.lanmeno.dsclient.proxy.form
{
    public partial class DebugForm : Form
    {
        /// <summary>
        /// These flags are flipped on each click rather than read from the buttons. They match
        /// autoScrollJB (checked), showReqJB (checked) and showResJB (unchecked) only because each
        /// starts in the same state. showAction has no toggle here.
        /// </summary>
        public bool isAutoScroll = true;
        bool showAction = true;
        bool showRequest = true;
        bool showResponse = false;
        public DebugForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the controls and their images must exist
            // before they can be adjusted.
            HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

        /// <summary>
        /// Call this before use. Setting byPassAllMI.Checked raises CheckedChanged, which writes
        /// the same value back to g_ByPassAll. httpsJB is not synced from g_debugHttps.
        /// </summary>
        public void initDebugForm()
        {
            GUICtrl.getInstance().shMgr.startDebugSession();
            sessionListView.Objects = GUICtrl.getInstance().shMgr.allSessionList;

            byPassAllMI.Checked = GUICtrl.getInstance().g_ByPassAll;
            logReqBufferJB.Checked = GUICtrl.getInstance().g_logRequestBuffer;
            logResBufferJB.Checked = GUICtrl.getInstance().g_logResponseBuffer;

        }

        /// <summary>
        /// A null or empty text removes both the filter and the highlight renderer. Otherwise only
        /// rows containing the text stay, and the matches are drawn highlighted.
        /// </summary>
        public void highlight(String text)
        {
            if (text == null || text.Length == 0)
            {
                sessionListView.ModelFilter = null;
                sessionListView.DefaultRenderer = null;
                sessionListView.Refresh();
                return;
            }

            TextMatchFilter filter = TextMatchFilter.Contains(sessionListView, text);
            sessionListView.ModelFilter = filter;
            sessionListView.DefaultRenderer = new HighlightTextRenderer(filter);
            sessionListView.Refresh();
        }


        /// <summary>
        /// Rebinds the whole list rather than adding one item. With auto-scroll on, it scrolls to
        /// the new session.
        /// </summary>
        public void event_SessionAdd(SessionObj so)
        {
            sessionListView.Objects = GUICtrl.getInstance().shMgr.allSessionList;
            if (isAutoScroll)
            {
                sessionListView.EnsureModelVisible(so);
            }
        }

        /// <summary>
        /// Rebuilding redraws the rows, so FormatRow recolours them and the column values are
        /// re-read.
        /// </summary>
        public void event_SessionUpdate(SessionObj so)
        {
            sessionListView.BuildList();
        }

        protected String getDetail(SessionObj so)
        {
            String detail =
            so.oS.RequestMethod + " " +
            so.oS.fullUrl + " " +
            so.oS.oRequest.headers.HTTPVersion;

            if (showAction)
            {
                detail += "\r\n\r\n -- Action -- \r\n" + so.getActionDetail();
            }
            if (showRequest)
            {
                String requestHeaders = so.oS.oRequest.headers.ToString();
                String requestBody = so.oS.GetRequestBodyAsString();
                detail += "\r\n\r\n -- Header -- \r\n" + requestHeaders;
                detail += "\r\n -- Request Body -- \r\n" + (!String.IsNullOrEmpty(requestBody) ? requestBody + "\r\n" : String.Empty);
            }
            if (showResponse)
            {
                String reponseHeaders = so.oS.oResponse.headers.ToString();
                String responseBody = so.oS.GetResponseBodyAsString();

                detail += "\r\n\r\n -- Response Header -- \r\n" + reponseHeaders;
                detail += "\r\n\r\n -- Response Body -- \r\n" + (!String.IsNullOrEmpty(responseBody) ? responseBody + "\r\n" : String.Empty);
            }
            return detail;
        }

        /// <summary>
        /// A null session, which occurs when no single SessionObj is selected, clears the text box.
        /// </summary>
        public void event_DetailUpdate(SessionObj so)
        {
            if (so == null)
            {
                detailTB.Text = "";
                return;
            }
            detailTB.Text = getDetail(so);
        }

        private void DebugForm_Load(object sender, EventArgs e)
        {

        }

        private void sessionListView_SelectionChanged(object sender, EventArgs e)
        {

        }

        private void sessionListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            event_DetailUpdate(sessionListView.SelectedObject as SessionObj);
        }

        /// <summary>
        /// Rows whose model is not a SessionObj, or has no sessionHandler, stay white. Other rows
        /// take the session's own colour.
        /// </summary>
        private void sessionListView_FormatRow(object sender, FormatRowEventArgs e)
        {
            SessionObj so = e.Model as SessionObj;
            if (so == null || so.sessionHandler == null)
            {
                e.Item.BackColor = Color.White;
            }
            else
            {
                e.Item.BackColor = so.getBgColor();
            }
        }

        /// <summary>
        /// Makes the URL column fill the leftover width. Example: if the other five columns sum to
        /// 380 and the list is 1018 wide, 580 &lt; 1018, so the URL column gets 1018 - 405 = 613.
        /// Lists 580 wide or narrower get a fixed 200.
        /// </summary>
        private void sessionListView_SizeChanged(object sender, EventArgs e)
        {
            if (noCol.Width + procCol.Width + actionCol.Width + timeCol.Width + resultCol.Width + 200 < sessionListView.Size.Width)
            {
                urlCol.Width = sessionListView.Size.Width - (noCol.Width + procCol.Width + actionCol.Width + timeCol.Width + resultCol.Width + 25);
            }
            else
            {
                urlCol.Width = 200;
            }
        }
        /// <summary>
        /// The list is rebound after the clean, so the view matches the emptied allSessionList.
        /// </summary>
        private void cleanJB_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().shMgr.cleanAllSession();
            sessionListView.Objects = GUICtrl.getInstance().shMgr.allSessionList;
        }

        private void autoScrollJB_Click(object sender, EventArgs e)
        {
            isAutoScroll = !isAutoScroll;
        }

        /// <summary>
        /// Sizes the URL column once the form is first laid out. The handler ignores its arguments,
        /// so nulls are passed.
        /// </summary>
        private void DebugForm_Shown(object sender, EventArgs e)
        {
            sessionListView_SizeChanged(null, null);
        }

        private void showReqJB_Click(object sender, EventArgs e)
        {
            showRequest = !showRequest;
        }

        private void showResJB_Click(object sender, EventArgs e)
        {
            showResponse = !showResponse;
        }

        /// <summary>
        /// Reached only when FormClosing did not cancel, that is, in stand-alone mode.
        /// </summary>
        private void DebugForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().event_ui_exit();
        }

        /// <summary>
        /// When not stand-alone, the close is cancelled and the form is hidden, so it can be shown
        /// again later. The debug session is stopped while hidden.
        /// </summary>
        private void DebugForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!GUICtrl.getInstance().g_StandAlone)
            {
                e.Cancel = true;
                this.Hide();
                GUICtrl.getInstance().shMgr.stopDebugSession();
            }
        }

        private void highlightTB_Click(object sender, EventArgs e)
        {

        }

        private void highlightTB_TextChanged(object sender, EventArgs e)
        {
            highlight(highlightTB.Text);
        }

        private void byPassAllMI_Click(object sender, EventArgs e)
        {

        }

        private void byPassAllMI_CheckedChanged(object sender, EventArgs e)
        {
            GUICtrl.getInstance().g_ByPassAll = byPassAllMI.Checked;
        }

        /// <summary>
        /// The menu opens only while Ctrl and Shift are both held. The Close item and its separator
        /// show only in stand-alone mode.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift && ( ModifierKeys & Keys.Control) == Keys.Control)
            {
                byPassAllMI.Checked = GUICtrl.getInstance().g_ByPassAll;
                standAloneMI.Checked = GUICtrl.getInstance().g_StandAlone;
                if (GUICtrl.getInstance().g_StandAlone)
                {
                    toolStripSeparator1.Visible = true;
                    closeMI.Visible = true;
                }
                else
                {
                    toolStripSeparator1.Visible = false;
                    closeMI.Visible = false;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click fires, so this writes the new state. The same
        /// holds for the toolbar buttons below.
        /// </summary>
        private void standAloneMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().g_StandAlone = standAloneMI.Checked;
        }

        /// <summary>
        /// Calls the exit directly, without closing this form first.
        /// </summary>
        private void closeMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().event_ui_exit();
        }

        private void logReqBufferJB_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().g_logRequestBuffer = logReqBufferJB.Checked;
        }

        private void logResBufferJB_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().g_logResponseBuffer = logResBufferJB.Checked;
        }

        /// <summary>
        /// httpsJB starts unchecked, so g_debugHttps is set only after the first click.
        /// </summary>
        private void httpsJB_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().g_debugHttps = httpsJB.Checked;
        }

        /// <summary>
        /// Ctrl+X while the list has focus does the same clean as the toolbar button.
        /// </summary>
        private void sessionListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.X && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                cleanJB_Click(null, null);
            }
        }
    }
}
