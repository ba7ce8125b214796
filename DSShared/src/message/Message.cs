namespace DSShared.com.lanmeno.dsclient.message
{
    /// <summary>
    /// Result codes of the UI's login steps; each name carries its value.
    /// </summary>
    public class Message
    {
        public const int FAIL_GENERAL_1 = 1;
        public const int NO_CONFIG_FILE_4 = 4;
    }
}
