/*
 * Supplies context-menu captions in the language chosen by DSRuntime.LocaleId. Each caption is an
 * array of five strings indexed by that id, and each property returns the entry for the stored id.
 * An id outside 0 to 4 makes the getters throw IndexOutOfRangeException.
 */
namespace LorviTo.ContextMenu
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    class WjfsContextMenuLang
    {
        /// <summary>
        /// Captured once in the constructor, so later LocaleId changes do not affect an existing
        /// instance.
        /// </summary>
        private int mLocaleId;
        /// <summary>
        /// Every caption array uses the same slot order: 0 English, 1 Traditional Chinese, 2
        /// Simplified Chinese, 3 Japanese, 4 Persian. A new language must be appended at the same
        /// index in every array.
        /// </summary>
        private String[] mOpenSecuFile = new String[] { "Open DS File", "開啟密文", "开启密文", "暗号文を開きます", "باز متن رمزی" };

        private String[] mEncryptFile = new String[] { "Encrypt File", "加密文件", "加密文件", "ファイルを暗号されます", "فایل های رمزگذاری شده" };

        private String[] mDecryptFile = new String[] { "Decrypt File", "解密文件", "解密文件", "ファイルを解読されます", "رمزگشایی فایل ها" };

        private String[] mRequestDecryptFile = new String[] { "Request Decrypt File", "申請解密", "申请解密", "解読することを申請します", "درخواست پاسخ به رمزگشایی فایل ها" };

        private String[] mAuthorizeFile = new String[] { "Authorize File", "授權檔案", "授权档案", "ファイルをオーソライズします", "Authorize File" };

        private String[] mEncryptFolder = new String[] { "Encrypt Folder", "加密資料夾", "加密文件夾", "フォルダを暗号されます", "رمزگذاری پوشه" };

        private String[] mDecryptFolder = new String[] { "Decrypt Folder", "解密資料夾", "解密文件夾", "フォルダを解読されます", "رمزگشایی یک پوشه" };

        private String[] mRestoreFile = new String[] { "Restore File", "還原版本", "还原版本", "ファイルを戻します", "رفع نسخه" };

        private String[] mCompressFiles = new String[] { "Compress Files", "壓縮檔案", "压缩档案", "圧縮アーカイブ", "فشرده بایگانی" };
        private String[] mDocumentProperty = new String[] { "Property", "文件內容", "文件内容", "ファイル内容", "محتویات فایل" };
        /// <summary>
        /// The four vault caption arrays repeat the Chinese text in every non-English slot.
        /// </summary>
        private String[] mOutofVault = new String[] { "Move to be encrypted", "取出成密文", "取出成密文", "取出成密文", "取出成密文" };
        private String[] mOutofVaultDecrypt = new String[] { "Moveto be decrypted", "取出成明文", "取出成明文", "取出成明文", "取出成明文" };
        private String[] mRequestOutofVault = new String[] { "Request Out of Vault", "申請取出成密文", "申請取出成密文", "申請取出成密文", "申請取出成密文" };
        private String[] mRequestOutofVaultDecrypt = new String[] { "Request to move to be Decrypte", "申請取出成明文", "申請取出成明文", "申請取出成明文", "申請取出成明文" };
        private String[] mSecurityLevel = new string[] { "Security Level", "機密等級", "机密等级", "秘密レベル", "سطح راز" };
        /// <summary>
        /// The Japanese and Persian slots hold the English caption.
        /// </summary>
        private String[] mChangeKey = new String[] { "Change Private Key", "更换密鑰", "更换密钥", "Change Private Key", "Change Private Key" };
        
        public WjfsContextMenuLang()
        {
            // The id is used directly as an array index, with no range check.
            mLocaleId = DSRuntime.LocaleId;
        }

        public String OpenSecuFile
        {
            get { return mOpenSecuFile[mLocaleId];}
        }

        public String EncryptFile
        {
            get { return mEncryptFile[mLocaleId];}
        }

        public String DecryptFile
        {
            get { return mDecryptFile[mLocaleId];}
        }

        public String RequestDecryptFile
        {
            get { return mRequestDecryptFile[mLocaleId];}
        }
        
        public String AuthorizeFile
        {
            get { return mAuthorizeFile[mLocaleId];}
        }

        public String EncryptFolder
        {
            get { return mEncryptFolder[mLocaleId];}
        }

        public String DecryptFolder
        {
            get { return mDecryptFolder[mLocaleId];}
        }
        
        public String RestoreFile
        {
            get {  return mRestoreFile[mLocaleId];}
        }

        public String CompressFiles
        {
        	get { return mCompressFiles[mLocaleId];}
        }
        /// <summary>
        /// Returns the mOutofVault captions, for example "Move to be encrypted" in slot 0.
        /// </summary>
        public String RequestOutofVault
        {
            get { return mOutofVault[mLocaleId]; }
        }
        /// <summary>
        /// Returns the mOutofVaultDecrypt captions.
        /// </summary>
        public String RequestOutofVaultDecrypt
        {
            get { return mOutofVaultDecrypt[mLocaleId]; }
        }
        public String DocumentProperty
        {
            get { return mDocumentProperty[mLocaleId]; }
        }
        public String SecurityLevel
        {
            get { return mSecurityLevel[mLocaleId]; }
        }
        public String ChangeKey
        {
            get { return mChangeKey[mLocaleId]; }
        }
    }
}
