/*
 * Lists what the decrypt form needs from its host: the private key and file-type lookups for
 * decrypting one file in user mode, success and failure logging with a trigger to sync logs to the
 * server, UI message preferences, and a request path with group listing, uploads, error-code
 * checks, size and count limits.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections.Generic;

namespace DSLib.com.lanmeno.dslib.form.decrypt
{
    public interface IDecryptFormOwner
    {

        void debug(string msg, params object[] args);
        Boolean isDebug();

        String getPrivateKey();
        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);
        int decryptFile_UserMode(IData data, System.IO.FileInfo fileInfo,
            Boolean isSourceDecrypt, string dst, string privatekey);

        
        void logClientDecryptFiles_Fail(String filename);
        void logClientDecryptFiles_Success(String filename, String dstFilename);

        void triggerSyncLogToServer();

        Boolean UISetting_isDontShowDecryptMsg();
        void UISetting_setDontShowDecryptMsg(int flag);
        Boolean UIMode_isShowAfterDecryptMsg();

        Boolean isFilterData(IData data);

        String uploadFiles(IUploadData data, String fullfilename);
        /// <summary>
        /// uploadFiles returns a string, while uploadFilesByUploadID takes an upload id and returns
        /// an int; requestDecryptFiles also carries an uploadID.
        /// </summary>
        int uploadFilesByUploadID(IUploadData data, String fulfilename, String uploadID);

        Boolean isNetworkAlive();

        GroupInfo[] listUserGroup();

        int requestDecryptFiles(List<IData> requestList, 
            String groupID, String groupName, long startTime, String because, String uploadID);

        Boolean isGeneralErrorCode(int errCode);

        Boolean isFilterData_Upload(IData data);

        void setNotifyIconBalloonTip(string msg);

        int maxOnceDecryptFiles();
        int maxOnceRequestDecryptFiles();

        long maxUploadFileSize();

        Boolean canDo(IData data);
        String getAlertLockReason();
        void initBeforeShowForm();
        Boolean isInVault(String path);
    }
}
