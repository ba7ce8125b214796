/*
 * A Windows Forms dialog that gathers a file list, a destination path, a date and an exchange
 * limit, then runs the exchange conversion held by ExchangeCtrl. The four embedded panels are
 * given this form as their owner and call back through the interface members, which mostly forward
 * to exchangeCtrl.exchangeOwner or to the shared exchangeList. setExchangeCtrl and initForm must
 * both run before the form loads, because Load, validation and the link handlers read exchangeCtrl
 * and dsLib. OK validates, asks for confirmation and starts the conversion on a new thread. The
 * Close overloads decide whether FormClosing asks again while a job is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using BrightIdeasSoftware;

using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.util;
using DSLib.com.lanmeno.dslib.form.exchange.data;
using DSLib.com.lanmeno.dslib.form.common;
using System.IO;
using System.Diagnostics;

namespace DSLib.com.lanmeno.dslib.form.exchange
{
    public partial class ExchangeForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel, IDstPathPanel, IExchangeLimitPanel, IDatePanel
    {
        private DSFormLib dsLib;
        /// <summary>
        /// Captured in Load; until then changeLanguage skips setting the thread cultures.
        /// </summary>
        private Thread ownerThread;
        private ExchangeCtrl exchangeCtrl;
        /// <summary>
        /// True between disableDecryptButton and enableDecryptButton; while set, Escape does not
        /// close the form.
        /// </summary>
        private bool isInActionTime = false;
        #region Designer Fields
        private IContainer components = null;
        private TabControl tabControl1;

        private LinkLabel download64Label;
        private LinkLabel download32Label;
        private Label label5;

        public Button cancelJB;
        public Button okJB;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        private GroupBox groupBox3;

        public FileSelectPanel fileSelectPanel1;
        public DstPathPanel2 dstPathPanel21;
        public DatePanel2 datePanel1;
        
        public TabPage tabPage1;
        public TabPage tabPage2;

        public ExchangeLimitPanel2 exchangeLimitPanel1;
        #endregion
        /// <summary>
        /// Read by FormClosing: true asks for confirmation when a job is pending, false closes
        /// without asking. It starts true, so a close not routed through the Close overloads still
        /// prompts.
        /// </summary>
        private Boolean isConfirmClose = true;
        
        #region Constructor Method
        public ExchangeForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it walks the controls that call creates.
            global::DSLib.com.lanmeno.dslib.util.HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

        public void initForm(DSFormLib lib)
        {
            this.dsLib = lib;
            this.TopMost = dsLib.getFormOwner().isAlwaysOnTop();
            this.fileSelectPanel1.initFileSelectPanel(this.dsLib, this);
            this.dstPathPanel21.initPanel(dsLib, this);
            this.datePanel1.initPanel(dsLib, this);
            this.exchangeLimitPanel1.initPanel(this.dsLib, this);
            // Applied after the panels are initialised so their controls are included.
            this.dsLib.RTLComponent(this);
        }
        #endregion
        
        #region Custom
        /// <summary>
        /// Requires exchangeCtrl, because the download links are rebuilt from the owner's URLs.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeForm));
            resources.ApplyResources(this, "$this");
            this.dsLib.ApplyResouce(this, resources);
            this.dsLib.ApplyResouce(this.components, resources);
            this.fileSelectPanel1.changeLanguage(info);
            this.dstPathPanel21.changeLanguage(info);
            this.datePanel1.changeLanguage(info);
            this.exchangeLimitPanel1.changeLanguage(info);
            
            // Each link spans 0 to Text.Length, and the translated text may have a different
            // length, so the old link is cleared and re-added to cover exactly the new text.
            download32Label.Links.Clear();
            download32Label.Links.Add(0, download32Label.Text.Length, exchangeCtrl.exchangeOwner.getDownloadViewerUrl());
            download64Label.Links.Clear();
            download64Label.Links.Add(0, download64Label.Text.Length, exchangeCtrl.exchangeOwner.getDownloadViewerUrlX64());
            this.dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }

        public void setExchangeCtrl(ExchangeCtrl ec)
        {
            this.exchangeCtrl = ec;
        }

        public void disableDecryptButton()
        {
            isInActionTime = true;
            okJB.Enabled = false;
            cancelJB.Enabled = false;
            // The same window handle is passed to enableCloseButton so the pair restore each
            // other.
            this.dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
        }

        public void enableDecryptButton()
        {
            okJB.Enabled = true;
            cancelJB.Enabled = true;
            this.dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());
            // Cleared only after the buttons and close button are back, so Escape stays blocked
            // until then.
            isInActionTime = false;
        }
        #endregion

        #region IExchangeLimitPanel 成員

        /// <summary>
        /// These two fixed answers configure the limit panel for this form: no time part, and input
        /// required.
        /// </summary>
        public bool isShowTime()
        {
            return false;
        }

        public bool isRequire()
        {
            return true;
        }

        public int getLimitUnit()
        {
            return exchangeCtrl.exchangeOwner.getLimitUnit();
        }

        public int getLimitQty()
        {
            return exchangeCtrl.exchangeOwner.getLimitQty();
        }

        public string getKeyFromHostKeyFile(string filename)
        {
            return exchangeCtrl.exchangeOwner.getKeyFromHostKeyFile(filename);
        }

        Form IExchangeLimitPanel.getOwnerForm()
        {
            return this;
        }

        #endregion

        #region IDstPathPanel 成員
        public List<String> listWMTemplate()
        {
            return exchangeCtrl.exchangeOwner.listWMTemplate();
        }

        /// <summary>
        /// These return the resource key itself, not the translated text;
        /// getMsg_InfoMsg_EncryptForm_Msg9 below resolves its key through getResString instead.
        /// </summary>
        public String getMsg_InfoMsg_EncryptForm_Msg4()
        {
            return "InfoMsg_EncryptForm_Msg4";
        }
        public String getMsg_InfoMsg_EncryptForm_Msg5()
        {
            return "InfoMsg_EncryptForm_Msg5";
        }
        public String getMsg_InfoMsg_EncryptForm_Msg2()
        {
            return "InfoMsg_EncryptForm_Msg2";
        }
        public String getMsg_InfoMsg_EncryptForm_Msg3()
        {
            return "InfoMsg_EncryptForm_Msg3";
        }
        #endregion

        #region IFileSelectPanel 成員
        public String getFormName()
        {
            return this.Name;
        }
        public IFileSelectOwner getIFileSelectOwner()
        {
            return this;
        }
        public List<IData> getFileList()
        {
            return exchangeCtrl.exchangeList;
        }

        /// <summary>
        /// 取回檔案的類型
        /// </summary>
        /// <returns>
        /// 回檔案的類型，請查閱 com.lanmeno.dslib.form.exchange.IExchangeOwner.FILE_TYPE
        /// </returns>
        public int getEncryptedFileType(string filename)
        {
            return exchangeCtrl.exchangeOwner.getEncryptedFileType(filename);
        }

        /// <summary>
        /// 依照檔案類型取得檔案圖示
        /// </summary>
        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return exchangeCtrl.exchangeOwner.getFileSubIconByEncryptedFileType(fullname);
        }

        public String getMsg_InfoMsg_EncryptForm_Msg9()
        {
            return this.dsLib.getResString("InfoMsg_EncryptForm_Msg9");
        }

        public DSFormLib getDSLib()
        {
            return dsLib;
        }

        /// <summary>
        /// Synchronous path: validation or conversion failure re-enables the buttons and keeps the
        /// form open; success closes through Close(), which skips the pending-job prompt.
        /// </summary>
        public void ownerDoing()
        {
            if (!checkOKJB())
            {
                enableDecryptButton();
                return;
            }
            bool isSuccess = exchangeCtrl.online_exchangeDo_convert();
            if (isSuccess)
            {
                Close();
                return;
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
        void IFileSelectOwner.addRange(List<IData> range)
        {
            exchangeCtrl.exchangeList.AddRange(range);
        }

        void IFileSelectOwner.buildList(Boolean isTrue)
        {
            // The argument is ignored; the view is always rebound to the whole exchangeList.
            fileSelectPanel1.fileListView.Objects = exchangeCtrl.exchangeList;
        }

        IData IFileSelectOwner.createDataInstance(String filename)
        {
            ExchangeFile result = new ExchangeFile(dsLib, exchangeCtrl.exchangeOwner, filename);
            return result;
        }

        /// <summary>
        /// True means the file is rejected, false means it may be added. For example, adding the
        /// same FullName twice makes the second call return true from the loop.
        /// </summary>
        Boolean IFileSelectOwner.checkIsInFileList(IData data, WaitingCancelForm wf)
        {
            // The cast holds for items built by createDataInstance, which always creates
            // ExchangeFile.
            ExchangeFile efile = (ExchangeFile)data;

            foreach (ExchangeFile dataex in exchangeCtrl.exchangeList)
            {
                // String.Equals here is ordinal and case-sensitive, so paths differing only in
                // letter case are treated as different files.
                if (dataex.fileInfo.FullName.Equals(efile.fileInfo.FullName))
                {
                    return true;
                }
            }

            #region 如果是檔案不能是在wnjbk路徑下
            // Any path containing the "\.obtario\" folder segment is rejected as if already
            // listed.
            if (efile.fileInfo.FullName.IndexOf("\\.obtario\\") >= 0)
            {
                return true;
            }
            #endregion

            #region 委由exchangeOwner來確認，此檔案是否加入
            if (exchangeCtrl.exchangeOwner.isFilterData(data))
            {
                return true;
            }
            #endregion

            return false;            
        }
        #endregion

        #region other public
        /// <summary>
        /// Each check returns at the first failure, leaving the tab that holds the failing input
        /// selected: the second tab for the date and limit, the first tab for the destination path.
        /// </summary>
        public Boolean checkOKJB()
        {
            tabControl1.SelectTab(tabPage2);
            if (!datePanel1.checkInput()) return false;
            if (!exchangeLimitPanel1.checkInput()) return false;
            tabControl1.SelectTab(tabPage1);
            if (!dstPathPanel21.checkDecryptJB()) return false;

            #region 如果有一次檔案筆數的限制，就要限制
            // -1 means no limit. With a limit of 5 and 6 listed files, the message is shown and
            // validation fails; exactly 5 passes.
            if (exchangeCtrl.exchangeOwner.maxOnceFreeViewFiles() != -1)
            {
                if (exchangeCtrl.exchangeList.Count > exchangeCtrl.exchangeOwner.maxOnceFreeViewFiles())
                {
                    // The message text is a literal formatted with the limit, not a resource
                    // looked up through getResString.
                    String messageFmt = String.Format("一次能轉流通檔案的數量限制為 {0} 筆，請確認筆數後再進行轉流通作業。", exchangeCtrl.exchangeOwner.maxOnceFreeViewFiles());
                    this.dsLib.showSystemMsgBox(this, messageFmt);
                    return false;
                }

            }
            #endregion
            return true;
        }
        #endregion

        #region Private Method
        private void okJB_Click(object sender, EventArgs e)
        {
            if (!checkOKJB())
            {
                return;
            }

            if (!this.dsLib.showSystemCheckMsgBox(this, this.dsLib.getResString("InfoMsg_ExchangeForm_Msg10")))
            {
                return;
            }
            // The conversion runs on a thread from dsLib.newThread, so the click handler returns
            // at once and the UI keeps processing messages.
            this.dsLib.newThread(exchangeCtrl.online_exchangeDo_convert_Void).Start();
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            // Passing true keeps the pending-job confirmation in FormClosing.
            this.Close(true);
        }

        private void ExchangeForm_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
            // Registration lets language changes reach this form; FormClosed removes it again.
            this.dsLib.putToLangUIList(this);

            #region 顯示下載檢視器的URL
            // Links are added once here; changeLanguage clears them before adding again.
            download32Label.Links.Add(0, download32Label.Text.Length, exchangeCtrl.exchangeOwner.getDownloadViewerUrl());
            download64Label.Links.Add(0, download64Label.Text.Length, exchangeCtrl.exchangeOwner.getDownloadViewerUrlX64());
            #endregion
        }

        private void ExchangeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
            // Drops the controller's reference to this form once it is closed.
            exchangeCtrl.exchangeForm = null;
            try
            {
                // Persists the list view state to "<form name>.state" under the user config path,
                // truncating an existing file or creating a new one; any exception is logged and
                // does not block closing.
                byte[] b = fileSelectPanel1.fileListView.SaveState();
                string lf = dsLib.getFormOwner().getUserConfigPath(this.Name + ".state");
                FileStream fs = null;
                if (File.Exists(lf))
                {
                    fs = new FileStream(lf, FileMode.Truncate);
                }
                else
                {
                    fs = new FileStream(lf, FileMode.CreateNew);
                }
                fs.Write(b, 0, b.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                this.dsLib.logException(ex);
            }
        }

        private void ExchangeForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (isInActionTime) return;
            if (e.KeyCode == Keys.Escape)
            {
                this.Close(true);
            }
        }

        private void download32Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link's LinkData, set from the owner's viewer URL, is appended to the server
                // base URL and handed to Process.Start; any failure is only logged.
                System.Diagnostics.Process.Start(exchangeCtrl.exchangeOwner.getServerHttpUrl() + e.Link.LinkData.ToString());
            }
            catch (Exception ex)
            {
                this.dsLib.logException(ex);
            }
        }

        private void download64Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(exchangeCtrl.exchangeOwner.getServerHttpUrl() + e.Link.LinkData.ToString());
            }
            catch (Exception ex)
            {
                this.dsLib.logException(ex);
            }
        }

        /// <summary>
        /// These hide Form.Close rather than override it, so a call through a Form-typed reference
        /// goes to Form.Close and leaves isConfirmClose unchanged. The parameterless version closes
        /// without the job prompt.
        /// </summary>
        public void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        public void Close(Boolean iscc)
        {
            isConfirmClose = iscc;
            base.Close();
        }

        private void ExchangeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Short-circuit order means the job check and the dialog run only when confirmation is
            // wanted; the close is cancelled only if a job is pending and the user declines.
            if (isConfirmClose && exchangeCtrl.online_exchangeDo_hasJob() && !this.dsLib.showSystemCheckMsgBox(this, this.dsLib.getResString("InfoMsg_ExchangeForm_Msg11")))
            {
                e.Cancel = true;
            }
        }

        private void ExchangeForm_Shown(object sender, EventArgs e)
        {
            this.dsLib.formShown(this);
        }
        #endregion
    }
}
