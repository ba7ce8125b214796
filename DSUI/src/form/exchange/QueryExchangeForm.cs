/*
 * Shows the exchange query entries held by an ExchangeCtrl in an ObjectListView grid. From there
 * the user can reload the list, export the selected entries to a chosen folder, or clean them, and
 * those actions run on threads from GUICtrl.newThread. setExchangeCtrl must be called before the
 * form is shown, because Shown, buildList and FormClosing all dereference that controller. Column
 * layout is saved per user as a ".state" file when the form closes and restored in the
 * constructor. Closing asks for confirmation unless the parameterless Close is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.form.exchange
{
    /// <summary>
    /// 反秘密匯出介面
    /// </summary>
    public partial class QueryExchangeForm : Form, ILanguageForm
    {
        /************須向外曝露的屬性***********/
        #region PROPERTIES
        //內部參數
        private Thread ownerThread = null;
        /// <summary>
        /// Supplies queryList for the grid and the reload, exchange and clean routines; it stays
        /// null until setExchangeCtrl runs.
        /// </summary>
        private ExchangeCtrl exchangeCtrl = null;

        //外部參數
        public string destDir = null;
        #endregion

        /************執行緒傳遞參數************/
        #region THREAD_ARGS

        #endregion

        /************執行緒事件方法************/
        #region THREAD_METHODS

        #endregion

        /************內部事件方法**************/
        #region EVENT_METHODS
        public QueryExchangeForm()
        {
            //必要的UI初始化
            InitializeComponent();
            // Tooltip delays are in milliseconds: tips stay up for 30 seconds and appear 100 ms
            // after hovering.
            fileListView.CellToolTip.AutoPopDelay = 30000;
            fileListView.CellToolTip.InitialDelay = 100;
            fileListView.CellToolTip.ReshowDelay = 30000;
            // Gives every row a tooltip of the entry's full file path, as a fallback to the
            // per-cell tooltips built in fileListView_CellToolTipShowing.
            fileListView.RowFormatter = (item) =>
                {
                    item.ToolTipText = ((QueryExchangeFile)item.RowObject).fileInfo.FullName;
                };
            //設定檔案圖示
            SysImageListHelper he = new SysImageListHelper(fileListView);
            // Looks up the icon index by full path through the shell image list helper, so each
            // file shows its system icon.
            fileCol.ImageGetter = delegate(object x)
            {
                return he.GetImageIndex(((QueryExchangeFile)x).fileInfo.FullName);
            };
            // The extension column shows the shell's type description for the file rather than a
            // stored value.
            extCol.AspectGetter = delegate(object x)
            {
                return ShellUtilities.GetFileType(((QueryExchangeFile)x).fileInfo.FullName);
            };
            // FileInfo.Length throws when the file no longer exists, so a missing file counts as 0
            // bytes instead of breaking sorting and grouping.
            sizeCol.AspectGetter = delegate(object x)
            {
                long l = 0;
                try
                {
                    l = ((QueryExchangeFile)x).fileInfo.Length;
                }
                catch (Exception)
                {
                    return 0L;
                }
                return l;
            };
            // Any value that is not a boxed long is formatted as 0 through sizeConvert.
            sizeCol.AspectToStringConverter = delegate(object x)
            {
                long l = 0;
                try
                {
                    l = (long)x;
                }
                catch (Exception)
                {
                    return ExchangeFile.sizeConvert(0L);
                }
                return ExchangeFile.sizeConvert(l);
            };
            // Groups rows by size limits of 1, 1 MB and 1 GB, which gives four labels. For
            // example, 0 bytes falls in "0 Bytes", 5000 bytes in "KB", 3,000,000 bytes in "MB",
            // and anything from 1 GB up in "GB".
            sizeCol.MakeGroupies(new long[]{1,1024*1024,1024*1024*1024},new string[]{"0 Bytes","KB","MB","GB"});

            //回覆視窗最後一次排序
            fileListView.LastSortColumn = stateCol;

            //讀取顯示狀態
            try
            {
                // This file is written by QueryDecryptForm_FormClosed through SaveState, so the
                // layout of the last session comes back here.
                string stateFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                if (File.Exists(stateFile))
                {
                    FileStream fs = File.OpenRead(stateFile);
                    byte[] data = new byte[fs.Length];
                    // The byte array is sized to the whole file and passed to RestoreState.
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();
                    // RestoreState runs after LastSortColumn is set, so a saved sort replaces the
                    // default sort on stateCol.
                    fileListView.RestoreState(data);
                    // Keeps the grouping checkbox in line with the restored ShowGroups value.
                    isGroupJC.Checked = fileListView.ShowGroups;
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable state file only gets logged; the form keeps its designer
                // layout.
                Logger.getInstance().logException(e);
            }

            //載入者處理
            GUICtrl.getInstance().RTLComponent(this);
        }

        /// <summary>
        /// Runs when the user switches language. It reapplies every localized string and then
        /// rebinds the list so the grid redraws in the new culture.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            // ownerThread is captured in QueryDecryptForm_Load; before that it is null and the
            // thread culture is left alone.
            System.Threading.Thread threadOwner = ownerThread;
            if (threadOwner != null)
            {
                threadOwner.CurrentCulture = info;
                threadOwner.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager comResManager = new System.ComponentModel.ComponentResourceManager(typeof(DSUI.com.lanmeno.dsclient.ui.form.exchange.QueryExchangeForm));
            comResManager.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, comResManager);
            GUICtrl.getInstance().ApplyResouce(this.components, comResManager);
            // Each column has its resources reapplied by name, matching the keys used in
            // InitializeComponent.
            comResManager.ApplyResources(this.stateCol, "stateCol");
            comResManager.ApplyResources(this.fileCol, "fileCol");
            comResManager.ApplyResources(this.extCol, "extCol");
            comResManager.ApplyResources(this.startCol, "startCol");
            comResManager.ApplyResources(this.endCol, "endCol");
            comResManager.ApplyResources(this.openCountCol, "openCountCol");
            comResManager.ApplyResources(this.sizeCol, "sizeCol");
            comResManager.ApplyResources(this.pathCol, "pathCol");
            comResManager.ApplyResources(this.fileStateCol, "fileStateCol");
            comResManager.ApplyResources(this.requestDateCol, "requestDateCol");
            comResManager.ApplyResources(this.becauseCol, "becauseCol");
            comResManager.ApplyResources(this.passwordCol, "passwordCol");
            comResManager.ApplyResources(this.macAddressCol, "macAddressCol");
            comResManager.ApplyResources(this.stateReason, "stateReason");
            comResManager.ApplyResources(this.aclCol, "aclCol");
            comResManager.ApplyResources(this.wmTemplateCol, "wmTemplateCol");
            // Reassigns the list objects so cells are formatted again with the new culture.
            buildList(true);
            GUICtrl.getInstance().RTLComponent(this);
        }

        /************外部曝露方法**************/
        #region OUTTER_METHODS
        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }

        /// <summary>
        /// Must run before the form is shown, because the Shown handler starts a reload on this
        /// controller.
        /// </summary>
        public void setExchangeCtrl(ExchangeCtrl dc)
        {
            this.exchangeCtrl = dc;
        }
        #endregion

        /************一般處理方法**************/
        #region NORMAL_METHODS
        public void buildList(bool b)
        {
            // Hands the controller's queryList to the virtual-mode view. Assigning Objects again
            // is also how callers refresh the display.
            fileListView.Objects = exchangeCtrl.queryList;
        }
        #endregion
        #endregion

        /// <summary>
        /// 事件處理
        /// </summary>
        #region EVENT_HANDLER_COMMON
        private void isGroupJC_CheckedChanged(object sender, EventArgs e)
        {
            // Changing ShowGroups alone does not rebuild the rows, so the list is rebound
            // afterwards.
            fileListView.ShowGroups = isGroupJC.Checked;
            buildList(true);
        }

        //戴入時自動更新列表
        private void QueryDecryptForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
            // Runs the first reload on a background thread so the form paints before the query
            // finishes.
            GUICtrl.getInstance().newThread(new ThreadStart(exchangeCtrl.online_exchangeQuery_reloadList)).Start();
        }

        private void reloadJB_Click(object sender, EventArgs e)
        {
            // Unlike the initial load, this reload runs on the UI thread.
            exchangeCtrl.online_exchangeQuery_reloadList();
        }

        /// <summary>
        /// Public entry point for the same synchronous reload as the reload button.
        /// </summary>
        public void reloadRun()
        {
            exchangeCtrl.online_exchangeQuery_reloadList();
        }

        private void fileListView_FormatRow(object sender, FormatRowEventArgs e)
        {
        }

        private void fileListView_FormatCell(object sender, FormatCellEventArgs e)
        {
            try
            {
                if (e.Column == fileStateCol)
                {
                    // FormatCellEventArgs derives from FormatRowEventArgs, so the cast reaches
                    // Model. File states 1 and 2 are drawn in red and every other value in black.
                    int state = ((QueryExchangeFile)((FormatRowEventArgs)e).Model).fileState;
                    if (state == 1 || state == 2)
                        e.SubItem.ForeColor = Color.Red;
                    else
                        e.SubItem.ForeColor = Color.Black;
                }
                else if (e.Column == fileCol)
                {
                    QueryExchangeFile file = (QueryExchangeFile)((FormatRowEventArgs)e).Item.RowObject;
                    // Files that no longer exist get no overlay, so no type lookup is made for
                    // them.
                    if (!File.Exists(file.fileInfo.FullName))
                    {
                        e.SubItem.Decoration = null;
                        return;
                    }
                    // The broker returns an image resource name for the file, or null when no
                    // overlay applies.
                    string subIcon = GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(file.fileInfo.FullName);
                    if (subIcon == null)
                    {
                        e.SubItem.Decoration = null;
                        return;
                    }
                    // Right-to-left languages get no overlay, since it is anchored at the bottom
                    // left.
                    if (GUICtrl.getInstance().langCtrl.getSelectLang().isRightToLeft())
                    {
                        e.SubItem.Decoration = null;
                    }
                    else
                    {
                        // Draws the overlay at full opacity (255) in the bottom-left corner of the
                        // icon cell.
                        e.SubItem.Decoration = new ImageDecoration(GUICtrl.getInstance().getResImage(subIcon), 255, ContentAlignment.BottomLeft);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the cell is drawn without a decoration.
                Logger.getInstance().logException(ex);
                e.SubItem.Decoration = null;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Passing true makes QueryDecryptForm_FormClosing ask for confirmation.
            Close(true);
        }

        /// <summary>
        /// Checks run in order: connection first, then selection, then the folder dialog. Any
        /// failed check shows a message and returns before a thread is started.
        /// </summary>
        private void decryptJB_Click(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeForm_Msg1"));
                return;
            }
            if (fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeForm_Msg2"));
                return;
            }
            if (browseDirDialog.ShowDialog(this) == DialogResult.OK)
            {
                // destDir is set before the exchange thread starts and always ends with a
                // backslash, so a chosen folder D:\Export becomes D:\Export\.
                destDir = browseDirDialog.SelectedPath + "\\";
                GUICtrl.getInstance().newThread(new ThreadStart(exchangeCtrl.online_exchangeQuery_Exchange_Void)).Start();
            }
        }

        /// <summary>
        /// Cleaning needs a connection and at least one selected row, then an explicit confirmation
        /// before the clean routine starts on a background thread.
        /// </summary>
        private void cleanJB_Click(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg5"));
                return;
            }
            if (fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryExchangeForm_Msg3"));
                return;
            }
            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg7")))
            {
                GUICtrl.getInstance().newThread(new ThreadStart(exchangeCtrl.online_exchangeQuery_Clean)).Start();
            }
        }
        private void QueryDecryptForm_Load(object sender, EventArgs e)
        {
            // Records the UI thread so changeLanguage can later set its culture.
            ownerThread = System.Threading.Thread.CurrentThread;
            // Registers the form for language changes; QueryDecryptForm_FormClosed removes it
            // again.
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void QueryDecryptForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
            // Clears the shared reference so GUICtrl no longer points at a closed form.
            GUICtrl.getInstance().queryExchangeForm = null;
            //儲存顯示狀態
            try
            {
                // Saves column order, widths, sorting and grouping for the constructor to restore
                // next time.
                byte[] data = fileListView.SaveState();
                String stateFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                FileStream fs = null;
                if (File.Exists(stateFile))
                {
                    // Truncate empties an existing file before writing, and CreateNew handles the
                    // first save, so no old bytes remain after the new state.
                    fs = new FileStream(stateFile, FileMode.Truncate);
                }
                else
                {
                    fs = new FileStream(stateFile, FileMode.CreateNew);
                }
                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        private void QueryDecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close(true);
            }
        }

        /// <summary>
        /// Read by QueryDecryptForm_FormClosing. The Close overloads set it right before closing,
        /// and it starts as true.
        /// </summary>
        private bool isConfirmClose = true;

        /// <summary>
        /// Because this hides Form.Close with new, it only runs when called through this type. A
        /// call through a Form reference uses the base method and leaves the flag as it is.
        /// </summary>
        public new void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        public new void Close(bool iscc)
        {
            isConfirmClose = iscc;
            base.Close();
        }

        /// <summary>
        /// Asks only when confirmation is on and the query list is not empty; otherwise the close
        /// goes through.
        /// </summary>
        private void QueryDecryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isConfirmClose)
            {
                if (exchangeCtrl.queryList.Count != 0)
                {
                    if (exchangeCtrl.online_exchangeQuery_NeedAutoClean())
                    {
                        // Three-choice dialog whose return value picks the outcome: 3 cancels the
                        // close, 1 cancels it and starts auto-clean on a background thread with
                        // the form kept open, and any other value lets the form close.
                        int rs = GUICtrl.getInstance().dsFormLib.showSystemCheckMsgBox3(this, GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg8"),
                            GUICtrl.getInstance().getResString("Common_Msg4"),
                            GUICtrl.getInstance().getResString("Common_Msg1"),
                            GUICtrl.getInstance().getResString("Common_Msg3"));
                        if (rs == 3)
                        {
                            e.Cancel = true;
                        }
                        else if (rs == 1)
                        {
                            e.Cancel = true;
                            GUICtrl.getInstance().newThread(new ThreadStart(exchangeCtrl.online_exchangeQuery_AutoClean)).Start();
                        }
                    }
                    else
                    {
                        // When no auto-clean is needed, declining the simple confirmation cancels
                        // the close.
                        if (!GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg1")))
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        private void SelectAllMI_Click(object sender, EventArgs e)
        {
            fileListView.SelectAll();
        }

        /// <summary>
        /// The error-message item and its separator show only when exactly one row is selected and
        /// that row has exception info.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (fileListView.SelectedObjects != null && fileListView.SelectedObjects.Count == 1)
            {
                QueryExchangeFile qedf = (QueryExchangeFile)fileListView.SelectedObject;
                if (qedf != null && qedf.exInfo != null)
                {
                    toolStripSeparator1.Visible = true;
                    showMsgMI.Visible = true;
                    return;
                }
            }
            toolStripSeparator1.Visible = false;
            showMsgMI.Visible = false;
        }

        /// <summary>
        /// Shows the stored exception in a modal dialog and disposes it once closed.
        /// </summary>
        private void showMsgMI_Click(object sender, EventArgs e)
        {
            QueryExchangeFile qedf = (QueryExchangeFile)fileListView.SelectedObject;
            if (qedf == null)
                return;
            if (qedf.exInfo != null)
            {
                ExceptionMsgForm emf = new ExceptionMsgForm();
                emf.setMsg(qedf.exInfo);
                emf.ShowDialog();
                emf.Dispose();
            }
        }

        /// <summary>
        /// Double-clicking does the same as the context menu item, and does nothing when no row is
        /// selected or the row has no exception info.
        /// </summary>
        private void fileListView_DoubleClick(object sender, EventArgs e)
        {
            QueryExchangeFile qedf = (QueryExchangeFile)fileListView.SelectedObject;
            if (qedf == null)
                return;
            if (qedf.exInfo != null)
            {
                ExceptionMsgForm emf = new ExceptionMsgForm();
                emf.setMsg(qedf.exInfo);
                emf.ShowDialog();
                emf.Dispose();
            }
        }

        /// <summary>
        /// The state column shows the review reason under a fixed title when there is one, and the
        /// state text otherwise.
        /// </summary>
        private void fileListView_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            if (e.Column == stateCol)
            {
                if ((e.Item.RowObject as QueryExchangeFile).stateReason != null && (e.Item.RowObject as QueryExchangeFile).stateReason.Length != 0)
                {
                    e.Title = "審核意見:";
                    e.Text = (e.Item.RowObject as QueryExchangeFile).stateReason;

                }
                else
                {
                    e.Text = (e.Item.RowObject as QueryExchangeFile).getState();
                }
            }
            else if (e.Column == fileStateCol)
            {
                // The file-state column tries the entry's tooltip first, then the exception
                // message, and falls back to the full file path.
                if ((e.Item.RowObject as QueryExchangeFile).tooltip != null)
                {
                    e.Text = (e.Item.RowObject as QueryExchangeFile).tooltip;
                }
                else if ((e.Item.RowObject as QueryExchangeFile).exInfo != null)
                {
                    e.Text = (e.Item.RowObject as QueryExchangeFile).exInfo.getShowMessage();
                }
                else
                {
                    e.Text = (e.Item.RowObject as QueryExchangeFile).fileInfo.FullName;
                }
            }
            else
            {
                // Every other column shows the state text as its tooltip.
                e.Text = (e.Item.RowObject as QueryExchangeFile).getState();
            }
        }
        #endregion
    }
}
