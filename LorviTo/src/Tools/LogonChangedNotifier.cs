namespace LorviTo.Tools
{
    public delegate void LogonChangedDelegate(bool login);

    /// <summary>
    /// Tells the extension's parts (security levels, WebDAV copies) that the user logged in or
    /// out; DSRuntime.IsLogin fires it when it sees the change.
    /// </summary>
    public class LogonChangedNotifier
    {
        public static event LogonChangedDelegate LogonChanged;

        public static void FireLogonChanged(bool login)
        {
            LogonChangedDelegate handlers = LogonChanged;
            if (handlers == null)
                return;
            // Each listener is told, whatever another one throws.
            foreach (LogonChangedDelegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(login);
                }
                catch (System.Exception e)
                {
                    DebugMgr.Error(e);
                }
            }
        }
    }
}
