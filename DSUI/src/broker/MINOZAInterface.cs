using System;
using ClientStub_CSharp;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    /// <summary>
    /// File operations on protected files that the UI uses to check rights, encrypt, decrypt,
    /// authorize and share.
    /// </summary>
    public interface MINOZAInterface
    {
        /// <summary>
        /// 檢查該 File 是否有辦法可以 Decrypt, WM, DecWM, Del 操作
        /// 這三類比較屬於解密相關的操作
        /// 因此不管 Online 或是 Offline 皆可使用
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        bool haveCanReadFileToken(string fullname);


        /// <summary>
        /// 在點檔案之前呼叫, 藉以判斷此檔案是否可以被開啟
        /// 如果回傳 False
        /// 則可以藉由 res 取得主要訊息。
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        bool checkFileToken(string fullname, ErrorTokenResponse res);

        /// <summary>
        /// 判斷是否存有檔案本身的解密權限
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        bool cehckFileToken_ReadWriteToken(string fullname, ErrorTokenResponse res);


        /// <summary>
        /// 判斷一個 File PrivateKey
        /// _DSPrivateKey_ 有無符合給予的 Keys
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="pkAry"></param>
        /// <returns></returns>
        int checkFilePrivateKey(string fullname, String[] pkAry);

        /// <summary>
        /// 判斷是否為加密檔
        /// </summary>
        bool isSecuFileEx(String fullname);


        /// <summary>
        /// 把有金鑰的加密檔 解密 成一般檔
        /// </summary>
        /// <param name="privatekey">解密名</param>
        /// <paramref name="src"/>
        /// <param name="dst"></param>
        bool decryptFileEx(String privatekey, String src, String dst);


        /// <summary>
        /// 把一般檔加密成有金鑰的加密檔
        /// </summary>
        /// <param name="privatekey"></param>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        bool encryptFileEx(String privatekey, String src, String dst, String file_md5);


        /// <summary>
        /// 授權檔案
        /// </summary>
        /// <param name="privatekey"></param>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        bool authorizeFileEx(String privatekey, String src, String dst, int[] role, bool isChangeFileMd5, String file_md5);

        /// <summary>
        /// Overload that also applies ACL values alongside the roles.
        /// </summary>
        bool authorizeFileEx(String privatekey, String src, String dst, int[] role, int[] acl, bool isChangeFileMd5, String file_md5);

        /// <summary>
        /// 自由開啟檔案
        /// </summary>
        /// <param name="src">來源檔案</param>
        /// <param name="dst">目的檔</param>
        /// <param name="key"> 目的檔開啟金鑰(这里指的是freeSharePassword)</param>
        /// <param name="clientID">目的檔終端id(目前设定:目的檔終端MAC)</param>
        /// <param name="mac">目的檔終端MAC</param>
        /// <param name="password">target file private password</param>
        /// <param name="times">開啟期限內容(-1:無限制;正整數(n):開啟n次;0,1,2 保密性質;自由開啟特定時效性)</param>
        /// <param name="startTime">開啟期限內容-開始時間(使用時效性需求)</param>
        /// <param name="endTime">開啟期限內容-結束時間(使用時效性需求)</param>
        void makeFreeViewFile(string src, string dst, String key, String clientID, String mac, string password,
            int times, DateTime startTime, DateTime endTime);

        void makeFreeViewFile(string src, string dst, String key, String clientID, String mac, string password,
            int times, DateTime startTime, DateTime endTime, int acl);

        void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password,
            int times, DateTime startTime, DateTime endTime, int acl, String wmTemplate);

        /// <summary>
        /// Variant that takes structured watermark data instead of a template name.
        /// </summary>
        void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password,
            int times, DateTime startTime, DateTime endTime, int acl, WatermarkInfo wmInfo);

        bool isWarning(Exception ex);

        void iconChangeNotify(string fullpath);


        /// <summary>
        /// 取得檔案的角色列表(Server 上的)
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        int[] getFileRoleList(String filename);

        int[] getFileAclList(String filename);

        /// <summary>
        /// 檢查使用者是否擁有授權角色
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        bool checkFileRole(String fullname);

        /// <summary>
        /// Compares the file's level with limitSecureLevel; the details of a failure go into res.
        /// </summary>
        int checkFileSecureLevel(String fullname, int limitSecureLevel, ErrorSecureLevelResponse res);

        String getArchiveID(String filename);

        bool canAuthroizeThisFile(String fullname);
    }
}
