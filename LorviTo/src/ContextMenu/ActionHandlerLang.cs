/*
 * Supplies localized message templates for ActionHandler. Each property indexes its five-entry
 * array with DSRuntime.LocaleId, so an index outside 0 to 4 throws IndexOutOfRangeException. In
 * every array, entries 0 and 4 are English, 1 is traditional Chinese, 2 is simplified Chinese and
 * 3 is Japanese. Callers fill the placeholders with string.Format.
 */
namespace LorviTo.ContextMenu
{
    class ActionHandlerLang
    {
        /// <summary>
        /// {0} is filled with the product name and {1} with the file path, matching the arguments
        /// given in LoginAndLaunchRun.
        /// </summary>
        private static string[] mOpenSecuFileWithoutLogin = new string[] { 
            "You can not open encrypted file before login {0}.\n{1}",
            "您尚未登入{0}，無法開啟密文\n{1}",
            "您尚未登入{0}，无法开启密文\n{1}",
            "{0}にまだログインしませんので、暗号文を開けません\n{1}",
            "You can not open encrypted file before login {0}.\n{1}"
        };
        /// <summary>
        /// Read fresh on each access, so a change to LocaleId takes effect on the next message.
        /// </summary>
        public static string OpenSecuFileWithoutLogin
        {
            get
            {
                return mOpenSecuFileWithoutLogin[DSRuntime.LocaleId];
            }
        }

        /// <summary>
        /// {0} is the product name, used more than once in the same sentence. EncryptAux shows it
        /// when DS_EncryptFiles throws.
        /// </summary>
        private static string[] mEncryptFail_DS_NO_RUNNING = new string[] { 
            "Unable to communicate with {0}, please make sure the {0} is running.",
            "無法呼叫{0}進行加密，請確定{0}行程已經啟動",
            "无法呼叫{0}进行加密，请确定{0}行程已经启动",
            "{0}に連結失敗ですので、暗号化できません。{0}の起動状況をもう一度ご確認ください",
            "Unable to communicate with {0}, please make sure the {0} is running."
        };
        public static string EncryptFail_DS_NO_RUNNING
        {
            get
            {
                return mEncryptFail_DS_NO_RUNNING[DSRuntime.LocaleId];
            }
        }

        //2012/03/05 授權功能錯誤訊息
        private static string[] mAuthorizeFail_DS_NO_RUNNING = new string[] { 
            "Unable to communicate with {0}, please make sure the {0} is running.",
            "無法呼叫{0}進行授權，請確定{0}行程已經啟動",
            "无法呼叫{0}进行授权，请确定{0}行程已经启动",
            "{0}に連結失敗ですので、オーソライズすることはできません。{0}の起動状況をもう一度ご確認ください",
            "Unable to communicate with DS, please make sure the DS is running."
        };
        /// <summary>
        /// Formatted with the product name by AuthorizeAux when DS_AuthorizeFiles throws.
        /// </summary>
        public static string AuthorizeFail_DS_NO_RUNNING
        {
            get
            {
                return mAuthorizeFail_DS_NO_RUNNING[DSRuntime.LocaleId];
            }
        }

        /// <summary>
        /// Shown by the decrypt, vault and request-decrypt helpers when their broker call throws,
        /// with {0} as the product name.
        /// </summary>
        private static string[] mDecryptFail_DS_NO_RUNNING = new string[] { 
            "Unable to communicate with {0}, please make sure the {0} is running.",
            "無法呼叫{0}進行解密，請確定{0}行程已經啟動",
            "无法呼叫{0}进行解密，请确定{0}行程已经启动",
            "{0}に連結失敗ですので、解読化できません。{0}の起動状況をもう一度ご確認ください",
            "Unable to communicate with {0}, please make sure the {0} is running."
        };
        public static string DecryptFail_DS_NO_RUNNING
        {
            get
            {
                return mDecryptFail_DS_NO_RUNNING[DSRuntime.LocaleId];
            }
        }

        private static string[] mOutofVault_DS_NO_RUNNING = new string[] { 
            "Unable to communicate with {0}(Vault), please make sure the {0} is running.",
            "無法呼叫{0}進行移出保密櫃，請確定{0}行程已經啟動",
            "无法呼叫{0}进行移出，请确定{0}行程已经启动",
            "{0}に連結失敗ですので、解読化できません。{0}の起動状況をもう一度ご確認ください",
            "Unable to communicate with {0}, please make sure the {0} is running."
        };
        /// <summary>
        /// Same index rule as the other properties; {0} is the product name.
        /// </summary>
        public static string OutofVaultFail_DS_NO_RUNNING
        {
            get
            {
                return mOutofVault_DS_NO_RUNNING[DSRuntime.LocaleId];
            }
        }

        /// <summary>
        /// Note the order: {0} is the file path and {1} the product name, as PropertyFiles passes
        /// them.
        /// </summary>
        private static string[] mNotDSEncryptedFile = new string[] { 
            "{0} is not a valid {1} file.",
            "{0}並不是一個{1}產生出來的密文檔",
            "{0}并不是一个{1}产生出来的密文档",
            "{0}この暗号文が{1}から生成することではありません",
            "{0} is not a valid {1} file."
        };
        /// <summary>
        /// Used by PropertyFiles for each path that DSCoreAPI does not report as encrypted.
        /// </summary>
        public static string NotDSEncryptedFile
        {
            get
            {
                return mNotDSEncryptedFile[DSRuntime.LocaleId];
            }
        }

        private static string[] mInitEncryptFail = new string[] { 
            "Encryption Fail",
            "初始加密失敗",
            "初始加密失败",
            "初期暗号化は失敗となります",
            "Encryption Fail"
        };
        /// <summary>
        /// Text with no placeholders, so it needs no formatting.
        /// </summary>
        public static string InitEncryptFail
        {
            get
            {
                return mInitEncryptFail[DSRuntime.LocaleId];
            }
        }

        private static string[] mConvertFail = new string[] { 
            "Convertion Fail.",
            "舊版格式轉換失敗，請手動解密該檔案後，重新開啟。",
            "旧版格式转换失败，请手动解密该档案后，重新开启。",
            "旧バージョンフォーマットの転換は失敗となりますので、あのファイルを手動で解読した次第、もう一度開きください。",
            "Convertion Fail."
        };
        /// <summary>
        /// Text with no placeholders, so it needs no formatting.
        /// </summary>
        public static string ConvertFail
        {
            get
            {
                return mConvertFail[DSRuntime.LocaleId];
            }
        }

        /// <summary>
        /// {0} is the application name that failed DS_IsPolicyProcess. OpenFiles shows it just
        /// before it stops processing the file list.
        /// </summary>
        private static string[] mAppOutOfPolicy = new string[] { 
            "The application {0} is out of policy. You cannot use {0} to open encrypted file.",
            "應用程式{0}不屬於安全行程，無法開啟密文。",
            "应用程式{0}不属于安全行程，无法开启密文。",
            "アプリケーション{0}が安全プロセスではまりませんので、暗号文を開けません",
            "The application {0} is out of policy. You cannot use {0} to open encrypted file."
        };
        public static string AppOutOfPolicy
        {
            get
            {
                return mAppOutOfPolicy[DSRuntime.LocaleId];
            }
        }
    }
}
