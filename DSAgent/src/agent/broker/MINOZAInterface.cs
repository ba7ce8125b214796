using System;

namespace DSAgent.com.lanmeno.dsclient.agent.broker {
    /// <summary>
    /// Contract for file encryption operations used by the agent.
    /// </summary>
    public interface MINOZAInterface {
        /// <summary>
        /// 該檔案是否為加密檔
        /// </summary>
        Boolean isSecuFileEx(String fullname);

        /// <summary>
        /// 解密檔案
        /// </summary>
        Boolean decryptFileEx(String privatekey, String src, String dst);

        /// <summary>
        /// 加密檔案
        /// </summary>
        Boolean encryptFileEx(String privatekey, String src, String dst, Boolean isBackup);

        /// <summary>
        /// 判斷是否為 warning , 若是, 則 UI 上必須要詢問使用者, 否則直接送出 Server 記錄即可.
        /// </summary>
        Boolean isWarning(Exception ex);

        /// <summary>
        /// 圖示確定改變, 需要發 notify 通知 D:\ 上應用程式
        /// </summary>
        void iconChangeNotify(String fullpath);
    }
}
