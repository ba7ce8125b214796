/*
 * Adapts the desktop client's singletons to the decryption form library. The class implements
 * IDecryptFormOwner, and the library's DecryptCtrl is built in the constructor with this object as
 * its owner, so the library calls back here for keys, settings, filters, logging, uploads and
 * server requests. At login, an initLoginInfo method sets canDecryptFiles, and then a
 * setLoginSuccessUI method shows the matching menu items. Decrypt and request actions go to the
 * library. The query window for earlier requests runs here: online_decryptQuery creates queryList
 * and the form, and the reload, decrypt, clean and auto-clean methods then work on that same list
 * and form.
 */
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.vault;
using DSUI.com.lanmeno.dsclient.ui.alert;
using DSUI.com.lanmeno.dsclient.ui.form.decrypt;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IData = DSLib.com.lanmeno.dslib.form.ctrl.IData;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Many interface members just forward to the GUICtrl, NetCtrl, ConfigListCtrl or settings
    /// singletons. The fields vaultList, lockAlertRule and queryList carry state from one call to
    /// the next.
    /// </summary>
    public class DecryptCtrl : BaseCtrl, IDecryptFormOwner
    {
        public delegate void DecryptDo_SelectFiles(string[] selectFiles);
        public delegate void DecryptRequest_SelectFiles(string[] selectFiles);

        /// <summary>
        /// Set only by the two initLoginInfo methods in this class and read by both
        /// setLoginSuccessUI methods. Until an initLoginInfo method runs it is false, so the direct
        /// decrypt entry stays hidden.
        /// </summary>
        public bool canDecryptFiles = false;

        private DSLib.com.lanmeno.dslib.form.decrypt.data.DecryptCtrl decryptCtrl;

        /// <summary>
        /// Bound in the constructor to decryptDo_SelectFiles and decryptRequest_SelectFiles, which
        /// pass a file selection straight to the library's online decrypt and request actions.
        /// </summary>
        public DecryptDo_SelectFiles myDecryptDo_SelectFiles;
        public DecryptRequest_SelectFiles myDecryptRequest_SelectFiles;

        private AlertRule lockAlertRule;


        public DecryptCtrl()
        {
            // The library controller gets this object as its owner, so its calls to the owner
            // interface come back into the methods below.
            decryptCtrl = new DSLib.com.lanmeno.dslib.form.decrypt.data.DecryptCtrl(GUICtrl.getInstance().dsFormLib, this);
            myDecryptDo_SelectFiles = decryptDo_SelectFiles;
            myDecryptRequest_SelectFiles = decryptRequest_SelectFiles;
        }

        public void decryptDo_SelectFiles(string[] selectFiles)
        {
            online_decryptDo(selectFiles);
        }

        public void decryptRequest_SelectFiles(string[] selectFiles)
        {
            online_decryptRequest(selectFiles);
        }

        /// <summary>
        /// Formats msg with args through string.Format and sends the resulting single string to the
        /// remote adapter's debugMsg, so the placeholders in msg must match the arguments given.
        /// </summary>
        public void debug(string msg, params object[] args)
        {
            string msg1 = string.Format(msg, args);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().debugMsg(msg1);
        }

        public bool isDebug()
        {
            return DSSettingCtrl.getInstance().isDebug();
        }

        public string getPrivateKey()
        {
            return NetCtrl.getInstance().sessionData.privateKey;
        }

        public int getEncryptedFileType(string filename)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(fullname);
        }

        /// <summary>
        /// Both log methods return early when isGodMode is set. Otherwise a failure passes status 2
        /// with no destination name, and a success passes status 1 with the destination file name.
        /// </summary>
        public void logClientDecryptFiles_Fail(string filename)
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientDecryptFiles(false, 2, filename, null);
        }

        public void logClientDecryptFiles_Success(string filename, string dstFilename)
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientDecryptFiles(false, 1, filename, dstFilename);
        }

        /// <summary>
        /// Skipped when isGodMode is set, like the log methods above.
        /// </summary>
        public void triggerSyncLogToServer()
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.triggerSyncLogToServer();
        }

        public bool UISetting_isDontShowDecryptMsg()
        {
            return UISettingCtrl.getInstance().isDontShowDecryptMsg();
        }

        public void UISetting_setDontShowDecryptMsg(int  flag)
        {
            UISettingCtrl.getInstance().setDontShowDecryptMsg(flag);
        }

        public bool UIMode_isShowAfterDecryptMsg()
        {
            return GUICtrl.getInstance().modeCtrl.uiMode.isShowAfterDecryptMsg();
        }

        /// <summary>
        /// Starts empty and is replaced by initBeforeShowForm. isFilterData, isFilterData_Upload
        /// and isInVault all test against the list loaded last, so a call made before any form is
        /// prepared sees an empty list.
        /// </summary>
        private List<Vault> vaultList = new List<Vault>();
        public bool isFilterData(IData data)
        {
            return GUICtrl.getInstance().modeCtrl.filterCtrl.isFilterData_Decrypt(vaultList, data);
        }

        public string uploadFiles(IUploadData data, string fullfilename)
        {
            // On every progress event the callback copies the upload data's return value into
            // e.isCancel, so the IUploadData object sets the cancel flag each time.
            return NetCtrl.getInstance().uploadFiles(
                data, fullfilename,
                delegate(object sender, UploadProgressChangedEventArgs e)
                {
                    e.isCancel = data.uploadProgressChange(e.bytesUploads, e.totalBytesToUpload, e.progressPercentage);
                },
                null);
        }

        /// <summary>
        /// Same progress wiring as uploadFiles, but tied to an existing uploadID; returns NetCtrl's
        /// int result.
        /// </summary>
        public int uploadFilesByUploadID(IUploadData data, string fulfilename, string uploadID)
        {
            return NetCtrl.getInstance().uploadFilesByUploadID(
                data, fulfilename, uploadID,
                delegate (object sender, UploadProgressChangedEventArgs e)
                {
                    e.isCancel = data.uploadProgressChange(e.bytesUploads, e.totalBytesToUpload, e.progressPercentage);
                },
                null);
        }

        /// <summary>
        /// True only when NetCtrl reports State_Connected; any other connection state gives false.
        /// </summary>
        public bool isNetworkAlive()
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
                return false;
            return true;
        }

        /// <summary>
        /// Returns null when NetCtrl returns null. Otherwise builds a GroupInfo array of the same
        /// length and order, copying only Name and ID, so an empty group array gives an empty
        /// result.
        /// </summary>
        public GroupInfo[] listUserGroup()
        {
            DSGroup[] groups = NetCtrl.getInstance().listUserGroup();
            if (groups == null)
                return null;
            GroupInfo[] gs = new GroupInfo[groups.Length];
            int i = 0;
            foreach (DSGroup g in groups)
            {
                gs[i] = new GroupInfo();
                gs[i].Name = g.Name;
                gs[i].ID = g.ID;
                ++i;
            }
            return gs;
        }

        /// <summary>
        /// Passes every argument unchanged to NetCtrl's requestDecryptFiles_1016 and returns its
        /// int result.
        /// </summary>
        public int requestDecryptFiles(List<IData> requestList, string groupID, string groupName, long startTime, string because, string uploadID)
        {
            return NetCtrl.getInstance().requestDecryptFiles_1016(requestList, groupID, groupName, startTime, because, uploadID);
        }

        public bool isGeneralErrorCode(int errCode)
        {
            return NetCtrl.getInstance().isGeneralErrorCode(errCode);
        }

        public void setNotifyIconBalloonTip(string msg)
        {
            GUICtrl.getInstance().setNotifyIconBalloonTip(msg);
        }

        /// <summary>
        /// Uses the request-decrypt filter instead of the decrypt filter, checked against the same
        /// vaultList as isFilterData.
        /// </summary>
        public bool isFilterData_Upload(IData data)
        {
            return GUICtrl.getInstance().modeCtrl.filterCtrl.isFilterData_RequestDecrypt(vaultList, data);
        }

        public int maxOnceDecryptFiles()
        {
            return ConfigListCtrl.getInstance().MaxOnceDecryptFiles;
        }

        public int maxOnceRequestDecryptFiles()
        {
            return ConfigListCtrl.getInstance().MaxOnceRequestDecryptFiles;
        }

        /// <summary>
        /// A configured value of -1 is returned unchanged. Any other value is converted from
        /// megabytes to bytes in long arithmetic: for example, 4096 MB gives 4096 * 1024 * 1024 =
        /// 4,294,967,296, which would not fit in an int.
        /// </summary>
        public long maxUploadFileSize()
        {
            if (ConfigListCtrl.getInstance().MaxUploadFileSizeMB == -1)
                return -1;

            return ConfigListCtrl.getInstance().MaxUploadFileSizeMB * 1024L * 1024L;
        }

        /// <summary>
        /// Returns true at once in god mode. Once canDo_Rule denies a request, the denying rule is
        /// kept in lockAlertRule, and every later call returns false without asking the alert
        /// manager again, until initBeforeShowForm clears it. An alert lock entry with status 3 is
        /// logged whenever a rule comes back, even when the call is still allowed.
        /// </summary>
        public bool canDo(IData data)
        {
            if (GUICtrl.getInstance().isGodMode)
            {
                return true;
            }
            if (lockAlertRule != null)
            {
                return false;
            }
            AlertRule alertRule = null;
            bool result = GUICtrl.getInstance().modeCtrl.alertMgr.canDo_Rule(1, ref alertRule);
            if (!result)
            {
                this.lockAlertRule = alertRule;
            }
            if (alertRule != null)
            {
                AlertLock alertLock = GUICtrl.getInstance().modeCtrl.alertMgr.getAlertLock(1);
                GUICtrl.getInstance().modeCtrl.logMgr.log_ClientDecryptFiles(false, 3, AlertLock.toJsonStr(alertLock), null);
            }
            return result;
        }

        /// <summary>
        /// Returns the localized reason from the locking rule, or an empty string when canDo has
        /// not locked since the last initBeforeShowForm.
        /// </summary>
        public string getAlertLockReason()
        {
            if (this.lockAlertRule != null)
                return this.lockAlertRule.getNotifyLockReason_i18n();
            return "";
        }

        /// <summary>
        /// Reloads the vault list and clears any lock set by canDo, so each new form starts with
        /// current vaults and a fresh rule check.
        /// </summary>
        public void initBeforeShowForm()
        {
            vaultList = VaultHelper.queryVaultList();
            lockAlertRule = null;
        }

        public bool isInVault(string path)
        {
            return VaultHelper.isInVault(this.vaultList, path);
        }

        /// <summary>
        /// Static, so it needs no instance. Hides the decrypt entries and the separator until a
        /// login method shows them again.
        /// </summary>
        public static void initUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            form.decryptDoMI.Visible = false;
            form.decryptWorkMI.Visible = false;
            form.toolStripSeparator2.Visible = false;
        }

        public void setLogoutSuccessUI()
        {
            decryptCtrl.setLogoutSuccessUI();
        }

        /// <summary>
        /// Always shows the separator. The direct decrypt entry is shown only when canDecryptFiles
        /// is true and the configuration does not disable offline decryption; otherwise the entries
        /// keep whatever visibility they had before.
        /// </summary>
        public void offline_setLoginSuccessUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            form.toolStripSeparator2.Visible = true;

            if (canDecryptFiles && !ConfigListCtrl.getInstance().disableOfflineDecrypt())
            {
                form.decryptDoMI.Visible = true;
                form.decryptDoMI.Enabled = true;
                form.decryptWorkMI.Visible = false;
            }
        }

        /// <summary>
        /// Must run before offline_setLoginSuccessUI, which reads the flag set here from the
        /// session's user settings.
        /// </summary>
        public void offline_initLoginInfo()
        {
            canDecryptFiles = NetCtrl.getInstance().sessionData.userSetting.CanDecryptFiles;
        }

        /// <summary>
        /// Chooses one of three menu layouts. A user who may decrypt, with request decryption
        /// enabled, gets the work submenu with direct decrypt, request and query entries. A user
        /// who may decrypt without request decryption gets the single direct decrypt entry. A user
        /// who may not decrypt gets the work submenu with request and query only, its direct
        /// decrypt entry hidden and disabled.
        /// </summary>
        public void online_setLoginSuccessUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            form.toolStripSeparator2.Visible = true;

            if (canDecryptFiles)
            {
                if (ConfigListCtrl.getInstance().isEnableRequestDecrypt())
                {
                    form.decryptDoMI.Visible = false;

                    form.decryptWorkMI.Visible = true;
                    form.decryptDo2MI.Visible = true;
                    form.decryptDo2MI.Enabled = true;
                    form.decryptRequestMI.Visible = true;
                    form.decryptRequestMI.Enabled = true;
                    form.decryptQueryMI.Visible = true;
                    form.decryptQueryMI.Enabled = true;
                }
                else
                {
                    form.decryptDoMI.Visible = true;
                    form.decryptDoMI.Enabled = true;
                    form.decryptWorkMI.Visible = false;
                }
            }
            else
            {
                form.decryptDoMI.Visible = false;

                form.decryptWorkMI.Visible = true;
                form.decryptDo2MI.Visible = false;
                form.decryptDo2MI.Enabled = false;
                form.decryptRequestMI.Visible = true;
                form.decryptRequestMI.Enabled = true;
                form.decryptQueryMI.Visible = true;
                form.decryptQueryMI.Enabled = true;
            }
        }

        /// <summary>
        /// Must run before online_setLoginSuccessUI, which reads the flag set here from the
        /// session's user settings.
        /// </summary>
        public void online_initLoginInfo()
        {
            canDecryptFiles = NetCtrl.getInstance().sessionData.userSetting.CanDecryptFiles;
        }

        /// <summary>
        /// The methods from here to online_decryptRequest_Upload only forward to the library
        /// controller and return its results.
        /// </summary>
        public bool online_decryptDo_haveWorkingForm()
        {
            return decryptCtrl.online_decryptDo_hasWorkingForm();
        }

        public bool online_decryptDo_hasJob()
        {
            return decryptCtrl.online_decryptDo_hasJob();
        }

        public void online_decryptDo()
        {
            decryptCtrl.online_decryptDo();
        }

        public void online_decryptDo(string[] selectFiles)
        {
            decryptCtrl.online_decryptDo(selectFiles);
        }

        public void online_decryptDo_decrypt_Void()
        {
            decryptCtrl.online_decryptDo_decrypt_Void();
        }

        public bool online_decryptDo_decrypt()
        {
            return decryptCtrl.online_decryptDo_decrypt();
        }

        public bool online_decryptRequest_hasWorkingForm()
        {
            return decryptCtrl.online_decryptRequest_hasWorkingForm();
        }

        public bool online_decryptRequest_hasJob()
        {
            return decryptCtrl.online_decryptRequest_hasJob();
        }

        public void online_decryptRequest()
        {
            decryptCtrl.online_decryptRequest();
        }

        public void online_decryptRequest(string[] files)
        {
            decryptCtrl.online_decryptRequest(files);
        }

        public void online_decryptRequest_Upload()
        {
            decryptCtrl.online_decryptRequest_Upload();
        }

        public string uploadID = null;

        /// <summary>
        /// Created afresh by online_decryptQuery and bound to the query form's list view. Reload,
        /// decrypt, clean and auto-clean all read or change this same list, so they rely on
        /// online_decryptQuery having run first.
        /// </summary>
        public List<QueryDecryptFile> queryList;

        public void online_decryptQuery()
        {
            // Only one query window exists at a time: if GUICtrl still holds one, nothing happens
            // and the existing list is kept.
            if (GUICtrl.getInstance().queryDecForm != null)
                return;

            queryList = new List<QueryDecryptFile>();

            GUICtrl.getInstance().queryDecForm = new QueryDecryptForm();
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            queryDecForm.setDecryptCtrl(this);

            // The list starts empty here; online_decryptQuery_reloadList is the method in this
            // class that fills it from the server.
            queryDecForm.fileListView.SetObjects(queryList);
            queryDecForm.buildList(true);

            GUICtrl.getInstance().dsFormLib.showForm(queryDecForm, null);
        }

        public void online_decryptQuery_reloadList()
        {
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            // The list is cleared and the view rebuilt before the server call, so old rows are
            // gone while the waiting form is up.
            WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg12"));
            queryList.Clear();
            queryDecForm.buildList(true);

            DecryptFileItemInfo[] list = NetCtrl.getInstance().listReqDecryptFiles();
            // On a null answer the waiting form is closed first and then the error message is
            // shown; queryList stays empty.
            if (list == null)
            {
                GUICtrl.getInstance().closeWaitingForm(waitForm);
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg13"));
                return;
            }

            // readFromClientStub adds the server entries into queryList, and the second buildList
            // shows them.
            QueryDecryptFile.readFromClientStub(list, queryList);

            
            queryDecForm.buildList(true);

            GUICtrl.getInstance().closeWaitingForm(waitForm);
        }
 
        public void online_decryptQuery_Decrypt_Void()
        {
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            // The decrypt button stays disabled for the whole run, so the same selection cannot be
            // started again until online_decryptQuery_Decrypt returns.
            queryDecForm.decryptJB.Enabled = false;

            online_decryptQuery_Decrypt();
            
            queryDecForm.decryptJB.Enabled = true;
        }

        public void online_decryptQuery_Decrypt()
        {
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            // The selection is copied first, so the loop works on a fixed list and count even
            // though the view is rebuilt afterwards.
            List<QueryDecryptFile> selectedItems = new List<QueryDecryptFile>();
            foreach(QueryDecryptFile item in queryDecForm.fileListView.SelectedObjects)
            {
                selectedItems.Add(item);
            }

            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(queryDecForm, "");
            int successCount = 0;
            int failCount = 0;
            int current = 0;

            // The private key is read once and used for every item in this run.
            string privateKey = NetCtrl.getInstance().sessionData.privateKey;

            foreach (QueryDecryptFile item in selectedItems)
            {
                // Cancellation is checked only between items, so the file in progress finishes
                // before the loop stops.
                if (waitForm.isCancel)
                    break;

                string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg14"), ++current, selectedItems.Count, item.fileInfo.FullName);
                waitForm.setMsg(msg);

                item.setQueryDecryptForm(queryDecForm);

                if(item.decryptFile(privateKey, true))
                    ++successCount;
                else
                    ++failCount;
            }

            queryDecForm.buildList(true);

            // The cancel flag is read before the waiting form is closed; its workTime is still
            // read after closing, for the debug line.
            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);

            if (isCancel)
            {
                // Items never reached make up the third number. With 10 selected and a cancel
                // after 3 successes and 1 failure, the message gets 3, 1 and 10 - 3 - 1 = 6.
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg15"), successCount, failCount, selectedItems.Count - successCount - failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);
            }
            else
            {
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg16"), successCount, failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);

                // The follow-up notice appears only after a full run with at least one success,
                // when the don't-show setting is off and the UI mode allows it. A true answer from
                // showSystemMsgBox2 calls setDontShowDecryptMsg(1).
                if(successCount > 0 && !UISettingCtrl.getInstance().isDontShowDecryptMsg() && GUICtrl.getInstance().modeCtrl.uiMode.isShowAfterDecryptMsg())
                {
                    tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg20"), GUICtrl.getInstance().getProductName(), GUICtrl.getInstance().getProductName());
                    if (GUICtrl.getInstance().showSystemMsgBox2(queryDecForm, tmsg, MessageBoxIcon.Information))
                    {
                        UISettingCtrl.getInstance().setDontShowDecryptMsg(1);
                    }
                }
            }
        }

        /// <summary>
        /// Same selection copy, cancel check and counting as online_decryptQuery_Decrypt, but calls
        /// candelFile on each selected item and shows no follow-up notice.
        /// </summary>
        public void online_decryptQuery_Clean()
        {
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            List<QueryDecryptFile> selectedItems = new List<QueryDecryptFile>();
            foreach (QueryDecryptFile item in queryDecForm.fileListView.SelectedObjects)
            {
                selectedItems.Add(item);
            }

            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(queryDecForm, "");
            int successCount = 0;
            int failCount = 0;
            int current = 0;

            foreach (QueryDecryptFile item in selectedItems)
            {
                if (waitForm.isCancel)
                    break;

                string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg17"), ++current, selectedItems.Count, item.fileInfo.FullName);
                waitForm.setMsg(msg);

                item.setQueryDecryptForm(queryDecForm);

                if (item.candelFile())
                    ++successCount;
                else
                    ++failCount;
            }

            queryDecForm.buildList(true);

            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);

            if (isCancel)
            {
                // Uses the same remaining-item count as the decrypt summary: selected minus
                // successes minus failures.
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg18"), successCount, failCount, selectedItems.Count - successCount - failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);
            }
            else
            {
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg19"), successCount, failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// False for a missing or empty list. Otherwise true as soon as one item reports
        /// canAutoCancel, without checking the rest.
        /// </summary>
        public bool online_decryptQuery_NeedAutoClean()
        {
            if (this.queryList == null || this.queryList.Count == 0)
                return false;

            foreach (QueryDecryptFile queryDecryptFile in this.queryList)
            {
                if (queryDecryptFile.canAutoCancel())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Works on every entry in queryList rather than the selection, calling autoCancelFile on
        /// each. Counting and messages match online_decryptQuery_Clean.
        /// </summary>
        public void online_decryptQuery_AutoClean()
        {
            QueryDecryptForm queryDecForm = GUICtrl.getInstance().queryDecForm;

            // allItems refers to the same list object as queryList; it is not a copy.
            List<QueryDecryptFile> allItems = queryList;

            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(queryDecForm, "");
            int successCount = 0;
            int failCount = 0;
            int current = 0;

            foreach (QueryDecryptFile item in allItems)
            {
                if (waitForm.isCancel)
                    break;

                string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg17"), ++current, allItems.Count, item.fileInfo.FullName);
                waitForm.setMsg(msg);

                item.setQueryDecryptForm(queryDecForm);

                if (item.autoCancelFile())
                    ++successCount;
                else
                    ++failCount;
            }

            queryDecForm.buildList(true);

            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);

            if (isCancel)
            {
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg18"), successCount, failCount, allItems.Count - successCount - failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);
            }
            else
            {
                string tmsg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg19"), successCount, failCount);
                GUICtrl.getInstance().agent_Debug(tmsg + " [" + (long)waitForm.workTime.TotalMilliseconds + " ms]");
                GUICtrl.getInstance().showSystemMsgBox(queryDecForm, tmsg, MessageBoxIcon.Information);
            }

            // Runs after the summary on both the cancelled and the finished path, so every
            // auto-clean ends by closing the query window.
            queryDecForm.Close(false);
        }

    }
}
