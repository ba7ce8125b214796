namespace DSShared.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// How the UI logged in to the management server (the same numbers as Global.LOGIN_BY_*);
    /// only these constants are used, so it stands as a class.
    /// </summary>
    public class IModeCtrl
    {
        public const int ClientLoginType_Account = 1;
        public const int ClientLoginType_Host = 2;
        public const int ClientLoginType_NtDomain = 3;
    }
}
