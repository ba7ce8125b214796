/*
 * Lists what the encrypt form needs from its host: the private key, one-file user-mode encryption,
 * file-type lookups, filtering, success and failure logging with a sync trigger, pre-show setup
 * and vault membership.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;

namespace DSLib.com.lanmeno.dslib.form.encrypt {
    public interface IEncryptFormOwner {

        void debug(string msg, params object[] args);
        Boolean isDebug();

        String getPrivateKey();
        int encryptFile_UserMode(IData data, System.IO.FileInfo fileInfo,
            Boolean isSourceDecrypt, string dst, string privatekey);

        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);

        Boolean isFilterData(IData data);
        void logClientEncryptFiles_Fail(String filename);
        void logClientEncryptFiles_Success(String filename, String dstFilename);
        void triggerSyncLogToServer();

        void initBeforeShowForm();
        Boolean isInVault(String path);
    }
}
