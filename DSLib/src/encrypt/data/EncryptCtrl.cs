/*
 * Drives one encryption window. It creates and shows a single EncryptForm bound to a shared list
 * of files, and runs a batch over that list. online_encryptDo opens or reactivates the form and
 * starts a new list, and the overload then hands the given paths to the form.
 * online_encryptDo_encrypt checks the destination folder unless the source-decrypt mode is on,
 * resets every item, and walks the list under a cancellable waiting form, letting each EncryptFile
 * do its work and counting the outcomes. setLogoutSuccessUI closes the form and drops the list, so
 * the next open starts from scratch.
 */
using System;
using System.Collections.Generic;

using DSLib.com.lanmeno.dslib.form.ctrl;

using System.Windows.Forms;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.encrypt.data {
    public  class EncryptCtrl {

        private DSFormLib dsLib;
        public IEncryptFormOwner encryptOwner;
        /// <summary>
        /// Non-null exactly while the window is open; online_encryptDo uses it to bring that window
        /// to front instead of creating a second one.
        /// </summary>
        public EncryptForm encryptForm;
        /// <summary>
        /// The same list instance is handed to the form's list view, and the batch loop casts every
        /// item in it to EncryptFile.
        /// </summary>
        public List<IData> encryptList;

        public EncryptCtrl(DSFormLib lib, IEncryptFormOwner owner) {
            dsLib = lib;
            this.encryptOwner = owner;
        }

        /// <summary>
        /// Closing the form and nulling both fields returns the controller to its starting state,
        /// so online_encryptDo builds a fresh window and list next time.
        /// </summary>
        public void setLogoutSuccessUI() {
            if ( encryptForm!=null) {
                encryptForm.Close();
                encryptForm = null;
            }
            if ( encryptList!=null) {
                encryptList = null;
            }
        }

        public bool online_encryptDo_hasWorkingForm() {
            if ( encryptForm!=null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only if some item is still in State_Init; filtered, finished or failed items do not
        /// count, and a null or empty list gives false.
        /// </summary>
        public bool online_encryptDo_hasJob() {
            if ( encryptList==null || encryptList.Count==0) {
                return false;
            }
            foreach (IData itemData in encryptList) {
                EncryptFile f=(EncryptFile)itemData;
                if ( f.state== EncryptFile.State_Init) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A second call while the window exists only activates it and keeps the current list;
        /// otherwise the owner's initBeforeShowForm runs before the form is built, bound to the new
        /// empty list and shown.
        /// </summary>
        public void online_encryptDo() {
            if ( encryptForm!=null) {
                encryptForm.Activate();
                return;
            }
            encryptList = new List<IData>();

            encryptOwner.initBeforeShowForm();

            encryptForm = new EncryptForm();
            encryptForm.initEncryptForm(dsLib);
            encryptForm.setEncryptCtrl(this);

            encryptForm.fileSelectPanel1.fileListView.SetObjects(encryptList);
            encryptForm.fileSelectPanel1.fileListView.BuildList(true);

            dsLib.showForm(encryptForm, null);
        }

        /// <summary>
        /// Opens or reuses the window first; the null check covers the case where no form exists
        /// after that call, and only then are the paths added through the form.
        /// </summary>
        public void online_encryptDo(string[] selectFiles) {
            online_encryptDo();
            if ( encryptForm==null) {
                return;
            }

            encryptForm.addSelectFile_OwnerDoing(selectFiles);
        }

        /// <summary>
        /// Keeps the decrypt button disabled for the whole batch and enables it again afterward;
        /// the bool result of the batch is not used here.
        /// </summary>
        public void online_encryptDo_encrypt_Void() {
			encryptForm.disableDecryptButton();
            this.online_encryptDo_encrypt();
			encryptForm.enableDecryptButton();
        }

        /// <summary>
        /// Returns true only when no item failed and every listed row was reached; a failed check
        /// on the destination or an empty list shows a message and returns false before any file is
        /// touched.
        /// </summary>
        public bool online_encryptDo_encrypt() {
            EncryptForm form=encryptForm;

            bool isSourceDecrypt=form.dstPathPanel1.isSourceDecrypt();

            string dst="";

            if ( !isSourceDecrypt) {// 解密循環中，不需要計算
                // Reads the destination through form.Invoke so the panel is queried on the form's
                // UI thread, like the list-view reads and rebuilds below.
                dst=(string)form.Invoke(new Func<string>(form.dstPathPanel1.getDstPath));
                if (dst.Length == 0) {
                    dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_EncryptCtrl_Msg1"));
                    return false;
                }

                DirectoryInfo dstDirInfo=new DirectoryInfo(dst);
                if (!dstDirInfo.Exists) {
                    dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_EncryptCtrl_Msg2"));
                    return false;
                }

                // Normalized to a full path with a trailing backslash, e.g. C:\out becomes
                // C:\out\, before the vault check and before it is passed to each file.
                dst=dstDirInfo.FullName;
                if ( !dst.EndsWith("\\")) {
                    dst=dst+"\\";
                }

                if ( this.encryptOwner.isInVault(dst)) {
                    dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_EncryptCtrl_Msg8"));
                    return false;
                }
            }

            if ( this.encryptList.Count==0) {
                dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_EncryptCtrl_Msg3"));
                return false;
            }
            // Every item is reset first so results from an earlier run do not block files now;
            // filtered items keep their filter state, as resetToInit skips them.
            foreach (IData itemData in encryptList) {
                EncryptFile f=(EncryptFile)itemData;
                f.resetToInit();
            }
            form.Invoke(new MethodInvoker(delegate { form.fileSelectPanel1.fileListView.BuildList(true); }));
            WaitingCancelForm wcForm=
                    dsLib.showWaitingCancelForm(form, "");
            int successCount=0;
            int errorCount=0;
            int currentIndex=0;

            string privateKey=encryptOwner.getPrivateKey();

            // These flags are passed by reference into every file's encryptFile call, so an
            // overwrite choice made for one file can carry over to the rest, and a cancel from
            // that prompt ends the loop.
            bool checkForAll=false;
            bool isOverwrite=false;
            bool isCancel=false;

            foreach (EncryptFile itemData in encryptList) {
                if ( wcForm.isCancel) {
                    break;
                }

                string msg=string.Format(dsLib.getResString("InfoMsg_EncryptCtrl_Msg5"),
                            ++currentIndex, (int)form.Invoke(new Func<int>(() => form.fileSelectPanel1.fileListView.Items.Count)),
                            itemData.fileInfo.FullName);
                wcForm.setMsg(msg);

                itemData.setEncryptForm(form);

                // An item no longer in State_Init, such as a filtered one, is not processed and is
                // counted as an error.
                if (itemData.state == EncryptFile.State_Init &&
                        itemData.encryptFile(isSourceDecrypt, dst, privateKey,
                                        wcForm, ref isOverwrite, ref checkForAll, ref isCancel) ) {
                    successCount++;
                }else {
                    errorCount++;
                }

                // Copies the prompt's cancel into the waiting form so the summary below treats the
                // run as cancelled.
                if ( isCancel) {
                    wcForm.isCancel=true;
                    break;
                }
            }

            form.Invoke(new MethodInvoker(delegate { form.fileSelectPanel1.fileListView.BuildList(true); }));

            // Read before the waiting form is closed, then used to choose which summary to show.
            bool isWorkCancel=wcForm.isCancel;// 記錄結果
            dsLib.closeWaitingCancelForm(wcForm);

            // Sent once per batch, after the per-file logging done inside EncryptFile.encryptFile.
            encryptOwner.triggerSyncLogToServer(); // 記錄完一批，就傳送一次Log

            if (isWorkCancel) {
                // The third figure is rows never reached: e.g. 10 rows with 6 successes and 1
                // error at cancel gives 3.
                string info=string.Format(dsLib.getResString("InfoMsg_EncryptCtrl_Msg6"),
                    successCount, errorCount,
                    (int)form.Invoke(new Func<int>(() => form.fileSelectPanel1.fileListView.Items.Count))-successCount-errorCount);
                encryptOwner.debug(info+" ["+ (long)wcForm.workTime.TotalMilliseconds+" ms]");
                form.Invoke(new MethodInvoker(delegate { dsLib.showSystemMsgBox(form, info
                                ,MessageBoxIcon.Asterisk); }));
            }else {
                string info=string.Format(dsLib.getResString("InfoMsg_EncryptCtrl_Msg7"),
                    successCount, errorCount);
                encryptOwner.debug(info + " [" + (long)wcForm.workTime.TotalMilliseconds + " ms]");
                form.Invoke(new MethodInvoker(delegate { dsLib.showSystemMsgBox(form, info
                                ,MessageBoxIcon.Asterisk); }));
            }

            // Rows left unreached also make the result false, not only errors.
            if ( errorCount>0 || ( (int)form.Invoke(new Func<int>(() => form.fileSelectPanel1.fileListView.Items.Count))-successCount-errorCount)>0) {
                return false;
            }

            return true;
        }
    }
}
