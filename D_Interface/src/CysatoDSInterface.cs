/*
 * Defines the contract that the remote service implements and that the client reaches through a
 * remoting proxy, so every member call crosses a process boundary. Its members fall into three
 * kinds: int-returning dispatch requests that report whether an action was handed to the service's
 * internal processing, bool queries about permissions, processes and file areas, and void trigger_
 * notifications that push changes such as disconnects, reconnects, license or setting updates and
 * events. Arguments and results are limited to strings, numbers, arrays and the serializable
 * CysatoDSEvent, which the channels copy by value. Several parameters are plain ints whose
 * meanings are given only in the member comments, such as action 0 for encrypt and 1 for decrypt,
 * so callers must pass exactly those values.
 */
using System;

namespace D_Interface
{
    /// <summary>
    /// Both channel controllers pass this type to Activator.GetObject and end their URL in its
    /// name, so the proxy can call any member here, including those CysatoDSClient does not wrap;
    /// those stay reachable through the client's public remoteObject field. The params array on
    /// trigger_DSUI_command lets the wrapper forward its own args array as is.
    /// </summary>
    public interface CysatoDSInterface
    {
        /// <summary>
        /// 用以做為加密檔案
        /// </summary>
        /// <param name="path">檔案路徑陣列</param>
        /// <returns>要求之動作分派是否正確進入系統內部處置流程之狀態代碼</returns>
        int addEncryptFiles(String[] path);
        /// <summary>
        /// 用以做為批次將檔解密動作
        /// </summary>
        /// <param name="path">檔案路徑陣列</param>
        /// <returns>要求之動作分派是否正確進入系統內部處置流程之狀態代碼</returns>
        int addDecryptFiles(String[] path);
        /// <summary>
        /// 檢查是否有登入BelroVio Client
        /// </summary>
        /// <returns>是否有登入BelrovioClient</returns>
        bool isBelroVioLogin();
        /// <summary>
        /// 請求以系統預設程式開啟該URL
        /// </summary>
        /// <param name="url">要求開啟的URL</param>
        /// <returns>要求之動作分派是否正確進入系統內部處置流程之狀態代碼</returns>
        int launchURL(String url);
        /// <summary>
        /// 取得User Token的名稱
        /// </summary>
        /// <param name="token">USER_TOKEN的列舉值</param>
        /// <returns>User Token列舉值對應的名稱</returns>
        String getUserTokenName(int token);
        /// <summary>
        /// 取得Role的名稱
        /// </summary>
        /// <param name="role">ROLE的列舉值</param>
        /// <returns>Role列舉值對應的名稱</returns>
        String getRoleTokenName(int role);
        /// <summary>
        /// 取得Authorize Level的名稱
        /// </summary>
        /// <param name="secureLevel">SecureLevel的列舉值</param>
        /// <returns>SecureLevel的列舉值對應的名稱</returns>
        String getSecureLevelName(int secureLevel);
        /// <summary>
        /// (不支援)
        /// </summary>
        /// <param name="path">欲授權之檔案陣列</param>
        /// <returns>要求之動作分派是否正確進入系統內部處置流程之狀態代碼</returns>
        int addAuthorizeFiles(string[] path);

        /// <summary>
        /// 當觸發online disconnection event
        /// </summary>
        /// <param name="disconnecDuration">接過是否顯示offline訊息
        /// 當大於0時，為online的時間
        /// 當等於0時，為啟動時的offline時間
        /// 當小於0時，為offline online的時間</param>
        void trigger_online_disconnect(long disconnecDuration);

        /// <summary>
        /// 當Reconnect成功時
        /// </summary>
        /// <param name="ip">IP</param>
        /// <param name="port">PORT</param> 
        /// <param name="isSlave">是否為slave connection</param> 
        void trigger_online_reconnect_success(String ip, int port, bool isSlave);

        /// <summary>
        /// 檢查process type
        /// </summary>
        /// <param name="processName">process name</param>
        /// <returns>是否指定的process</returns>
        bool isPolicyProcess(String processName);

        /// <summary>
        /// 檢查是否為free viewer process type
        /// </summary>
        /// <param name="processName">process name</param>
        /// <returns>是否指定的free viewer process</returns>
        bool isFreeViewerProcess(String processName);

        /// <summary>
        /// 檢查是否能執行解密功能
        /// </summary>
        bool canDecryptFile();

        /// <summary>
        /// 檢查是否能執行解密功能
        /// </summary>
        bool canRequestDecryptFile();

        /// <summary>
        /// 執行要求檔案解密動作
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>要求之動作分派是否正確進入系統內部處置流程之狀態代碼</returns>
        int addRequestDecryptFile(String[] path);

        /// <summary>
        /// 取得有支援的encrypt檔案附檔
        /// </summary>
        /// <returns>所支援的encrypt檔案附檔名</returns>
        String[] listEncryptExt();

        /// <summary>
        /// 檢查是否有權限可以授權檔案，若否，則檔案的rights欄位將不會有權限內的user
        /// </summary>
        /// <returns>是否有權限檢查除存檔rights欄位</returns>
        bool canAuthorizeFile();

        /// <summary>
        /// 檢查archive是否已過期
        /// </summary>
        /// <param name="archiveID">archiveID</param>
        bool isExpireArchiveID(string archiveID);

        /// <summary>
        /// 檢查是否有更新offline license
        /// </summary>
        void trigger_offline_license_update();

        /// <summary>
        /// 通知有重新下載了設定檔
        /// </summary>
        void trigger_online_setting_change();

        /// <summary>
        /// 觸發DSEvent
        /// </summary>
        /// <param name="events">CysatoDSEvent</param>
        void trigger_online_fire_dsevent(CysatoDSEvent[] events);

        /// <summary>
        /// 觸發DSUI的command
        /// </summary>
        /// <returns>反傳回傳值</returns>
        string trigger_DSUI_command(string cmd, params String[] args);

        /// <summary>
        /// 記錄使用者自己的Logger
        /// </summary>
        /// <param name="category">category: Action review：１  File activity：０</param>
        /// <param name="type"> 
        /// 0 open
        /// 1 edit
        /// 2  saveas
        /// 3 print
        /// 4 paste
        /// 5 copy
        /// 6  cut
        /// 7 delete
        /// 8  fail
        /// 9 unknown
        /// </param>
        /// <param name="filename">檔案名稱</param>
        /// <param name="description">描述</param> 
        void fireCustomizeLog(int category, int type, String filename, String description);

        /// <summary>
        /// triggger logout
        /// </summary>
        /// <param name="type">logout的來源: None:0, LocalButton:1, TaskBarButton:2 </param>
        void trigger_do_logout(int type);

        /**
                   get the client UI mode 
                    0: normal login mode
                    1: wizard mode
                    2: auto mode
         */
        int getUIMode();   //get UI mode


        /**
           for the TransparentSolidFileEngine distribute copy and delete operator
               Tranparent : copy file in pattern on non-dengrypt mode
               Distibute  : copy the files which the same sensitivity 

           for TransparentSolidFileEngine and non TransparentSolidFileEngine 
           for the f1, copy/delete operator and the explorer files copy/delete operator

         if explorer or f1 copy do the double confirmation?

         if orginfile doesn't decrypted,  and the dest is encrypted file,   => do nothing
         if orginfile doesn't decryptd,  and the dest is not in the designated paths, => pop up [ask user to remove file to designated paths or not]
         if orginfile doesn't decrypted,  and the dest is not in the designated paths, but in for authorized process=> do it without asking 

         if orginfile is decrypted and the dest is in the decrypted file,  =>do noting
         if orginfile is decrpted and the dest is not in the decrypted file,  ==> pop up [to ask user the files should encrypt or not]
         if orginfile is decrypted and the dest is not in the decryted file, but for authorized process ==> do it without asking 
         */

        bool canDoCopy();

        /// <summary>
        /// Parameterless query paired with canDoCopy; both have ref overloads below, and each
        /// overload is a separate method on the remote side.
        /// </summary>
        bool canDoDelete();

        /// <summary>
        /// Because jsonStr is passed by ref, remoting sends the caller's string to the service and
        /// copies the service's value back into the caller's variable when the call returns, so the
        /// caller should read jsonStr after the call and not assume it is unchanged.
        /// </summary>
        bool canDoCopy(ref String jsonStr);

        /// <summary>
        /// Same by-ref round trip as the copy overload: the caller's string goes out, and whatever
        /// the service assigns comes back in jsonStr.
        /// </summary>
        bool canDoDelete(ref String jsonStr);

        /// <summary>
        /// Bool permission query with no arguments, like canDecryptFile and canAuthorizeFile; the
        /// service answers it on each call, so a cached result will not reflect later changes on
        /// the remote side.
        /// </summary>
        bool canChangeKey();

            /**
         *   Check the file secure and make it secure with action if it doesnt
         *   Ex: file->path is in the encrypt area, but file is unencrypt ==> encrypt it
         * @param path file path
         * @param action. [O:encrypt,1:decrypt]
         *
         * @return the dispatch status
         */
        int addOutofVault(String[] path, int action);

        /**
         *   Ask engine to determine need encrypt area or not
         *        if not in region, means file is free file.
         * @param path file path
         * @param action. [0:encrypt,1:decrypt]
         *
         * @return the false if path is not encrypt area or true
         */
        bool canOutofVault(String path, int action);   //0:encrypt  //1:decrypt

        /**
         *    Query the vault lists
         * @return the query status
         */
        String[] queryVaultList();


        /**
         *   Sent the taskbar message
         * @param the taskback message
         * 
         * */
        void sendTaskbarMsg(String msg);

        /**
         * trigger sync folder log
         * 
         * */
        void triggerSyncLog();

    }
}
