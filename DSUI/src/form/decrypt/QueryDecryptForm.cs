/*
 * Shows the pending decryption requests held by a DecryptCtrl in a virtual, owner-drawn list, and
 * lets the user reload them, decrypt or clean the selected entries, and read per-file error
 * details. setDecryptCtrl must be called before the form is shown, because the Shown, button,
 * closing and buildList paths all read decryptCtrl. The constructor restores the list layout from
 * a per-user ".state" file and FormClosed writes it back. The initial load, decrypt, clean and
 * auto-clean run on threads from GUICtrl.newThread, while the reload button calls the same reload
 * on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using System.Collections;
using BrightIdeasSoftware;
using System.ServiceProcess;
using System.Globalization;
using DSShared.com.lanmeno.dsclient;
using DSShared.com.lanmeno.dsclient.config;
using DSUI.com.lanmeno.dsclient.ui.keycard;
using DSUI.com.lanmeno.dsclient.ui.logger;
using DSLib.com.lanmeno.dslib.constant;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.type.files;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.form.decrypt
{
    public partial class QueryDecryptForm : Form, ILanguageForm
    {
        /// <summary>
        /// Captured in the Load handler; changeLanguage sets its culture only once it is non-null,
        /// so a language change before Load skips the culture step.
        /// </summary>
        Thread ownerThread;
        /// <summary>
        /// Read by FormClosing to decide whether to ask the user; it starts as true, so a close
        /// from the title bar prompts, while the parameterless Close sets it to false first.
        /// </summary>
        bool isConfirmClose = true;
        public QueryDecryptForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            // The delays are in milliseconds: a cell tooltip appears after 0.1 s and stays up for
            // 30 s.
            this.fileListView.CellToolTip.AutoPopDelay = 30000;
            this.fileListView.CellToolTip.InitialDelay = 100;//设置为0.1秒
            this.fileListView.CellToolTip.ReshowDelay = 30000;

            // Every row object is expected to be a QueryDecryptFile; the row tooltip is the file's
            // full path.
            this.fileListView.RowFormatter = delegate(OLVListItem item)
            {
                item.ToolTipText = (item.RowObject as QueryDecryptFile).fileInfo.FullName;
            };

            //设置文件图标
            DSLib.com.lanmeno.dslib.form.ctrl.SysImageListHelper helper =
                new DSLib.com.lanmeno.dslib.form.ctrl.SysImageListHelper(this.fileListView);

            // The helper maps each full path to an index in the system image list that it attaches
            // to the list view, so the file column shows the shell icon.
            this.fileCol.ImageGetter = delegate(object x)
            {
                return helper.GetImageIndex((x as QueryDecryptFile).fileInfo.FullName);
            };

            // An AspectGetter takes precedence over the designer's AspectName, so this column
            // shows the shell's file type description rather than a raw extension.
            this.extCol.AspectGetter = delegate(object x)
            {
                return DSLib.com.lanmeno.dslib.form.ctrl.ShellUtilities.GetFileType((x as QueryDecryptFile).fileInfo.FullName);
            };

            //修改文件大小的显示
            this.sizeCol.AspectGetter = delegate(object x)
            {
                // FileInfo.Length throws when the file no longer exists; returning 0 keeps sorting
                // and grouping working for such rows.
                try
                {
                    return (x as QueryDecryptFile).fileInfo.Length;
                }
                catch
                {
                    return 0L;
                }
            };
            // Turns the numeric aspect into display text; if the value cannot be converted, the
            // text for 0 is shown.
            this.sizeCol.AspectToStringConverter = delegate(object x)
            {
                try
                {
                    return QueryDecryptFile.sizeConvert(Convert.ToInt64(x));
                }
                catch
                {
                    return QueryDecryptFile.sizeConvert(0);
                }
            };
            // The group limits are 1, 1,048,576 and 1,073,741,824 bytes and there is one more
            // title than limits: 0 goes to "0 Bytes", 5,000 to "KB", 5,000,000 to "MB", and
            // anything at or above 1 GiB to "GB".
            this.sizeCol.MakeGroupies(new long[] { 1, 1 * 1024 * 1024, 1024 * 1024 * 1024 }, new string[] { "0 Bytes", "KB", "MB", "GB" });

            // This is the default sort column; RestoreState below can replace it with the saved
            // one.
            this.fileListView.LastSortColumn = stateCol;

            //载入用户设置
            try
            {
                // The path is built from the form's Name, so the layout file is
                // "QueryDecryptForm.state" in the user setting folder.
                string path = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                if (System.IO.File.Exists(path))
                {
                    // The whole file is read in one call into a buffer sized to the stream length.
                    System.IO.FileStream fs = System.IO.File.OpenRead(path);
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();
                    // After the saved layout is applied, the checkbox is set to match the restored
                    // grouping.
                    this.fileListView.RestoreState(data);
                    this.isGroupJC.Checked = this.fileListView.ShowGroups;
                }
            }
            catch (Exception ex)
            {
                // A missing or unreadable layout only gets logged; the form opens with the
                // designer layout.
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            // The right-to-left layout is applied after the saved state, so it acts on the final
            // column setup.
            GUICtrl.getInstance().RTLComponent(this);
        }
        /// <summary>
        /// Sets the owner thread's cultures before any resources are read, because ApplyResources
        /// without a culture uses the current UI culture. It then reapplies the texts of the form,
        /// its components and each column by the names the designer used. Finally it rebuilds the
        /// list so group headers and rendered values are redrawn, and reapplies right-to-left
        /// layout.
        /// </summary>
        void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info)
        {
            if (ownerThread != null)
            { //如果线程是连接着UI
                ownerThread.CurrentCulture = info; ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager skyUI = new System.ComponentModel.ComponentResourceManager(typeof(QueryDecryptForm));
            skyUI.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, skyUI);
            GUICtrl.getInstance().ApplyResouce(this.components, skyUI);
            skyUI.ApplyResources(this.stateCol, "stateCol");
            skyUI.ApplyResources(this.fileCol, "fileCol");
            skyUI.ApplyResources(this.extCol, "extCol");
            skyUI.ApplyResources(this.dateCol, "dateCol");
            skyUI.ApplyResources(this.sizeCol, "sizeCol");
            skyUI.ApplyResources(this.pathCol, "pathCol");
            skyUI.ApplyResources(this.fileStateCol, "fileStateCol");
            skyUI.ApplyResources(this.requestDateCol, "requestDateCol");
            skyUI.ApplyResources(this.becauseCol, "becauseCol");
            skyUI.ApplyResources(this.stateReason, "stateReason");


            this.buildList(true);

            GUICtrl.getInstance().RTLComponent(this);
        }
        #region Common Member
        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }
        /// <summary>
        /// The source of queryList and of every network action on this form; it stays null until
        /// setDecryptCtrl is called.
        /// </summary>
        DecryptCtrl decryptCtrl;
        public void setDecryptCtrl(DecryptCtrl dc)
        {
            this.decryptCtrl = dc;
        }
        /// <summary>
        /// The argument is ignored; assigning Objects hands the whole queryList to the list view,
        /// which re-sorts and regroups it.
        /// </summary>
        public void buildList(bool b)
        {
            this.fileListView.Objects = decryptCtrl.queryList;
        }
        #endregion
        /// <summary>
        /// Toggling groups only takes visible effect after the objects are rebuilt, hence the
        /// buildList call.
        /// </summary>
        void IsGroupJCCheckedChanged(object sender, EventArgs e)
        {
            this.fileListView.ShowGroups = this.isGroupJC.Checked;
            buildList(true);
        }

        /// <summary>
        /// The first load of request data runs on a worker thread, so the form appears before the
        /// server answers.
        /// </summary>
        void QueryDecryptFormShown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
            //启动线程：获取界面数据
            Thread thd = GUICtrl.getInstance().newThread(new ThreadStart(decryptCtrl.online_decryptQuery_reloadList));
            thd.Start();
        }
        /// <summary>
        /// Unlike the initial load, this runs synchronously on the UI thread; reloadRun below
        /// exposes the same call to other code.
        /// </summary>
        void ReloadJBClick(object sender, EventArgs e)
        {
            decryptCtrl.online_decryptQuery_reloadList();
        }
        public void reloadRun()
        {
            decryptCtrl.online_decryptQuery_reloadList();
        }
        void FileListViewFormatRow(object sender, FormatRowEventArgs e)
        {
        }

        /// <summary>
        /// In the file-state column, states 1 and 2 are drawn red and all others black. In the file
        /// column, a sub-icon is drawn at the bottom left when the file exists, the broker returns
        /// an icon for its encrypted type and the selected language is not right-to-left; in every
        /// other case the decoration is null. Exceptions are logged so that one bad row does not
        /// stop painting.
        /// </summary>
        void FileListViewFormatCell(object sender, FormatCellEventArgs e)
        {
            try
            {
                if (e.Column == this.fileStateCol)
                {
                    int fileState = (e.Model as QueryDecryptFile).fileState;
                    if (fileState == 1 || fileState == 2)
                    {
                        e.SubItem.ForeColor = Color.Red;
                    }
                    else
                    {
                        e.SubItem.ForeColor = Color.Black;
                    }
                }
                else if (e.Column == this.fileCol)
                {
                    QueryDecryptFile lec = (QueryDecryptFile)e.Item.RowObject;
                    if (System.IO.File.Exists(lec.fileInfo.FullName) == false)
                    {
                        e.SubItem.Decoration = null;
                    }
                    else
                    {
                        string icon = GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(lec.fileInfo.FullName);
                        if (icon == null)
                        {
                            e.SubItem.Decoration = null;
                        }
                        else
                        {
                            if (GUICtrl.getInstance().langCtrl.getSelectLang().isRightToLeft() == true)
                            {
                                e.SubItem.Decoration = null;
                            }
                            else
                            {
                                e.SubItem.Decoration =
                                    new ImageDecoration(GUICtrl.getInstance().getResImage(icon), 255, ContentAlignment.BottomLeft);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }
        }
        /// <summary>
        /// Closes with isConfirmClose set to true, so the FormClosing checks run.
        /// </summary>
        void Button3Click(object sender, EventArgs e)
        {
            this.Close(true);
        }
        /// <summary>
        /// The checks run in this order: a live connection, at least one selected row, then the
        /// user's confirmation. Only then does the decryption start on a worker thread, with each
        /// failure shown as its own resource message.
        /// </summary>
        void DecryptJBClick(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg2"));
                return;
            }
            if (this.fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg3"));
                return;
            }
            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg4")) == false)
            {
                return;
            }
            Thread thd = GUICtrl.getInstance().newThread(new ThreadStart(decryptCtrl.online_decryptQuery_Decrypt_Void));
            thd.Start();
        }
        /// <summary>
        /// Follows the same three checks as the decrypt button with its own messages, then runs the
        /// clean operation on a worker thread.
        /// </summary>
        void CleanJBClick(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg5"));
                return;
            }
            if (this.fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg6"));
                return;
            }
            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg7")) == false)
            {
                return;
            }
            Thread thd = GUICtrl.getInstance().newThread(new ThreadStart(decryptCtrl.online_decryptQuery_Clean));
            thd.Start();
        }

        /// <summary>
        /// Registers for language changes here, paired with the removal in FormClosed, and records
        /// the UI thread for changeLanguage.
        /// </summary>
        void QueryDecryptForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        void QueryDecryptForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
            // Clears GUICtrl's reference to this form, since the closed form must not be reused.
            GUICtrl.getInstance().queryDecForm = null;

            //保存界面格式
            try
            {
                // An existing file is truncated and a missing one is created new, so the saved
                // layout fully replaces the old bytes; any I/O error is only logged.
                byte[] data = this.fileListView.SaveState();
                string path = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                System.IO.FileStream fs = null;
                if (System.IO.File.Exists(path))
                {
                    fs = new System.IO.FileStream(path, System.IO.FileMode.Truncate);
                }
                else
                {
                    fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew);
                }
                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }
        }
        /// <summary>
        /// This works for the whole form because the designer sets KeyPreview, so Escape reaches
        /// the form before the focused control.
        /// </summary>
        void QueryDecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close(true);
            }
        }
        /// <summary>
        /// Because this hides Form.Close with new, a call through a Form-typed reference runs
        /// Form.Close and leaves isConfirmClose unchanged.
        /// </summary>
        public new void Close()
        {
            isConfirmClose = false;
            base.Close();
        }
        public void Close(bool iscc)
        {
            isConfirmClose = iscc;//是否需要确认关闭程序
            base.Close();
        }

        /// <summary>
        /// Asks only when isConfirmClose is true and the query list is non-empty. When auto-clean
        /// applies, the three-way dialog gives: 3 keeps the form open, 2 lets it close without
        /// cleaning, and 1 cancels this close and starts the auto-clean on a worker thread. Any
        /// other result lets the close go on. Without auto-clean, a plain yes/no dialog decides,
        /// and "no" keeps the form open.
        /// </summary>
        void QueryDecryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isConfirmClose == true)
            {
                if (decryptCtrl.queryList.Count != 0)
                {
                    string title = GUICtrl.getInstance().getResString("Common_Msg4");
                    if (decryptCtrl.online_decryptQuery_NeedAutoClean() == true)
                    {                        
                        int result = GUICtrl.getInstance().dsFormLib.showSystemCheckMsgBox3(this, GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg8")
                            , title, GUICtrl.getInstance().getResString("Common_Msg1"), GUICtrl.getInstance().getResString("Common_Msg3"));
                        if (result == 3)
                        { //取消
                            e.Cancel = true;
                            return;
                        }
                        else if (result == 2)
                        { //否
                            return;
                        }
                        else if (result == 1)
                        { //是
                            e.Cancel = true;

                            Thread thd = GUICtrl.getInstance().newThread(new ThreadStart(decryptCtrl.online_decryptQuery_AutoClean));
                            thd.Start();
                            return;
                        }
                    }
                    else
                    {
                        if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg1")) == false)
                        {
                            e.Cancel = true;
                        }

                    }
                }
            }
        }

        void SelectAllMIClick(object sender, EventArgs e)
        {
            this.fileListView.SelectAll();
        }

        /// <summary>
        /// The separator and message item are shown only when exactly one row is selected and it
        /// carries exception info; otherwise both are hidden.
        /// </summary>
        void ContextMenuStrip1Opening(object sender, CancelEventArgs e)
        {
            IList selects = this.fileListView.SelectedObjects;
            if (selects != null && selects.Count == 1)
            {
                QueryDecryptFile file = this.fileListView.SelectedObject as QueryDecryptFile;
                if (file != null && file.exInfo != null)
                {
                    this.toolStripSeparator1.Visible = true;
                    this.showMsgMI.Visible = true;
                }
                else
                {
                    this.toolStripSeparator1.Visible = false;
                    this.showMsgMI.Visible = false;
                }
            }
            else
            {
                this.toolStripSeparator1.Visible = false;
                this.showMsgMI.Visible = false;
            }
        }

        /// <summary>
        /// The message dialog is modal and is disposed once it returns.
        /// </summary>
        void ShowMsgMIClick(object sender, EventArgs e)
        {
            QueryDecryptFile file = this.fileListView.SelectedObject as QueryDecryptFile;
            if (file == null)
            {
                return;
            }
            if (file.exInfo != null)
            {
                DSUI.com.lanmeno.dsclient.ui.form.decrypt.ExceptionMsgForm frm = new ExceptionMsgForm();
                frm.setMsg(file.exInfo);
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        /// <summary>
        /// A double-click does the same as the context menu item, and does nothing when no row is
        /// selected or the row has no exception info.
        /// </summary>
        void FileListViewDoubleClick(object sender, EventArgs e)
        {
            QueryDecryptFile file = this.fileListView.SelectedObject as QueryDecryptFile;
            if (file == null)
            {
                return;
            }
            if (file.exInfo != null)
            {
                DSUI.com.lanmeno.dsclient.ui.form.decrypt.ExceptionMsgForm frm = new ExceptionMsgForm();
                frm.setMsg(file.exInfo);
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        /// <summary>
        /// For the state column, a non-empty review reason is shown under the title "審核意見:",
        /// otherwise the state text. For the file-state column, the first available of tooltip,
        /// exception message and full path is shown. Every other column shows the state text.
        /// </summary>
        void FileListViewCellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            if (e.Column == this.stateCol)
            {
                if ((e.Item.RowObject as QueryDecryptFile).stateReason != null
                    && (e.Item.RowObject as QueryDecryptFile).stateReason.Length > 0)
                {
                    e.Title = "審核意見:";
                    e.Text = (e.Item.RowObject as QueryDecryptFile).stateReason;
                }
                else
                {
                    e.Text = (e.Item.RowObject as QueryDecryptFile).getState();
                }
            }
            else if (e.Column == this.fileStateCol)
            {
                if ((e.Item.RowObject as QueryDecryptFile).tooltip != null)
                {
                    e.Text = (e.Item.RowObject as QueryDecryptFile).tooltip;
                }
                else if ((e.Item.RowObject as QueryDecryptFile).exInfo != null)
                {
                    e.Text = (e.Item.RowObject as QueryDecryptFile).exInfo.getShowMessage();
                }
                else
                {
                    e.Text = (e.Item.RowObject as QueryDecryptFile).fileInfo.FullName;
                }
            }
            else
            {
                e.Text = (e.Item.RowObject as QueryDecryptFile).getState();
            }
        }
    }
}
