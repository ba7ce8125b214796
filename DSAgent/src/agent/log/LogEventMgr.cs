namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    public delegate void LogEventHandler(Log log);

    /// <summary>
    /// Hands each I/O log entry, as it is logged, to whoever listens.
    /// </summary>
    public class LogEventMgr
    {
        public event LogEventHandler LogEvent;

        public void fireLogEvent(Log log)
        {
            LogEventHandler handler = LogEvent;
            if (handler != null)
            {
                handler(log);
            }
        }
    }
}
