/*
 * Holds shared string constants: a GUID text, the process name "explorer", the "ftp:" protocol
 * prefix, and three arrays of user messages.
 */
using LorviTo.Tools;

namespace LorviTo.OverlayIcon {
    public static class Constants {
        public const string GUID_EXPLORER_SEPARATE = "75dff2b7-6936-4c06-a8bb-676a7b00b24b";

        public const string EXPLORER_NAME = "explorer";

        /// <summary>
        /// Each message array holds five entries in the same order: English, Traditional Chinese,
        /// Simplified Chinese, Japanese, then Persian. In MSG_UNEXPECTED_ERROR the fifth entry
        /// repeats the English text.
        /// </summary>
        public static readonly string[] MSG_VAULT_FOR_FTP_PROTECTION = new string[] {
            "Vault protection for FTP Access", "保險櫃中禁止存取FTP", "保险柜中禁止存取FTP",
            "VaultではFTPへのアクセスが禁止されています", "دسترسی به FTP در Vault ممنوع است"};

        public static readonly string[] MSG_VAULT_PROTECTION = new string[] {
            "In the Vault protection, or contact the system administrator.", "保密櫃保護中，或洽系統管理員。", "保密柜保护中，或洽系统管理员。", 
            "セキュリティキャビネットの保護で、またはシステム管理者に連絡してください。", "دسترسی بهدر حفاظت از کابینه امنیتی، یا با مدیر سیستم تماس بگیرید."};

        /// <summary>
        /// Each entry contains a {0} placeholder, so it must be filled through String.Format.
        /// </summary>
        public static readonly string[] MSG_UNEXPECTED_ERROR = new string[] {
            "Unexpected error occurred. Please check explorer_log. [{0}]", 
            "系統發生未預期錯誤.. 請查看explorer_log. [{0}]", "系统发生未预期错误.. 请查看explorer_log. [{0}]",
            "システムで予期しないエラーが発生しました、explorer_logを参照してください。 [{0}]",
            "Unexpected error occurred. Please check explorer_log. [{0}]"};

        public const string FTP_PROTOCOL = "ftp:";
    }
}
