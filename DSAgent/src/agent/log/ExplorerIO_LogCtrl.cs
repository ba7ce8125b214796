using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// IO controller with its own tmp, dat and cut files under the user log path, kept apart from
    /// the plain IO queue files.
    /// </summary>
    public class ExplorerIO_LogCtrl : IO_LogCtrl
    {
        public ExplorerIO_LogCtrl()
        {
            string filename = "ds-explorer";
            logTmpFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".tmp");
            logSendFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".dat");
            logCutFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".cut" );
        }

        public override string getLogCtrlName()
        {
            return "ExplorerIO_LogCtrl";
        }

        public override Log factoryLog()
        {
            return new Log_ExplorerIO();
        }

        /// <summary>
        /// Under tmpLogLock, so new writes to the tmp file cannot interleave with the move.
        /// File.Move throws if the .dat file already exists, so the previous send file must be
        /// consumed first.
        /// </summary>
        public override void prepareSendFile()
        {
            lock (tmpLogLock)
            {
                // 替換檔名
                if (System.IO.File.Exists(logTmpFilename))
                {
                    System.IO.File.Move(logTmpFilename, logSendFilename);
                }
            }
        }
    }
}
