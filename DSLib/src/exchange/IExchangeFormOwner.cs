/*
 * Lists what the exchange form needs from its host: keys from host key files, time limits, the
 * private key and file-type lookups, one-file exchange, and logging for the free viewer with a
 * sync trigger. It also covers server and viewer download URLs, group listing and distribution
 * requests, uploads, count and size limits, and watermark templates.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections.Generic;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.exchange {
    public interface IExchangeFormOwner {
        
        void debug(string msg, params object[] args);
        Boolean isDebug();

        String getKeyFromHostKeyFile(String filename);
        int getLimitUnit();
        int getLimitQty();
        

        String getPrivateKey();

        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);

        Boolean isFilterData(IData data);
        Boolean isFilterData_Request(IData data);

        String getServerHttpUrl();
        String getDownloadViewerUrl();
        String getDownloadViewerUrlX64();



        /// <summary>
        /// Here the ACL is a single int, and the watermark template is passed as a string.
        /// </summary>
        int exchangeFile(IData data, FileInfo file, long s, long e, int t, String m, String p, common.data.SecuIDFile secuID,
            String dst, String privateKey, int acl, String wmTemplate);

        void log_InfoForFreeViewer(int type, long startTime, long endTime, int openTimes, String hostID, String fileSignature, String filename, String dstFilename);

        void triggerSyncLogToServer();

        Boolean isNetworkAlive();

        ctrl.GroupInfo[] listUserGroup();

        Boolean isGeneralErrorCode(int errCode);

        /// <summary>
        /// The request carries a reason, a time window, an open count, a password, a MAC address,
        /// an ACL, a watermark template, file names and an upload id.
        /// </summary>
        int requestDistributeFiles(List<IData> requestList,
            String groupID, String groupName, String reason, long startTime, long endTime,
            int openTimes, String password, String macAddress, int acl, String wmTemplate, String[] filenames, string uploadId);

        void setNotifyIconBalloonTip(string msg);

        String uploadFiles(IUploadData data, String fullfilename);
        int uploadFilesByUploadID(IUploadData data, String fulfilename, String uploadID);

        int maxOnceFreeViewFiles();
        int maxOnceRequestFreeViewFiles();
        long maxUploadFileSize();

        void initBeforeShowForm();
        Boolean isInVault(String path);

        List<String> listWMTemplate();
    }
}
