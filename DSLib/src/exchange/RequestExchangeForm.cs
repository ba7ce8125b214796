/*
 * Windows Forms dialog that gathers a request over three tabs: the files to include, date and
 * usage-limit settings, and an issuing group with a reason. It checks these inputs and then starts
 * an upload on a worker thread. The file list lives in exchangeCtrl.requestList, which is shared
 * with ExchangeCtrl; the file panel fills it through the IFileSelectOwner callbacks, and most
 * queries are passed on to exchangeCtrl.exchangeOwner. Callers must run initForm and
 * setExchangeCtrl before the form loads and shows, because the Load, Shown, OK and closing
 * handlers use both. Showing the form fetches the group list, OK runs checkOKJB and then a
 * confirmation before uploading, and closing asks first while a job is pending.
 */
namespace DSLib.com.lanmeno.dslib.form.exchange
{
    using BrightIdeasSoftware;
    using global::DSLib.com.lanmeno.dslib.form.common;
    using global::DSLib.com.lanmeno.dslib.form.common.ctrl;
    using global::DSLib.com.lanmeno.dslib.form.ctrl;
    using global::DSLib.com.lanmeno.dslib.form.exchange.data;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// 申請轉流通視窗
    /// </summary>
    public class RequestExchangeForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel, IExchangeLimitPanel, IDatePanel
    {

        /// <summary>
        /// Library object that supplies resource strings, message boxes, threads and logging. It is
        /// null until initForm runs, and nearly every handler dereferences it.
        /// </summary>
        private DSFormLib dsLib;

        /// <summary>
        /// Thread that ran Load; changeLanguage sets its cultures so that later resource lookups on
        /// that thread use the new language.
        /// </summary>
        private Thread ownerThread;
        /// <summary>
        /// 元件驅動物件
        /// </summary>
        private ExchangeCtrl exchangeCtrl;

        /// <summary>
        /// True between disableDecryptButton and enableDecryptButton; while it is set, the Esc
        /// handler ignores the key.
        /// </summary>
        private bool isInActionTime;

        /// <summary>
        /// Read by FormClosing to decide whether to ask before closing while a job is pending. It
        /// starts true, each Close overload overwrites it, and a close started any other way uses
        /// whatever value was set last.
        /// </summary>
        private bool isConfirmClose = true;

        /// <summary>
        /// Maps each group ID to its bare name. updateGroupRun rebuilds it, and checkOKJB reads it
        /// to fill groupName.
        /// </summary>
        private Hashtable groupTable;

        /// <summary>
        /// Data source for groupCB, with a display column "Name" and a value column "Id". A new
        /// table replaces it on each group refresh.
        /// </summary>
        private DataTable list;

        /// <summary>
        /// Public, so these can be read from outside the class; only checkOKJB assigns them.
        /// </summary>
        public string groupID;
        public string groupName;

        /// <summary>
        /// Designer container that owns the two context menus and the tooltip; Dispose releases it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Hidden column whose cell value comes from the aspect name "getSecuID".
        /// </summary>
        public OLVColumn secuIDCol;
        public TabPage requestPage;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem secuIDSelectAllMI;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem secuIDDeleteFileMI;
        /// <summary>
        /// Both file dialogs allow multiple selection and have DereferenceLinks off, so picking a
        /// shortcut returns the shortcut file itself rather than its target.
        /// </summary>
        public OpenFileDialog browseFileDialog;
        private ContextMenuStrip contextMenuStrip1;
        public ToolStripMenuItem selectAllMI;
        private ToolStripSeparator toolStripSeparator1;
        public ToolStripMenuItem deleteFileMI;
        public TabControl tabControl;
        public TabPage filePage;
        public TabPage infoPage;
        public OpenFileDialog browseSecuIDDialog;
        private GroupBox groupBox2;
        private Label label10;
        private Label label7;
        public Button updateGroupJB;
        public ComboBox groupCB;
        public TextBox becauseTA;
        private Label label1;
        private Label label4;
        private GroupBox groupBox1;
        public FileSelectPanel fileSelectPanel1;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        public Button okJB;
        public Button cancelJB;
        /// <summary>
        /// Serves both as the static hint tooltip for every control and as the validation bubble
        /// that appears next to a field for 5000 ms.
        /// </summary>
        public ToolTip validateTip;
        public ExchangeLimitPanel2 exchangeLimitPanel1;
        public DatePanel2 datePanel2;

        public RequestExchangeForm()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so every control image already exists to be
            // scaled.
            global::DSLib.com.lanmeno.dslib.util.HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

        /// <summary>
        /// 初始化視窗
        /// </summary>
        /// <param name="lib"></param>
        public void initForm(DSFormLib lib)
        {
            // initForm must be called before the form loads, because the Load handler uses dsLib.
            dsLib = lib;
            //是否置於最上層
            TopMost = dsLib.getFormOwner().isAlwaysOnTop();
            // Each panel receives dsLib and this form, and can call back into the form through the
            // interfaces it implements.
            fileSelectPanel1.initFileSelectPanel(dsLib, this);
            datePanel2.initPanel(dsLib, this);
            exchangeLimitPanel1.initPanel(dsLib, this);
            // This supports right-to-left (Hebrew) languages
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// 變更中英文
        /// </summary>
        /// <param name="info"></param>
        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                // ApplyResources without an explicit culture uses CurrentUICulture, so setting it
                // here makes the reload below pick the resources for info. This works only when
                // the call runs on this thread.
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            // The form's own text and layout are reloaded first. The controls and the components
            // container, which holds the menus and the tooltip, are then passed to
            // dsLib.ApplyResouce, and each child panel is told to switch as well.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RequestExchangeForm));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(this.components, resources);
            fileSelectPanel1.changeLanguage(info);
            datePanel2.changeLanguage(info);
            exchangeLimitPanel1.changeLanguage(info);
            // This supports right-to-left (Hebrew) languages
            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// 視窗開啟或隱藏
        /// </summary>
        /// <param name="isVisible"></param>
        public void setVisible(bool isVisible)
        {
            Visible = isVisible;
        }
        /// <summary>
        /// 設置元件驅動物件
        /// </summary>
        /// <param name="ec"></param>
        public void setExchangeCtrl(ExchangeCtrl ec)
        {
            // This must be set before the form is shown, since Shown, OK, FormClosing and
            // FormClosed all dereference exchangeCtrl.
            this.exchangeCtrl = ec;
        }

        /// <summary>
        /// 關閉執行按鈕
        /// </summary>
        public void disableDecryptButton()
        {
            // The flag is set first, so Esc cannot close the form while the buttons are disabled.
            isInActionTime = true;
            okJB.Enabled = false;
            cancelJB.Enabled = false;
            //關閉X
            dsLib.getGUtilCtrl().disableCloseButton(Handle.ToInt32());
        }

        /// <summary>
        /// 打開執行按鈕
        /// </summary>
        public void enableDecryptButton()
        {
            okJB.Enabled = true;
            cancelJB.Enabled = true;
            //打開X
            dsLib.getGUtilCtrl().enableCloseButton(Handle.ToInt32());
            // The flag is cleared last, after the close button is restored.
            isInActionTime = false;
        }

        /// <summary>
        /// Constant answers: false here and true from isRequire, whatever the form's state.
        /// </summary>
        public bool isShowTime()
        {
            return false;
        }

        public bool isRequire()
        {
            return true;
        }

        /// <summary>
        /// These limit, template and file-type queries pass straight to exchangeCtrl.exchangeOwner
        /// and add no logic of their own.
        /// </summary>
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
        
        public List<string> listWMTemplate()
        {
            return exchangeCtrl.exchangeOwner.listWMTemplate();
        }

        public string getFormName()
        {
            return Name;
        }

        public IFileSelectOwner getIFileSelectOwner()
        {
            return this;
        }

        /// <summary>
        /// Returns the shared request list itself, so any change the caller makes alters the files
        /// that will be uploaded.
        /// </summary>
        public List<IData> getFileList()
        {
            return exchangeCtrl.requestList;
        }

        public int getEncryptedFileType(string filename)
        {
            return exchangeCtrl.exchangeOwner.getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return exchangeCtrl.exchangeOwner.getFileSubIconByEncryptedFileType(fullname);
        }

        /// <summary>
        /// Looked up through dsLib at call time, so the text follows the current language.
        /// </summary>
        public string getMsg_InfoMsg_EncryptForm_Msg9()
        {
            return dsLib.getResString("InfoMsg_EncryptForm_Msg9");
        }

        public DSFormLib getDSLib()
        {
            return dsLib;
        }

        /// <summary>
        /// Left empty, so nothing happens when the panel signals the owner.
        /// </summary>
        public void ownerDoing()
        {
        }

        Form IFileSelectOwner.getOwnerForm()
        {
            return this;
        }

        void IFileSelectOwner.addRange(List<IData> range)
        {
            // Items are appended without a duplicate check. Screening happens in
            // checkIsInFileList.
            exchangeCtrl.requestList.AddRange(range);
        }

        void IFileSelectOwner.buildList(bool isTrue)
        {
            // The flag is ignored, and the whole shared request list is rebound each time.
            fileSelectPanel1.fileListView.Objects = exchangeCtrl.requestList;

        }

        /// <summary>
        /// Each item the file panel creates here is a RequestExchangeFile bound to exchangeOwner
        /// and the given path, which the cast in checkIsInFileList relies on.
        /// </summary>
        IData IFileSelectOwner.createDataInstance(string filename)
        {
            return new RequestExchangeFile(dsLib,exchangeCtrl.exchangeOwner,filename);
        }

        /// <summary>
        /// Returning true tells the caller to skip the item. That happens when its path is already
        /// listed, when it lies inside the excluded folder, or when exchangeOwner filters it.
        /// </summary>
        bool IFileSelectOwner.checkIsInFileList(IData data, global::DSLib.com.lanmeno.dslib.form.WaitingCancelForm wf)
        {
            // The cast throws if the item is not a RequestExchangeFile. createDataInstance always
            // builds that type.
            RequestExchangeFile data2 = (RequestExchangeFile)data; 
            // A linear scan over the whole list. Adding 100 files one at a time to an empty list
            // costs up to 0+1+…+99 = 4,950 comparisons.
            foreach (RequestExchangeFile file in this.exchangeCtrl.requestList)
            {
                // Duplicates are matched on the full path with a case-sensitive string comparison.
                if (file.fileInfo.FullName.Equals(data2.fileInfo.FullName))
                {
                    return true;
                }
            }
            // Any path containing this folder segment is reported as already listed, so it is
            // never added.
            if (data2.fileInfo.FullName.IndexOf(Path.DirectorySeparatorChar + ".wnjbk" + Path.DirectorySeparatorChar) >= 0)
            {
                return true;
            }

            // This check runs last, after the two local path tests have already passed.
            if (exchangeCtrl.exchangeOwner.isFilterData_Request(data))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 確認是否能進行申請轉流通
        /// </summary>
        /// <returns></returns>
        public bool checkOKJB()
        {
            //檢查基本資訊頁簽
            tabControl.SelectTab(infoPage);
            //檢查日期
            if (!datePanel2.checkInput())
            {
                // Checks run in tab order: infoPage, then requestPage, then filePage. The first
                // failure returns false and leaves its tab selected, so the faulty field is in
                // view.
                return false;
            }

            // 檢查限制次數/分鐘
            if (!exchangeLimitPanel1.checkInput())
            {
                return false;
            }


            //檢查申請資訊頁簽
            tabControl.SelectTab(requestPage);
            //Step.1 核发单位
            if (groupCB.DataSource == null)
            {
                // DataSource is null before the first group load finishes, and again after a load
                // returns no groups or null. The tip appears 50 pixels above the box for 5000 ms.
                validateTip.Show(dsLib.getResString("InfoMsg_RequestDecryptForm_Msg3"), groupCB, 0, -50, 5000);
                return false;
            }
            // These public fields are set only when validation gets past the group check. They
            // keep the values from the most recent such pass. An ID missing from groupTable yields
            // a null name.
            groupID = (string)groupCB.SelectedValue;
            groupName = (string)groupTable[groupID];

            //Step.2 申请原因
            if (becauseTA.Text.Trim().Length == 0)
            {
                becauseTA.Focus();
                validateTip.Show(dsLib.getResString("InfoMsg_RequestDecryptForm_Msg4"),
                    becauseTA, 60, -50, 5000);
                return false;
            }

            // The empty check trims the text, but this limit counts the raw text including
            // surrounding spaces. For example, 1001 characters is rejected and the message shows
            // 1001.
            if (becauseTA.Text.Length > 1000)
            {
                string mm = string.Format(dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length);
                validateTip.Show(mm,
                    becauseTA, 60, -50, 5000);
                return false;
            }

            //Step.3 &&Step.4
            tabControl.SelectTab(this.filePage);
            // The empty-list check comes before the count limit, so zero files gets its own
            // message rather than a limit message.
            if (exchangeCtrl.requestList.Count == 0)
            {
                dsLib.showSystemMsgBox(this, dsLib.getResString("InfoMsg_RequestExchangeForm_Msg1"));
                return false;
            }

            int maxOnceRequestFreeViewFiles = exchangeCtrl.exchangeOwner.maxOnceRequestFreeViewFiles();
            // A limit of -1 means no limit. With a limit of 50, a list of 51 files is rejected.
            if (maxOnceRequestFreeViewFiles != -1 && exchangeCtrl.requestList.Count > maxOnceRequestFreeViewFiles)
            {
                var mm = string.Format("一次能申請轉流通檔案的數量限制為 {0} 筆，請確認筆數後再進行申請轉流通作業。", maxOnceRequestFreeViewFiles);
                dsLib.showSystemMsgBox(this, mm);
                return false;
            }

            // The network check runs only after all local input is valid, so a network failure is
            // reported only for an otherwise complete request.
            if (!exchangeCtrl.exchangeOwner.isNetworkAlive())
            {
                dsLib.showSystemMsgBox(this, dsLib.getResString("InfoMsg_RequestExchangeForm_Msg2"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 視窗開啟時開啟核發單位更新作業
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestDecryptForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
            // On first show, the group list update is started from a separate thread and passed
            // back to the UI thread. The refresh button runs the same method on the UI thread.
            dsLib.newThread(new ThreadStart(this.updateGroupRun)).Start();
        }

        private void updateGroupJB_Click(object sender, EventArgs e)
        {
            // This runs directly on the UI thread, so the dialog does not respond until
            // listUserGroup returns.
            updateGroupRun();
        }

        /// <summary>
        /// 向server連線取得核發單位資訊，並取得起始單位名稱
        /// </summary>
        public void updateGroupRun()
        {
            // When the call comes from the thread started in Shown, the work is queued to the UI
            // thread with BeginInvoke and the worker returns at once. As a result, listUserGroup
            // also runs on the UI thread on that path.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(updateGroupRun));
                return;
            }
            // The tables are rebuilt on every call, so a refresh fully replaces the earlier
            // groups.
            groupTable = new Hashtable();
            list = new DataTable();
            list.Columns.Add(new DataColumn("Name", typeof(string)));
            list.Columns.Add(new DataColumn("Id", typeof(string)));
            GroupInfo[] gis = exchangeCtrl.exchangeOwner.listUserGroup();
            if (gis != null && gis.Length > 0)
            {
                int i = 0;
                foreach (GroupInfo gi in gis)
                {
                    // The row just added sits at index i, so the indexer and the new row line up;
                    // for the third group, i is 2.
                    list.Rows.Add(list.NewRow());
                    // The displayed text is "Name(ID)" and the bound value is the bare ID.
                    list.Rows[i][0] = gi.Name + "(" + gi.ID + ")";
                    list.Rows[i][1] = gi.ID;
                    // Hashtable.Add throws on a repeated key, so duplicate IDs from listUserGroup
                    // stop the rebuild partway.
                    groupTable.Add(gi.ID, gi.Name);
                    i++;
                }
                groupCB.DataSource = list;
                groupCB.DisplayMember = "Name";
                groupCB.ValueMember = "Id";
                // Activate brings the dialog to the front once the list is bound.
                this.Activate();
            }
            else if (gis != null && gis.Length == 0)
            {
                // An empty array shows a message and moves focus to the now-empty box, while a
                // null result falls to the else branch and clears it without a message.
                dsLib.showSystemMsgBox(this, dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg1"));
                groupCB.DataSource = null;
                groupCB.Focus();
            }
            else
            {
                // A null result clears the selection source, which checkOKJB then reports as no
                // group chosen.
                groupCB.DataSource = null;
            }
        }

        /// <summary>
        /// 取消按鈕按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelJB_Click(object sender, EventArgs e)
        {
            // Passing true makes FormClosing ask for confirmation when a job is pending.
            Close(true);
        }

        /// <summary>
        /// 執行按鈕按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okJB_Click(object sender, EventArgs e)
        {
            // The && short-circuits, so the confirmation box appears only after every check in
            // checkOKJB passes.
            if (checkOKJB()
                && dsLib.showSystemCheckMsgBox(
                        this, dsLib.getResString("InfoMsg_RequestExchangeForm_Msg3")))
            {
                // Uploading runs on its own thread, so the dialog stays responsive. FormClosing
                // checks for a pending job before closing.
                dsLib.newThread(new ThreadStart(this.exchangeCtrl.online_exchangeRequest_Upload)).Start();
            }
        }

        /// <summary>
        /// 開啟視窗事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestExchangeForm_Load(object sender, EventArgs e)
        {
            // The culture is recorded on the thread that loads the form. Until Load runs this is
            // null, and changeLanguage skips the culture step.
            this.ownerThread = Thread.CurrentThread;
            // Registers the form for language changes; FormClosed removes it again.
            dsLib.putToLangUIList(this);
        }

        /// <summary>
        /// 關閉視窗事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestExchangeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Deregistering first stops language changes from reaching a closed form.
            dsLib.removeFromLangUIList(this);
            //移除參考
            this.exchangeCtrl.requestForm = null;
            //保存ListView的狀態
            try
            {
                // ObjectListView's SaveState returns the list view's column state as bytes, which
                // are written out below.
                byte[] b = this.fileSelectPanel1.fileListView.SaveState();
                // For example, the layout file is named "RequestExchangeForm.state" under the user
                // config path.
                string f = dsLib.getFormOwner().getUserConfigPath(Name + ".state");
                FileStream fs = null;
                // An existing file is truncated, otherwise a new one is created. Either way, only
                // the current layout bytes remain.
                if (File.Exists(f))
                {
                    fs = new FileStream(f, FileMode.Truncate);
                }
                else
                {
                    fs = new FileStream(f, FileMode.CreateNew);
                }
                fs.Write(b, 0, b.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a failed save never blocks the close.
                this.dsLib.logException(ex);
            }
        }

        /// <summary>
        /// 按鍵是Esc，則離開視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestDecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so the form receives Esc even when a child
            // control has focus.
            if (!isInActionTime && e.KeyCode ==  Keys.Escape)
            {
                Close(true);
            }
        }

        /// <summary>
        /// This hides Form.Close and only applies through a RequestExchangeForm reference. It
        /// closes without asking, even if a job is pending.
        /// </summary>
        public new void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        /// <summary>
        /// 關閉視窗 
        /// </summary>
        /// <param name="iscc">是否需要詢問</param>
        public void Close(bool iscc)
        {
            // True makes FormClosing ask when a job is pending; false closes without asking.
            isConfirmClose = iscc;
            base.Close();
        }

        /// <summary>
        /// 關閉視窗事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestExchangeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            //離開前先詢問
            if (isConfirmClose && exchangeCtrl.online_exchangeRequest_hasJob())
            {
                // Only a refusal cancels the close. A confirmation, or no pending job, lets it
                // proceed, and FormClosed then saves the list layout.
                if (!dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_RequestDecryptForm_Msg2")))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 申請原因變更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void becauseTA_KeyDown(object sender, KeyEventArgs e)
        {
            // Typing or switching pages hides a validation tip still shown on the reason box.
            validateTip.Hide(becauseTA);
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            validateTip.Hide(becauseTA);
        }

        private void becauseTA_TextChanged(object sender, EventArgs e)
        {
            // Setting Text below raises this handler again. That second pass finds nothing to
            // remove, so it does nothing.
            int ss = becauseTA.SelectionStart;
            int replaceCount = 0;
            bool isInclude = false;
            int ii = -1;
            string ct = becauseTA.Text;
            //移除";" 
            while ((ii = ct.IndexOf(';')) != -1)
            {
                // Each pass removes one match until none remain. For "a;b|c;", this loop removes
                // two characters and the next loop one, giving "abc" with replaceCount 3.
                ct = ct.Remove(ii, 1);
                isInclude = true;
                replaceCount++;
            }
            //移除"|" 
            while ((ii = ct.IndexOf('|')) != -1)
            {
                ct = ct.Remove(ii, 1);
                isInclude = true;
                replaceCount++;
            }
            if (isInclude)
            {
                //顯示警告訊息
                validateTip.Show(dsLib.getResString("Validate_Toolip_Msg2"),
                    becauseTA, 60, -50, 5000);
                becauseTA.Text = ct;
                // The caret moves back by the number of removed characters. For example, "ab;"
                // with the caret at 3 becomes "ab" with the caret at 2.
                becauseTA.SelectionStart = ss - replaceCount;
                becauseTA.ScrollToCaret();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Most text, sizes and positions come from resources through
        /// ApplyResources, which lets changeLanguage reapply them later. This method also wires the
        /// Load, Shown, KeyDown, FormClosing and FormClosed handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RequestExchangeForm));
            this.secuIDCol = new OLVColumn();
            this.requestPage = new TabPage();
            this.groupBox2 = new GroupBox();
            this.label10 = new Label();
            this.label7 = new Label();
            this.updateGroupJB = new Button();
            this.groupCB = new ComboBox();
            this.becauseTA = new TextBox();
            this.label1 = new Label();
            this.label4 = new Label();
            this.contextMenuStrip2 = new ContextMenuStrip(this.components);
            this.secuIDSelectAllMI = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.secuIDDeleteFileMI = new ToolStripMenuItem();
            this.okJB = new Button();
            this.browseFileDialog = new OpenFileDialog();
            this.cancelJB = new Button();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.selectAllMI = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.deleteFileMI = new ToolStripMenuItem();
            this.tabControl = new TabControl();
            this.filePage = new TabPage();
            this.groupBox1 = new GroupBox();
            this.fileSelectPanel1 = new FileSelectPanel();
            this.infoPage = new TabPage();
            this.groupBox4 = new GroupBox();
            this.exchangeLimitPanel1 = new ExchangeLimitPanel2();
            this.groupBox3 = new GroupBox();
            this.datePanel2 = new DatePanel2();
            this.browseSecuIDDialog = new OpenFileDialog();
            this.validateTip = new ToolTip(this.components);
            this.requestPage.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.filePage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.infoPage.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // secuIDCol
            // 
            this.secuIDCol.AspectName = "getSecuID";
            resources.ApplyResources(this.secuIDCol, "secuIDCol");
            this.secuIDCol.IsVisible = false;
            // 
            // requestPage
            // 
            resources.ApplyResources(this.requestPage, "requestPage");
            this.requestPage.Controls.Add(this.groupBox2);
            this.requestPage.Name = "requestPage";
            this.validateTip.SetToolTip(this.requestPage, resources.GetString("requestPage.ToolTip"));
            this.requestPage.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.updateGroupJB);
            this.groupBox2.Controls.Add(this.groupCB);
            this.groupBox2.Controls.Add(this.becauseTA);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.validateTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.ForeColor = Color.Red;
            this.label10.Name = "label10";
            this.validateTip.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.ForeColor = Color.Red;
            this.label7.Name = "label7";
            this.validateTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
            // 
            // updateGroupJB
            // 
            resources.ApplyResources(this.updateGroupJB, "updateGroupJB");
            this.updateGroupJB.Name = "updateGroupJB";
            this.validateTip.SetToolTip(this.updateGroupJB, resources.GetString("updateGroupJB.ToolTip"));
            this.updateGroupJB.UseVisualStyleBackColor = true;
            this.updateGroupJB.Click += new EventHandler(this.updateGroupJB_Click);
            // 
            // groupCB
            // 
            resources.ApplyResources(this.groupCB, "groupCB");
            this.groupCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.groupCB.FormattingEnabled = true;
            this.groupCB.Name = "groupCB";
            this.validateTip.SetToolTip(this.groupCB, resources.GetString("groupCB.ToolTip"));
            // 
            // becauseTA
            // 
            resources.ApplyResources(this.becauseTA, "becauseTA");
            this.becauseTA.BackColor = SystemColors.Info;
            this.becauseTA.Name = "becauseTA";
            this.validateTip.SetToolTip(this.becauseTA, resources.GetString("becauseTA.ToolTip"));
            this.becauseTA.TextChanged += new EventHandler(this.becauseTA_TextChanged);
            this.becauseTA.KeyDown += new KeyEventHandler(this.becauseTA_KeyDown);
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
            // contextMenuStrip2
            // 
            resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");
            this.contextMenuStrip2.Items.AddRange(new ToolStripItem[] {
                this.secuIDSelectAllMI,
                this.toolStripSeparator2,
                this.secuIDDeleteFileMI});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.validateTip.SetToolTip(this.contextMenuStrip2, resources.GetString("contextMenuStrip2.ToolTip"));
            // 
            // secuIDSelectAllMI
            // 
            resources.ApplyResources(this.secuIDSelectAllMI, "secuIDSelectAllMI");
            this.secuIDSelectAllMI.Name = "secuIDSelectAllMI";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // secuIDDeleteFileMI
            // 
            resources.ApplyResources(this.secuIDDeleteFileMI, "secuIDDeleteFileMI");
            this.secuIDDeleteFileMI.Name = "secuIDDeleteFileMI";
            // 
            // okJB
            // 
            resources.ApplyResources(this.okJB, "okJB");
            this.okJB.Name = "okJB";
            this.validateTip.SetToolTip(this.okJB, resources.GetString("okJB.ToolTip"));
            this.okJB.UseVisualStyleBackColor = true;
            this.okJB.Click += new EventHandler(this.okJB_Click);
            // 
            // browseFileDialog
            // 
            this.browseFileDialog.DereferenceLinks = false;
            resources.ApplyResources(this.browseFileDialog, "browseFileDialog");
            this.browseFileDialog.InitialDirectory = "Desktop";
            this.browseFileDialog.Multiselect = true;
            // 
            // cancelJB
            // 
            resources.ApplyResources(this.cancelJB, "cancelJB");
            this.cancelJB.Name = "cancelJB";
            this.validateTip.SetToolTip(this.cancelJB, resources.GetString("cancelJB.ToolTip"));
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new EventHandler(this.cancelJB_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.selectAllMI,
                this.toolStripSeparator1,
                this.deleteFileMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.validateTip.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip"));
            // 
            // selectAllMI
            // 
            resources.ApplyResources(this.selectAllMI, "selectAllMI");
            this.selectAllMI.Name = "selectAllMI";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // deleteFileMI
            // 
            resources.ApplyResources(this.deleteFileMI, "deleteFileMI");
            this.deleteFileMI.Name = "deleteFileMI";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.filePage);
            this.tabControl.Controls.Add(this.infoPage);
            this.tabControl.Controls.Add(this.requestPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.validateTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
            this.tabControl.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // filePage
            // 
            resources.ApplyResources(this.filePage, "filePage");
            this.filePage.Controls.Add(this.groupBox1);
            this.filePage.Name = "filePage";
            this.validateTip.SetToolTip(this.filePage, resources.GetString("filePage.ToolTip"));
            this.filePage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.fileSelectPanel1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.validateTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // fileSelectPanel1
            // 
            resources.ApplyResources(this.fileSelectPanel1, "fileSelectPanel1");
            this.fileSelectPanel1.Name = "fileSelectPanel1";
            this.validateTip.SetToolTip(this.fileSelectPanel1, resources.GetString("fileSelectPanel1.ToolTip"));
            // 
            // infoPage
            // 
            resources.ApplyResources(this.infoPage, "infoPage");
            this.infoPage.Controls.Add(this.groupBox4);
            this.infoPage.Controls.Add(this.groupBox3);
            this.infoPage.Name = "infoPage";
            this.validateTip.SetToolTip(this.infoPage, resources.GetString("infoPage.ToolTip"));
            this.infoPage.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.exchangeLimitPanel1);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            this.validateTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
            // 
            // exchangeLimitPanel1
            // 
            resources.ApplyResources(this.exchangeLimitPanel1, "exchangeLimitPanel1");
            this.exchangeLimitPanel1.Name = "exchangeLimitPanel1";
            this.validateTip.SetToolTip(this.exchangeLimitPanel1, resources.GetString("exchangeLimitPanel1.ToolTip"));
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.datePanel2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.validateTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // datePanel2
            // 
            resources.ApplyResources(this.datePanel2, "datePanel2");
            this.datePanel2.Name = "datePanel2";
            this.validateTip.SetToolTip(this.datePanel2, resources.GetString("datePanel2.ToolTip"));
            // 
            // browseSecuIDDialog
            // 
            this.browseSecuIDDialog.DereferenceLinks = false;
            resources.ApplyResources(this.browseSecuIDDialog, "browseSecuIDDialog");
            this.browseSecuIDDialog.InitialDirectory = "Desktop";
            this.browseSecuIDDialog.Multiselect = true;
            // 
            // RequestExchangeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.okJB);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestExchangeForm";
            this.validateTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosing += new FormClosingEventHandler(this.RequestExchangeForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.RequestExchangeForm_FormClosed);
            this.Load += new EventHandler(this.RequestExchangeForm_Load);
            this.Shown += new EventHandler(this.RequestDecryptForm_Shown);
            this.KeyDown += new KeyEventHandler(this.RequestDecryptForm_KeyDown);
            this.requestPage.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.contextMenuStrip2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.filePage.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.infoPage.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
