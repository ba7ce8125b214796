using System;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;
namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public class QueryOfflineDownloadForm : System.Windows.Forms.Form, ILanguageForm
    {
        private System.Threading.Thread ownerThread = null;

        private DSUI.com.lanmeno.dsclient.ui.mode.OfflineAgentCtrl oaCtrl;

        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.Button reloadJB;
        public System.Windows.Forms.CheckBox isGroupJC;
        public System.Windows.Forms.Button cleanJB;
        public System.Windows.Forms.Button decryptJB;
        public BrightIdeasSoftware.FastObjectListView fileListView;
        public BrightIdeasSoftware.OLVColumn hostIDCol;
        private BrightIdeasSoftware.OLVColumn stateCol;
        private BrightIdeasSoftware.OLVColumn fileStateCol;
        private BrightIdeasSoftware.OLVColumn startTimeCol;
        private BrightIdeasSoftware.OLVColumn endTimeCol;
        private BrightIdeasSoftware.OLVColumn offlineUserCol;
        private BrightIdeasSoftware.OLVColumn startGroupCol;
        private BrightIdeasSoftware.OLVColumn reviewerCol;
        private BrightIdeasSoftware.OLVColumn becauseCol;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem SelectAllMI;
        public System.Windows.Forms.FolderBrowserDialog outputFolderDialog;
        private BrightIdeasSoftware.OLVColumn stateReason;

        public QueryOfflineDownloadForm()
        {
            InitializeComponent();

            fileListView.CellToolTip.AutoPopDelay = 30000;
            fileListView.CellToolTip.InitialDelay = 100;
            fileListView.CellToolTip.ReshowDelay = 30000;

            fileListView.LastSortColumn = stateCol;

            try
            {
                var statusFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");
                if (System.IO.File.Exists(statusFile))
                {
                    var fs = System.IO.File.OpenRead(statusFile);
                    var bBuf = new byte[fs.Length];
                    fs.Read(bBuf, 0, (int)fs.Length);
                    fs.Close();
                    fileListView.RestoreState(bBuf);
                    isGroupJC.Checked = fileListView.ShowGroups;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            GUICtrl.getInstance().RTLComponent(this);
        }

        private bool isConfirmClose = true;

        #region ILanguageForm 成員

        void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryOfflineDownloadForm));

            resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);

            GUICtrl.getInstance().ApplyResouce(components, resources);

            resources.ApplyResources(stateCol, "stateCol");
            resources.ApplyResources(fileStateCol, "fileStateCol");
            resources.ApplyResources(hostIDCol, "hostIDCol");
            resources.ApplyResources(startTimeCol, "startTimeCol");
            resources.ApplyResources(endTimeCol, "endTimeCol");
            resources.ApplyResources(offlineUserCol, "offlineUserCol");
            resources.ApplyResources(becauseCol, "becauseCol");
            resources.ApplyResources(startGroupCol, "startGroupCol");
            resources.ApplyResources(reviewerCol, "reviewerCol");
            resources.ApplyResources(stateReason, "stateReason");

            buildList(true);
            GUICtrl.getInstance().RTLComponent(this);
        }

        #endregion

        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }

        public void setOfflineAgentCtrl(DSUI.com.lanmeno.dsclient.ui.mode.OfflineAgentCtrl dc)
        {
            this.oaCtrl = dc;
        }

        public void buildList(bool b)
        {
            fileListView.Objects = oaCtrl.downloadList;
        }

        private void isGroupJC_CheckedChanged(object sender, EventArgs e)
        {
            fileListView.ShowGroups = isGroupJC.Checked;
            buildList(true);
        }

        private void QueryDecryptForm_Shown(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.formShown(this);
            GUICtrl.getInstance().newThread(new System.Threading.ThreadStart(oaCtrl.online_downloadQuery_reloadList)).Start();
        }

        private void reloadJB_Click(object sender, EventArgs e)
        {
            oaCtrl.online_downloadQuery_reloadList();
        }

        public void reloadRun()
        {
            oaCtrl.online_downloadQuery_reloadList();
        }

        private void fileListView_FormatRow(object sender, BrightIdeasSoftware.FormatRowEventArgs e)
        {
        }

        private void fileListView_FormatCell(object sender, BrightIdeasSoftware.FormatCellEventArgs e)
        {
            
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Close(true);
        }

        private void decryptJB_Click(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg2"));
                return;
            }

            if (fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryOfflineDownloadForm_Msg1"));
                return;
            }

            if (outputFolderDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                oaCtrl.outputFolder = outputFolderDialog.SelectedPath;
            }
            else
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryOfflineDownloadForm_Msg2"));
                return;
            }

            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryOfflineDownloadForm_Msg3")))
            {
                System.Threading.Thread t = GUICtrl.getInstance().newThread(new System.Threading.ThreadStart(oaCtrl.online_downloadQuery_Download));
                t.Start();
            }
        }

        private void cleanJB_Click(object sender, EventArgs e)
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg5"));
                return;
            }

            if (fileListView.SelectedObjects.Count == 0)
            {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryOfflineDownloadForm_Msg4"));
                return;
            }

            if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg7")))
            {
                System.Threading.Thread t = GUICtrl.getInstance().newThread(new System.Threading.ThreadStart(oaCtrl.online_downloadQuery_Clean));
                t.Start();
            }            
        }

        private void QueryDecryptForm_Load(object sender, EventArgs e)
        {
            ownerThread = System.Threading.Thread.CurrentThread;
            GUICtrl.getInstance().putToLangUIList(this);
        }

        private void QueryDecryptForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            GUICtrl.getInstance().removeFromLangUIList(this);
            GUICtrl.getInstance().queryDownloadForm = null;
            try
            {
                
                var bBuf = fileListView.SaveState();
                var statusFile = GUtilCtrl.getInstance().getUserSettingPath(this.Name + ".state");

                System.IO.FileStream fStream = null;
                if (System.IO.File.Exists(statusFile))
                {
                    fStream = new System.IO.FileStream(statusFile, System.IO.FileMode.Truncate);
                }
                else
                {
                    fStream = new System.IO.FileStream(statusFile, System.IO.FileMode.CreateNew);
                }

                fStream.Write(bBuf, 0, bBuf.Length);
                fStream.Flush();
                fStream.Close();
            }
            catch (Exception exp)
            {
                Logger.getInstance().logException(exp);
            }
        }

        private void QueryDecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close(true);
            }
        }

        public void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        public void Close(bool iscc)
        {
            isConfirmClose = iscc;
            base.Close();
        }

        private void QueryDecryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isConfirmClose && oaCtrl.downloadList.Count > 0)
            {
                if (oaCtrl.online_downloadQuery_NeedAutoClean())
                {
                    var result = GUICtrl.getInstance().dsFormLib.showSystemCheckMsgBox3(this,
                        GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg8"),
                        GUICtrl.getInstance().getResString("Common_Msg4"),
                        GUICtrl.getInstance().getResString("Common_Msg1"),
                        GUICtrl.getInstance().getResString("Common_Msg3"));
                    if (result == 3)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else if (result == 1)
                    {
                        e.Cancel = true;
                        System.Threading.Thread t = GUICtrl.getInstance().newThread(new System.Threading.ThreadStart(oaCtrl.online_downloadQuery_AutoClean));
                        t.Start();
                        return;
                    }
                }
                else
                {
                    if (!GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_QueryDecryptForm_Msg1")))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void SelectAllMI_Click(object sender, EventArgs e)
        {
            this.fileListView.SelectAll();
        }

        private void fileListView_CellToolTipShowing(object sender, BrightIdeasSoftware.ToolTipShowingEventArgs e)
        {
            if (e.Column == stateCol)
            {
                if ((e.Item.RowObject as DSUI.com.lanmeno.dsclient.ui.mode.data.DownloadFile).stateReason != null &&
                    (e.Item.RowObject as DSUI.com.lanmeno.dsclient.ui.mode.data.DownloadFile).stateReason.Length > 0)
                {
                    e.Title = "審核意見:";
                    e.Text = (e.Item.RowObject as DSUI.com.lanmeno.dsclient.ui.mode.data.DownloadFile).stateReason;
                }
                else
                {
                    e.Text = (e.Item.RowObject as DSUI.com.lanmeno.dsclient.ui.mode.data.DownloadFile).getState();
                }
            }
            else
            {
                e.Text = (e.Item.RowObject as DSUI.com.lanmeno.dsclient.ui.mode.data.DownloadFile).getState();
            }
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryOfflineDownloadForm));
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.reloadJB = new System.Windows.Forms.Button();
            this.isGroupJC = new System.Windows.Forms.CheckBox();
            this.cleanJB = new System.Windows.Forms.Button();
            this.decryptJB = new System.Windows.Forms.Button();
            this.fileListView = new BrightIdeasSoftware.FastObjectListView();
            this.stateCol = new BrightIdeasSoftware.OLVColumn();
            this.fileStateCol = new BrightIdeasSoftware.OLVColumn();
            this.hostIDCol = new BrightIdeasSoftware.OLVColumn();
            this.startTimeCol = new BrightIdeasSoftware.OLVColumn();
            this.endTimeCol = new BrightIdeasSoftware.OLVColumn();
            this.offlineUserCol = new BrightIdeasSoftware.OLVColumn();
            this.startGroupCol = new BrightIdeasSoftware.OLVColumn();
            this.reviewerCol = new BrightIdeasSoftware.OLVColumn();
            this.becauseCol = new BrightIdeasSoftware.OLVColumn();
            this.stateReason = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SelectAllMI = new System.Windows.Forms.ToolStripMenuItem();
            this.outputFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.reloadJB);
            this.groupBox1.Controls.Add(this.isGroupJC);
            this.groupBox1.Controls.Add(this.cleanJB);
            this.groupBox1.Controls.Add(this.decryptJB);
            this.groupBox1.Controls.Add(this.fileListView);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // reloadJB
            // 
            resources.ApplyResources(this.reloadJB, "reloadJB");
            this.reloadJB.Name = "reloadJB";
            this.reloadJB.UseVisualStyleBackColor = true;
            this.reloadJB.Click += new System.EventHandler(this.reloadJB_Click);
            // 
            // isGroupJC
            // 
            resources.ApplyResources(this.isGroupJC, "isGroupJC");
            this.isGroupJC.Checked = true;
            this.isGroupJC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isGroupJC.Name = "isGroupJC";
            this.isGroupJC.UseVisualStyleBackColor = true;
            this.isGroupJC.CheckedChanged += new System.EventHandler(this.isGroupJC_CheckedChanged);
            // 
            // cleanJB
            // 
            resources.ApplyResources(this.cleanJB, "cleanJB");
            this.cleanJB.Name = "cleanJB";
            this.cleanJB.UseVisualStyleBackColor = true;
            this.cleanJB.Click += new System.EventHandler(this.cleanJB_Click);
            // 
            // decryptJB
            // 
            resources.ApplyResources(this.decryptJB, "decryptJB");
            this.decryptJB.Name = "decryptJB";
            this.decryptJB.UseVisualStyleBackColor = true;
            this.decryptJB.Click += new System.EventHandler(this.decryptJB_Click);
            // 
            // fileListView
            // 
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.AllColumns.Add(this.stateCol);
            this.fileListView.AllColumns.Add(this.fileStateCol);
            this.fileListView.AllColumns.Add(this.hostIDCol);
            this.fileListView.AllColumns.Add(this.startTimeCol);
            this.fileListView.AllColumns.Add(this.endTimeCol);
            this.fileListView.AllColumns.Add(this.offlineUserCol);
            this.fileListView.AllColumns.Add(this.startGroupCol);
            this.fileListView.AllColumns.Add(this.reviewerCol);
            this.fileListView.AllColumns.Add(this.becauseCol);
            this.fileListView.AllColumns.Add(this.stateReason);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.stateCol,
            this.fileStateCol,
            this.hostIDCol,
            this.startTimeCol,
            this.endTimeCol,
            this.offlineUserCol,
            this.startGroupCol,
            this.reviewerCol,
            this.becauseCol,
            this.stateReason});
            this.fileListView.FullRowSelect = true;
            this.fileListView.HideSelection = false;
            this.fileListView.IsSimpleDropSink = true;
            this.fileListView.Name = "fileListView";
            this.fileListView.OverlayText.Text = resources.GetString("resource.Text");
            this.fileListView.OwnerDraw = true;
            this.fileListView.RowHeight = 17;
            this.fileListView.ShowItemCountOnGroups = true;
            this.fileListView.SortGroupItemsByPrimaryColumn = false;
            this.fileListView.UseAlternatingBackColors = true;
            this.fileListView.UseCellFormatEvents = true;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.UseOverlays = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.VirtualMode = true;
            this.fileListView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.fileListView_CellToolTipShowing);
            this.fileListView.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.fileListView_FormatCell);
            this.fileListView.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.fileListView_FormatRow);
            // 
            // stateCol
            // 
            this.stateCol.AspectName = "getState";
            resources.ApplyResources(this.stateCol, "stateCol");
            // 
            // fileStateCol
            // 
            this.fileStateCol.AspectName = "getFileState";
            resources.ApplyResources(this.fileStateCol, "fileStateCol");
            this.fileStateCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // hostIDCol
            // 
            this.hostIDCol.AspectName = "getHostName";
            resources.ApplyResources(this.hostIDCol, "hostIDCol");
            this.hostIDCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.hostIDCol.UseInitialLetterForGroup = true;
            // 
            // startTimeCol
            // 
            this.startTimeCol.AspectName = "getStartTime";
            resources.ApplyResources(this.startTimeCol, "startTimeCol");
            this.startTimeCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // endTimeCol
            // 
            this.endTimeCol.AspectName = "getEndTime";
            resources.ApplyResources(this.endTimeCol, "endTimeCol");
            this.endTimeCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // offlineUserCol
            // 
            this.offlineUserCol.AspectName = "getOfflineUser";
            resources.ApplyResources(this.offlineUserCol, "offlineUserCol");
            this.offlineUserCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // startGroupCol
            // 
            this.startGroupCol.AspectName = "getStartGroup";
            resources.ApplyResources(this.startGroupCol, "startGroupCol");
            this.startGroupCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // reviewerCol
            // 
            this.reviewerCol.AspectName = "getReviewer";
            resources.ApplyResources(this.reviewerCol, "reviewerCol");
            this.reviewerCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // becauseCol
            // 
            this.becauseCol.AspectName = "getReason";
            resources.ApplyResources(this.becauseCol, "becauseCol");
            // 
            // stateReason
            // 
            this.stateReason.AspectName = "getStateReason";
            resources.ApplyResources(this.stateReason, "stateReason");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SelectAllMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // SelectAllMI
            // 
            resources.ApplyResources(this.SelectAllMI, "SelectAllMI");
            this.SelectAllMI.Name = "SelectAllMI";
            this.SelectAllMI.Click += new System.EventHandler(this.SelectAllMI_Click);
            // 
            // outputFolderDialog
            // 
            resources.ApplyResources(this.outputFolderDialog, "outputFolderDialog");
            // 
            // QueryOfflineDownloadForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryOfflineDownloadForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryDecryptForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QueryDecryptForm_FormClosed);
            this.Load += new System.EventHandler(this.QueryDecryptForm_Load);
            this.Shown += new System.EventHandler(this.QueryDecryptForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QueryDecryptForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
