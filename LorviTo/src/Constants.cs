namespace LorviTo
{
    /// <summary>
    /// Console text colours (the console's attribute bits: blue 1, green 2, red 4).
    /// </summary>
    public enum ForeGroundColour
    {
        Cyan = 3,
        Red = 4,
        Yellow = 6,
        Grey = 7
    }

    /// <summary>
    /// The overlay a file gets: its payload type plus one (0 for a plain file), in the order of
    /// MINOZA's DT_PAYLOAD_TYPE; UNKNOWN when the type could not be read (yet).
    /// </summary>
    public enum IconType
    {
        NONE = 0,
        DS = 1,
        FV = 2,
        FV_ACL = 3,
        DS55R = 4,
        DS55W = 5,
        DMP = 6,
        MOSS = 7,
        FV_3 = 8,
        ADP = 9,
        ADP_2 = 10,
        UNKNOWN = 255
    }

    /// <summary>
    /// Types of the system-log lines of FileLog.SystemLog: a mass-copy and a mass-delete alert.
    /// </summary>
    public static class SystemLogLevel
    {
        public const int WARNING = FileOP.FileLog.ALERT_COPY;
        public const int ALERT = FileOP.FileLog.ALERT_DELETE;
    }

    /// <summary>
    /// Types of the file-log lines of FileLog.Log and LogDir.
    /// </summary>
    public static class FileLogOpCode
    {
        public const int CopyAction = FileOP.FileLog.LOG_TYPE_COPY;
        public const int DeleteEvent = FileOP.FileLog.LOG_TYPE_DELETE;
    }

    /// <summary>
    /// What the Explorer hook does with a copy that SolidworkEPDM.CypherCopy has looked at: the
    /// copy failed, it is done already, or the hook copies the bytes as they are.
    /// </summary>
    public static class ExitCode
    {
        public const int Fail = -1;
        public const int ForceOK = 0;
        public const int RequestRawCopy = 1;
    }

    public static class ShellConstants
    {
        public const int SHCNE_ASSOCCHANGED = 0x08000000;
    }
}
