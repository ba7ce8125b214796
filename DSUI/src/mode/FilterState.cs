namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Why FilterCtrl keeps a file out of a decrypt, request-decrypt or encrypt list: the values are
    /// the Filter_* codes of the form library's file rows (DecryptFile, RequestDecryptFile), which
    /// pick the text shown for the row.
    /// </summary>
    public enum OpenFilterState
    {
        UNKNOW_FILE = 1,
        TOKEN_NOT_MATCH = 2,
        WRITABLE_MODE_NOT_SUPPORT = 3,
        SL_NOT_MATCH = 4,
        OVER_LIMIT_SL = 6,
        FILE_EXPIRE = 12,
        FILE_IN_VAULT = 20
    }

    /// <summary>
    /// Why a file is kept out of an exchange list (the Filter_* codes of ExchangeFile and
    /// RequestExchangeFile).
    /// </summary>
    public enum ExchangeFilterState
    {
        TOKEN_NOT_MATCH = 2,
        WRITABLE_MODE_NOT_SUPPORT = 3,
        SL_NOT_MATCH = 4
    }

    /// <summary>
    /// Why a file is kept out of an authorize list (the Filter_* codes of AuthorizeFile).
    /// </summary>
    public enum AuthorizeFilterState
    {
        WRITABLE_MODE_NOT_SUPPORT = 3
    }
}
