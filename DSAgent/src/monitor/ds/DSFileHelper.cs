/*
 * Encrypts a file in place while holding its DSLockFile. encryptDSFile locks first; on failure it
 * records a result code on the FolderAction's record and returns. It then calls encryptFile, which
 * writes ciphertext to a .tmp sibling, swaps it in through a .src copy of the original, and ends
 * with the file locked again.
 */
using System;
using MINOZA;
using DSAgent.com.lanmeno.dsclient.monitor.folder.action;

namespace DSAgent.com.lanmeno.dsclient.monitor.ds
{
    public class DSFileHelper
    {
        public static Boolean isSecuFile(String filename)
        {
            return FileFormat.IsSecuFileEx(filename);
        }

        public static int encryptDSFile(FolderAction folderAction, DSFile dsFile, String privateKey, int tokenID)
        {
            int lockRet = dsFile.tryLock();
            // A lock conflict comes back as FolderAction_ErrorCode_AlowaysRetry, which
            // doAction_Failed reschedules with no retry limit.
            if (lockRet != FolderAction.FolderAction_ErrorCode_Success)
            {
                folderAction.log(2, "[失敗] [{0}] ({1}) lock file 失敗.({2})({3})", folderAction.getActionName(), dsFile.f_filename, lockRet, FolderAction.getLockFileFailedMsg(lockRet));
                folderAction.record.resultCode = DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance.FileChangeEvent.ResultCode_FileInUsing;
                return lockRet;
            }
            //encryptFile
            int encRet = encryptFile(dsFile.dsLockFile, dsFile.dsLockFile.getTargetFilename(), privateKey, tokenID);
            if (encRet != 0)
            {
                folderAction.log(2, "[失敗] [{0}] ({1}) 加密失敗.({2})", folderAction.getActionName(), dsFile.f_filename, encRet);
                folderAction.record.resultCode = DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance.FileChangeEvent.ResultCode_EncryptFileError;
                return encRet;
            }
            return FolderAction.FolderAction_ErrorCode_Success;
        }

        public static int encryptFile(DSLockFile dsLockFile, String filename, String privateKey, int tokenID)
        {
            String tmp_filename = filename + ".tmp";
            System.IO.File.Delete(tmp_filename);
            // The byte lock is dropped while FileFormat reads the file and restored in finally,
            // even when encryption fails. The stream stays open throughout, so other handles can
            // still only read.
            dsLockFile.UnlockForRead();
            try
            {
                if (!FileFormat.EncryptFileEx(privateKey, filename, tmp_filename, tokenID))
                {
                    return -1;
                }
            }
            finally
            {
                dsLockFile.LockForRead();
            }
            // The stream is closed before the renames because an open handle that does not share
            // delete access would block moving the file. The finally block reopens and relocks it
            // at the final path.
            dsLockFile.Unlock();
            try
            {
                String bak_filename = filename + ".src";

                try
                {
                    System.IO.File.Move(filename, bak_filename);
                }
                catch (Exception ex)
                {
                    // If the original cannot be moved aside, the ciphertext is discarded and the
                    // original is left as it was. The exception then propagates after the outer
                    // finally relocks the file.
                    System.IO.File.Delete(tmp_filename);
                    throw ex;
                }
                // The original stays in place as .src until the ciphertext has taken its name. A
                // failure between these two moves therefore leaves the plaintext recoverable under
                // .src.
                System.IO.File.Move(tmp_filename, filename);
                System.IO.File.Delete(bak_filename);
            }
            finally
            {
                dsLockFile.Lock();
            }
            return 0;
        }
    }
}
