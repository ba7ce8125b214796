namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// A file I/O entry of Explorer (ExplorerIO_LogCtrl's files).
    /// </summary>
    public class Log_ExplorerIO : Log_IO
    {
        public Log_ExplorerIO()
        {
            processName = "explorer.exe";
        }
    }
}
