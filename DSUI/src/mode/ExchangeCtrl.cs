/*
 * Adapts the application's singleton services (GUICtrl, NetCtrl, ConfigListCtrl, DSSettingCtrl,
 * WMTemplateCtrl) to IExchangeFormOwner, so that the library-side exchange controller built in the
 * constructor can reach network, configuration, logging and UI functions through this object. The
 * online_exchangeDo and online_exchangeRequest entry points forward straight to that inner
 * controller. The query window is driven here instead: online_exchangeQuery opens it and binds
 * queryList, online_exchangeQuery_reloadList refills that same list from the server, and the
 * Exchange, Clean and AutoClean methods loop over its entries under a cancellable waiting form,
 * count results and report a summary. vaultList is shared state that initBeforeShowForm refreshes
 * and that isInVault and both filter methods read. canDistributeFile must be set by an
 * initLoginInfo method before the matching setLoginSuccessUI runs.
 */
using System;
using DSLib.com.lanmeno.dslib.form.exchange;
using System.Collections.Generic;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.watermark;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.form.exchange;
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSShared.com.lanmeno.dsclient.vault;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using IData = DSLib.com.lanmeno.dslib.form.ctrl.IData;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    public class ExchangeCtrl:BaseCtrl,IExchangeFormOwner
    {
        /// <summary>
        /// Stays false until offline_initLoginInfo or online_initLoginInfo copies the session's
        /// CanFreeViewer flag; the login UI methods read it to decide which exchange menu items to
        /// show.
        /// </summary>
        public bool canDistributeFile = false;
        /// <summary>
        /// Library controller that receives this object as its owner; the exchangeDo,
        /// exchangeRequest and logout entry points below only forward to it.
        /// </summary>
        private DSLib.com.lanmeno.dslib.form.exchange.data.ExchangeCtrl exchangeCtrl;
        public List<ExchangeFile> exchangeList;
        public List<SecuIDFile> secuIDList;
        public List<ExchangeFile> requestList;
        public string uploadID;
        /// <summary>
        /// Null until online_exchangeQuery creates it. The list view is bound to this instance, so
        /// reloadList clears and refills it in place rather than replacing it.
        /// </summary>
        public List<QueryExchangeFile> queryList;
        /// <summary>
        /// Starts empty so that isInVault and the filters work before any refresh;
        /// initBeforeShowForm replaces the whole list rather than appending to it.
        /// </summary>
        private List<Vault> vaultList = new List<Vault>();
        public ExchangeCtrl(){
            // Reads dsFormLib from GUICtrl, so GUICtrl must already hold its form library when
            // this object is created.
            exchangeCtrl = new DSLib.com.lanmeno.dslib.form.exchange.data.ExchangeCtrl(GUICtrl.getInstance().dsFormLib,this);
        }
        public void debug(string msg,params object[] args) {
            // The message is formatted with the given arguments before it is sent through the
            // agent broker's remote adapter; string.Format throws if msg names more placeholders
            // than args supplies.
            string msg1 = string.Format (msg, args);
            GUICtrl.getInstance ().agentBroker.getRemoteObjAdapter ().debugMsg (msg1);
        }
        public bool isDebug() {
            return DSSettingCtrl.getInstance ().isDebug ();
        }
        public string getKeyFromHostKeyFile(string filename) {
            return new SecuIDCtrl ().getKeyFromHostKeyFile_New (filename);
        }
        public int getLimitUnit() {
            // Returns -1 when NetCtrl has no read-only limit. getLimitQty makes its own separate
            // query, so the unit and the quantity come from two calls.
            DateLmt readLmt = NetCtrl.getInstance ().getReadOnlyFileLmt ();
            if (readLmt == null) {
                return -1;
            } else {
                return readLmt.Unit;
            }
        }
        public int getLimitQty() {
            DateLmt readLmt = NetCtrl.getInstance ().getReadOnlyFileLmt ();
            if (readLmt == null) {
                return -1;
            } else {
                return readLmt.Qty;
            }
        }
        public string getPrivateKey() {
            return NetCtrl.getInstance().sessionData.privateKey;
        }
        public int getEncryptedFileType(string filename) {
            return GUICtrl.getInstance ().getDSCoreBroker ().getEncryptedFileType (filename);
        }
        public string getFileSubIconByEncryptedFileType(string fullname) {
            return GUICtrl.getInstance ().getDSCoreBroker ().getFileSubIconByEncryptedFileType (fullname);
        }
        public bool isFilterData(IData data) {
            // The filter checks against the vaultList snapshot taken at the last
            // initBeforeShowForm call.
            return GUICtrl.getInstance ().modeCtrl.filterCtrl.isFilterData_Exchange2 (vaultList, data);
        }
        public bool isFilterData_Request(IData data) {
            return GUICtrl.getInstance ().modeCtrl.filterCtrl.isFilterData_RequestExchange2 (vaultList, data);
        }
        
        public string getServerHttpUrl() {
            return NetCtrl.getInstance ().getServerHttpUrl ();
        }
        public string getDownloadViewerUrl() {
            // Only an OnlineMC mode controller holds viewer URLs; with any other mode controller
            // both getters return an empty string.
            if (GUICtrl.getInstance ().modeCtrl is OnlineMC) {
                return ((OnlineMC)GUICtrl.getInstance ().modeCtrl).downloadViewerUrl;
            }
            return "";
        }
        public string getDownloadViewerUrlX64() {
            if (GUICtrl.getInstance ().modeCtrl is OnlineMC) {
                return ((OnlineMC)GUICtrl.getInstance ().modeCtrl).downloadViewerUrlX64;
            }
            return "";
        }
        public void log_InfoForFreeViewer(int type,long startTime,long endTime,int openTimes,string hostID, string fileSignature,string filename,string dstFilename) {
            GUICtrl.getInstance ().modeCtrl.logMgr.log_InfoForFreeViewer (false, type, startTime, endTime, openTimes, hostID, fileSignature, filename, dstFilename);
        }
        public void triggerSyncLogToServer() {
            // 全域模式不紀錄任何
            if (GUICtrl.getInstance ().isGodMode) {
                return;
            }
            GUICtrl.getInstance ().modeCtrl.logMgr.triggerSyncLogToServer ();
        }
        public bool isNetworkAlive() {
            // Only State_Connected counts as alive; every other connection state returns false.
            if (NetCtrl.getInstance ().connectState != NetCtrl.State_Connected) {	
                return false;
            }
            return true;
        }
        public DSLib.com.lanmeno.dslib.form.ctrl.GroupInfo[] listUserGroup() {
            // A null result from NetCtrl is passed on as null. Otherwise each DSGroup is copied by
            // Name and ID into a library GroupInfo at the same index, so an empty array yields an
            // empty array.
            DSGroup[] groups = NetCtrl.getInstance ().listUserGroup ();
            if (groups == null) {
                return null;
            }
            DSLib.com.lanmeno.dslib.form.ctrl.GroupInfo[] groups1 = new DSLib.com.lanmeno.dslib.form.ctrl.GroupInfo[groups.Length];
            int i = 0;
            foreach (DSGroup group in groups) {
                groups1 [i] = new DSLib.com.lanmeno.dslib.form.ctrl.GroupInfo ();
                groups1 [i].Name = group.Name;
                groups1 [i].ID = group.ID;
                i++;
            }
            return groups1;
        }
        public bool isGeneralErrorCode(int errCode) {
            return NetCtrl.getInstance ().isGeneralErrorCode (errCode);
        }
        public void setNotifyIconBalloonTip(string msg) {
            GUICtrl.getInstance ().setNotifyIconBalloonTip (msg);
        }

        public int requestDistributeFiles(List<IData> requestList,string groupID,string groupName,string reason,long startTime,long endTime,int openTimes,
            string password,string macAddress,int acl,string wmTemplate,string[] filenames,string uploadId) {
            // All arguments are forwarded unchanged to NetCtrl's requestDistributeFiles_1016, and
            // its integer result is returned as is.
            return NetCtrl.getInstance ().requestDistributeFiles_1016 (requestList, groupID, groupName, reason, startTime, endTime, openTimes, password, macAddress, acl, wmTemplate, filenames, uploadId);
        }
        public string uploadFiles(IUploadData data,string fullfilename) {
            // Progress events are relayed to the upload data. Its return value is written to
            // e.isCancel, so returning true from uploadProgressChange asks NetCtrl to stop the
            // upload. uploadFilesByUploadID below relays progress the same way.
            return NetCtrl.getInstance ().uploadFiles (data, fullfilename, delegate(object sender, UploadProgressChangedEventArgs e) {
                e.isCancel = data.uploadProgressChange (e.bytesUploads,e.totalBytesToUpload,e.progressPercentage);
            }, null);
        }
        public int uploadFilesByUploadID(IUploadData data, string fulfilename, string uploadID) {            
            return NetCtrl.getInstance ().uploadFilesByUploadID (data, fulfilename, uploadID, delegate (object sender, UploadProgressChangedEventArgs e) {
                e.isCancel = data.uploadProgressChange (e.bytesUploads, e.totalBytesToUpload, e.progressPercentage);
            }, null);
        }
        public int maxOnceFreeViewFiles() {
            return ConfigListCtrl.getInstance ().MaxOnceFreeViewFiles;
        }
        public int maxOnceRequestFreeViewFiles() {
            return ConfigListCtrl.getInstance ().MaxOnceRequestFreeViewFiles;
        }
        public long maxUploadFileSize() {
            // -1 is passed through unscaled, and any other value is converted from MB to bytes.
            // The 1024L literals make the product long: 4096 MB gives 4294967296 bytes, which
            // would overflow an int. 100 MB gives 104857600.
            if (ConfigListCtrl.getInstance ().MaxUploadFileSizeMB == -1) {
                return -1;
            } else {
                return ConfigListCtrl.getInstance ().MaxUploadFileSizeMB * 1024L * 1024L;
            }
        }
        public void initBeforeShowForm() {
            // Called before a form is shown so that vault checks use the current vault list.
            vaultList = VaultHelper.queryVaultList ();
        }
        public bool isInVault(string path) {
            return VaultHelper.isInVault (vaultList, path);
        }
        public List<string> listWMTemplate() {
            return WMTemplateCtrl.getInstance ().listWMTemplate ();
        }
        public static void initUI() {
            // Hides the separator and the exchange and client-ID menu items. The login success
            // methods below turn on again only the items their mode allows.
            Form1 mainForm = GUICtrl.getInstance ().mainForm;
            mainForm.toolStripSeparator2.Visible = false;
            mainForm.exchangeDoMI.Visible = false;
            mainForm.exchangeWorkMI.Visible = false;
            mainForm.buildClientIDMI.Visible = false;
        }
        public void current_setLoginSuccessUI() {
            //設定介面
            Form1 mainForm = GUICtrl.getInstance ().mainForm;
            // Only the client-ID item and the separator are shown here; the exchange items keep
            // the state they already had.
            mainForm.buildClientIDMI.Visible = true;
            mainForm.buildClientIDMI.Enabled = true;
            mainForm.toolStripSeparator2.Visible = true;        
        }
        public void offline_setLoginSuccessUI() {
            //設定介面
            Form1 mainForm = GUICtrl.getInstance ().mainForm;
            // When distribution is not allowed, nothing is changed, so the items keep whatever
            // state initUI or an earlier call left them in.
            if (canDistributeFile) {
                mainForm.toolStripSeparator2.Visible = true;
                mainForm.exchangeDoMI.Visible = true;
                mainForm.exchangeDoMI.Enabled = true;
                mainForm.exchangeWorkMI.Visible = false;
            }
        }
        public void offline_initLoginInfo() {
            canDistributeFile = NetCtrl.getInstance ().sessionData.userSetting.CanFreeViewer;
        }
        public void online_setLoginSuccessUI() {
            //設定介面
            Form1 mainForm = GUICtrl.getInstance ().mainForm;
            // Exactly one of exchangeDoMI and exchangeWorkMI ends up visible, depending on
            // canDistributeFile.
            if (canDistributeFile) {
                mainForm.toolStripSeparator2.Visible = true;
                mainForm.exchangeDoMI.Visible = true;
                mainForm.exchangeDoMI.Enabled = true;
                mainForm.exchangeWorkMI.Visible = false;
            } else {
                mainForm.toolStripSeparator2.Visible = true;
                mainForm.exchangeDoMI.Visible = false;
                mainForm.exchangeDoMI.Enabled = false;
                mainForm.exchangeWorkMI.Visible = true;
                mainForm.exchangeWorkMI.Enabled = true;
                //一般都可用
                mainForm.exchangeRequestMI.Enabled = true;
                mainForm.exchangeQueryMI.Enabled = true;
            }
        }
        public void online_initLoginInfo() {
            canDistributeFile = NetCtrl.getInstance ().sessionData.userSetting.CanFreeViewer;
        }
        public void online_setLogoutSuccessUI() {
            exchangeCtrl.setLogoutSuccessUI();
        }
        //流通
        public bool online_exchangeDo_hasWorkingForm(){
            return exchangeCtrl.online_exchangeDo_hasWorkingForm();
        }
        public bool online_exchangeDo_hasJob(){
            return exchangeCtrl.online_exchangeDo_hasJob ();
        }
        /**
         * 會自動選擇開啟顯示表單
         * 或是詢問使用者是否覆蓋舊的表單
         */
        public void online_exchangeDo() {
            exchangeCtrl.online_exchangeDo();
        }
        public void online_exchangeDo_convert_Void() {
            exchangeCtrl.online_exchangeDo_convert_Void();            
        }
        /**
         * 轉換(先產生批次檔,在執行)
         */
        public void online_exchangeDo_convert() {
            exchangeCtrl.online_exchangeDo_convert();            
        }
        //發流通申請
        public bool online_exchangeRequest_hasWorkingForm(){
            return exchangeCtrl.online_exchangeRequest_hasWorkingForm();
        }
        public bool online_exchangeRequest_hasJob() {
            return exchangeCtrl.online_exchangeRequest_hasJob();
        }
        public void online_exchangeRequest(){
            exchangeCtrl.online_exchangeRequest();
        }
		
        public void online_exchangeRequest_Upload() {
            exchangeCtrl.online_exchangeRequest_Upload();            
        }
        /**
         * 發出流通請求
         */
        public void online_exchangeRequest_Do() {
            exchangeCtrl.online_exchangeRequest_Do();            
        }

        /// <summary>
        /// 流通報表查詢
        /// </summary>
        public void online_exchangeQuery() {
            //開啟視窗            
            if (GUICtrl.getInstance().queryExchangeForm !=null) {
                return;
            }
            // A fresh empty list is created and the vault list is refreshed before the form is
            // built. The form is shown empty; rows appear only when
            // online_exchangeQuery_reloadList runs.
            queryList = new List<QueryExchangeFile>();
            initBeforeShowForm();
            GUICtrl.getInstance().queryExchangeForm = new QueryExchangeForm();
            QueryExchangeForm form = GUICtrl.getInstance().queryExchangeForm;
            //form特定成目前的物件
            form.setExchangeCtrl(this);
            form.fileListView.SetObjects(queryList);
            form.buildList(true);
            GUICtrl.getInstance().dsFormLib.showForm(form);
        }
        public void online_exchangeQuery_reloadList() {
            // Needs the query form and queryList that online_exchangeQuery created.
            QueryExchangeForm form = GUICtrl.getInstance().queryExchangeForm;
            //讀取列表
            WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg12")); // Please wait while downloading 
            //清除舊表單
            queryList.Clear();
            form.buildList(true);
            try {
                ClientStub_CSharp.FreeViewerFileItemInfo[] files = NetCtrl.getInstance ().listReqDistributeFiles ();
                // A null result is reported as a load failure. The waiting form is closed first so
                // the message box is not covered by it.
                if (files == null) {
                    GUICtrl.getInstance().closeWaitingForm(waitForm);
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg13"));
                    return;
                }
                // The server items are converted and added into the list already bound to the
                // view; buildList then shows them.
                QueryExchangeFile.readFromClientStub(files, queryList);
                form.buildList(true);
                //顯示UI
                GUICtrl.getInstance().closeWaitingForm(waitForm);
            } catch (Exception ex) {
                //顯示UI
                GUICtrl.getInstance().closeWaitingForm(waitForm);
                // The same resource message as the null case is shown, this time with the
                // exception attached, after it has been logged.
                Logger.getInstance().logException(ex);

                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg13"), ex);
                return;
            }
        }

        public void online_exchangeQuery_Exchange_Void() {
            QueryExchangeForm form = GUICtrl.getInstance().queryExchangeForm;
            // The decrypt button stays disabled for the whole run so the operation cannot be
            // started again while it is working.
            form.decryptJB.Enabled = false;
            online_exchangeQuery_Exchange();
            form.decryptJB.Enabled = true;
        }
        public void online_exchangeQuery_Exchange() {
            QueryExchangeForm form = GUICtrl.getInstance().queryExchangeForm;
            // The destination folder is checked against the vault list loaded when the form
            // opened; a destination inside a vault stops the run before any file is touched.
            if (isInVault(form.destDir)) {
                GUICtrl.getInstance().showSystemMsgBox("所指定的目的資料夾在 Vault 裏面，所以無法進行轉流通作業。");
                return;
            }

            //取得所有的資料夾
            List<QueryExchangeFile> selectedList = new List<QueryExchangeFile>();
            // The selection is copied first, which fixes the total used in the progress text and
            // in the summary even though the list is rebuilt later.
            foreach (QueryExchangeFile item in form.fileListView.SelectedObjects) {
                    selectedList.Add(item);
            }
            //先初始化畫面
            WaitingCancelForm waitingCancelForm = GUICtrl.getInstance().showWaitingCancelForm(form,"");

            //使用目前的目的檔案
            int okCount = 0;
            int failCount = 0;
            int posCount = 0;

            //取得識別碼
            string privateKey = NetCtrl.getInstance().sessionData.privateKey;

            //cancel all的時候
            bool toMuchFile = false;
            bool macIDNotMatch = false;
            bool dateTimeIsOut = false;
            // The cancel flag is checked before each file, so a file already started is finished
            // before the loop stops.
            foreach (QueryExchangeFile fileData in selectedList) {
                //看是否有被取消
                if (waitingCancelForm.isCancel) {
                    break;
                }

                // ++posCount makes the position 1-based, for example "3 / 10" for the third of ten
                // selected files.
                string msg1 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg14"),
                    ++posCount, selectedList.Count, fileData.fileInfo.FullName);
                waitingCancelForm.setMsg(msg1);

                //設定
                fileData.setQueryExchangeForm(form);

                //開始轉換
                bool isOk = fileData.exchangeFile(form.destDir,privateKey,waitingCancelForm, ref dateTimeIsOut, ref macIDNotMatch, ref toMuchFile);
                if (isOk) {
                    okCount++;
                } else {
                    failCount++;
                }
                // Once exchangeFile reports too many files, the run is marked as cancelled so that
                // the summary below uses the cancelled message with a skipped count.
                if (toMuchFile) {
                    waitingCancelForm.isCancel = true;
                    break;
                }
            }
            //reload
            form.buildList(true);
            // The cancel state and the work time are read from the waiting form while it is still
            // open; it is closed on the next line.
            bool isCancel = waitingCancelForm.isCancel;

            GUICtrl.getInstance().closeWaitingCancelForm(waitingCancelForm);

            if (isCancel) {
                // The skipped count is total minus ok minus fail. For example, 10 selected with 4
                // ok and 1 failed when cancelled reports 5 not processed.
                string msg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg15"), okCount, failCount, selectedList.Count - okCount - failCount);
                // The same summary goes to the agent debug channel with the waiting form's elapsed
                // time in whole milliseconds.
                GUICtrl.getInstance().agent_Debug(msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(form, msg2, MessageBoxIcon.Information);
            } else {
                string msg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_ExchangeCtrl_Msg16"), okCount, failCount);
                GUICtrl.getInstance().agent_Debug(msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(form, msg2, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Uses the same loop as online_exchangeQuery_Exchange but calls candelFile on each
        /// selected entry. There is no vault check and no early stop other than user cancel.
        /// </summary>
        public void online_exchangeQuery_Clean() {
            QueryExchangeForm form = GUICtrl.getInstance().queryExchangeForm;

            //取得所有的資料夾
            List<QueryExchangeFile> selectedList = new List<QueryExchangeFile>();
            foreach (QueryExchangeFile item in form.fileListView.SelectedObjects) {
                selectedList.Add(item);
            }
            //先初始化畫面
            WaitingCancelForm waitingCancelForm = GUICtrl.getInstance().showWaitingCancelForm(form,"");

            //使用目前的目的檔案
            int okCount = 0;
            int failCount = 0;
            int posCount = 0;

            foreach (QueryExchangeFile data in selectedList) {
                //看是否有被取消
                if (waitingCancelForm.isCancel) {
                    break;
                }

                // Progress and summary text for this method and for AutoClean come from the
                // InfoMsg_DecryptCtrl resource keys.
                string msg1 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg17"),
                    ++posCount, selectedList.Count, data.fileInfo.FullName);
                waitingCancelForm.setMsg(msg1);

                //設定
                data.setQueryExchangeForm(form);

                //開始轉換
                bool isOk = data.candelFile();
                if (isOk) {
                    okCount++;
                } else {
                    failCount++;
                }
            }
            //reload
            form.buildList(true);
            bool isCancel = waitingCancelForm.isCancel;

            GUICtrl.getInstance().closeWaitingCancelForm(waitingCancelForm);

            // As with exchange, a cancelled run also reports how many selected entries were never
            // reached.
            if (isCancel) {
                string msg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg18"), okCount, failCount, selectedList.Count - okCount - failCount);
                GUICtrl.getInstance().agent_Debug(msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(form, msg2, MessageBoxIcon.Information);
            } else {
                string msg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg19"), okCount, failCount);
                GUICtrl.getInstance().agent_Debug(msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(form, msg2, MessageBoxIcon.Information);
            }
        }
        public bool online_exchangeQuery_NeedAutoClean() {
            // Returns false for a null or empty list. Otherwise it returns true as soon as any
            // entry reports canAutoCancel.
            if ((queryList == null) || (queryList.Count == 0)) {
                return false;
            }
            foreach (QueryExchangeFile data in queryList) {
                if (data.canAutoCancel()) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 自動刪除
        /// </summary>
        public void online_exchangeQuery_AutoClean() {
            QueryExchangeForm form = GUICtrl.getInstance ().queryExchangeForm;

            //取得所有的資料夾
            List<QueryExchangeFile> selectedList = queryList;
            //先初始化畫面
            WaitingCancelForm waitingCancelForm = GUICtrl.getInstance ().showWaitingCancelForm (form,"");

            //使用目前的目的檔案
            int okCount = 0;
            int failCount = 0;
            int posCount = 0;

            foreach (QueryExchangeFile data in selectedList) {
                //看是否有被取消
                if (waitingCancelForm.isCancel) {
                    break;
                }

                string msg1 = string.Format (GUICtrl.getInstance ().getResString ("InfoMsg_DecryptCtrl_Msg17"),
                    ++posCount, selectedList.Count, data.fileInfo.FullName);
                waitingCancelForm.setMsg (msg1);

                //設定
                data.setQueryExchangeForm (form);

                //開始轉換
                bool isOk = data.autoCancelFile ();
                if (isOk) {
                    okCount++;
                } else {
                    failCount++;
                }
            }
            //reload
            form.buildList (true);
            bool isCancel = waitingCancelForm.isCancel;

            GUICtrl.getInstance ().closeWaitingCancelForm (waitingCancelForm);

            if (isCancel) {
                // When cancelled, entries after the stopping point are reported as not processed,
                // counted from the full queryList size.
                string msg2 = string.Format (GUICtrl.getInstance ().getResString ("InfoMsg_DecryptCtrl_Msg18"), okCount, failCount, selectedList.Count - okCount - failCount);
                GUICtrl.getInstance ().agent_Debug (msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance ().showSystemMsgBox (form, msg2, MessageBoxIcon.Information);
            } else {
                string msg2 = string.Format (GUICtrl.getInstance ().getResString ("InfoMsg_DecryptCtrl_Msg19"), okCount, failCount);
                GUICtrl.getInstance ().agent_Debug (msg2 + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance ().showSystemMsgBox (form, msg2, MessageBoxIcon.Information);
            }

            // The query window is closed after the summary has been shown, whether or not the run
            // was cancelled.
            form.Close (false);
        }
    }
}
