using System;
using System.Drawing;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    /// <summary>
    /// Base of every file row in the dialogs' lists: the file, the texts shown for it, and the
    /// destination and overwrite rules shared by the encrypt, decrypt, exchange, authorize and
    /// out-of-vault rows.
    /// </summary>
    [Serializable]
    public class IData
    {
        public DSFormLib dsLib;
        public FileInfo fileInfo;
        public string tooltip;
        public IExceptionInfo exInfo;
        /// <summary>
        /// Written by the owner when it produces the output file; logged with the source path.
        /// </summary>
        public string dstFilename;
        /// <summary>
        /// Set before an upload; sent with the request as the file's signature.
        /// </summary>
        public string fileMD5;

        public IData(DSFormLib lib)
        {
            this.dsLib = lib;
        }

        /// <summary>
        /// Uses the largest unit the size reaches, with up to two decimals: 1536 gives "1.5 KB",
        /// sizes below 1024 are shown in bytes.
        /// </summary>
        public static string sizeConvert(long size)
        {
            long[] S = new long[] { 1073741824, 1048576, 1024 };
            string[] N = new string[] { "GB", "MB", "KB" };
            for (int i = 0; i < S.Length; ++i)
            {
                if (size >= S[i])
                {
                    return string.Format("{0:#,##0.##} " + N[i], (double)size / S[i]);
                }
            }
            return string.Format("{0} B", size);
        }

        public virtual Color getStateColor()
        {
            return Color.Black;
        }

        /// <summary>
        /// The output file in the destination folder; dst ends with a separator.
        /// </summary>
        public virtual FileInfo getDestFileInfo(string dst)
        {
            return new FileInfo(dst + fileInfo.Name);
        }

        public virtual DirectoryInfo getDestDirInfo(string dst)
        {
            return getDestFileInfo(dst).Directory;
        }

        /// <summary>
        /// Keeps the error of the last action on this row for its tooltip and detail dialog; null
        /// clears it after a success.
        /// </summary>
        public void exceptionHandler(Exception ex)
        {
            if (ex == null)
            {
                exInfo = null;
                return;
            }
            exInfo = dsLib.getFormOwner().factoryExceptionInfo(ex);
        }

        /// <summary>
        /// Returns whether writing to dst may go ahead. The ref flags carry the user's choice
        /// across a batch: once checkForAll is set, isOverwrite answers for every later conflict
        /// without asking again. Cancelling the waiting form or the dialog sets isCancel and
        /// returns false.
        /// </summary>
        public bool checkOverwrite(WaitingCancelForm wcForm, string dst, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
        {
            FileInfo dstFileInfo = getDestFileInfo(dst);
            if (dstFileInfo == null || !dstFileInfo.Exists)
                return true;

            if (checkForAll)
                return isOverwrite;

            // The waiting form is shown first so the dialog has an owner, and a cancel already
            // pressed there is honoured before asking.
            wcForm.TriggerShowNow();
            if (wcForm.isCancel)
            {
                isCancel = true;
                return false;
            }
            // The dialog runs on the waiting form's thread, the one that owns its owner window;
            // the calling thread waits for the answer.
            bool cancel = false, forAll = false, overwrite = false;
            FileInfo srcFileInfo = fileInfo;
            System.Windows.Forms.MethodInvoker ask = delegate
            {
                OverWriteCheckForm owForm = new OverWriteCheckForm(dsLib);
                owForm.setFileInfo(dstFileInfo, srcFileInfo);
                owForm.ShowDialog(wcForm);
                cancel = owForm.isCancel;
                forAll = owForm.isCheckForAll;
                overwrite = owForm.isOverwrite;
                owForm.Dispose();
            };
            if (wcForm.InvokeRequired)
                wcForm.Invoke(ask);
            else
                ask();
            if (cancel)
            {
                isCancel = true;
                return false;
            }
            checkForAll = forAll;
            isOverwrite = overwrite;
            return isOverwrite;
        }
    }
}
