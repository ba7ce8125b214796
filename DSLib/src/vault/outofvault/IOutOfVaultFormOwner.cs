/*
 * Lists what the out-of-vault form needs from its host: the private key, user-mode decrypt and
 * encrypt of one file, file-type lookups, filtering, vault membership, and per-direction success
 * and failure logging with a sync trigger.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;

namespace DSLib.com.lanmeno.dslib.form.vault.outofvault {
    public interface IOutOfVaultFormOwner
    {
        void debug(string msg, params object[] args);
        bool isDebug();
        String getPrivateKey();
        void initBeforeShowForm();

        /// <summary>
        /// dst_filename is passed by ref, so the caller must initialize it and the implementation
        /// may replace it with the name it wrote.
        /// </summary>
        int outofVaultDecrypt_UserMode(IData data, System.IO.FileInfo fileInfo, String dst, String privatekey, ref String dst_filename);
        int outofVaultEncrypt_UserMode(IData data, System.IO.FileInfo fileInfo, String dst, String privatekey, ref String dst_filename);

        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);

        Boolean isFilterData(IData data);
        Boolean isInVault(String path);

        void logOutofVault_Encrypt_Fail(String vfile, String ofile);
        void logOutofVault_Encrypt_Success(String vfile, String ofile);
        void logOutofVault_Decrypt_Fail(String vfile, String ofile);
        void logOutofVault_Decrypt_Success(String vfile, String ofile);
        void triggerSyncLogToServer();
    }
}
