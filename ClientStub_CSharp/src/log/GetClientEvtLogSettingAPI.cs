/*
 * Fetches the client event-log settings from the server and turns the reply into nine yes/no flags
 * on a new ClientEvtLogSetting. The request adds no parameters of its own, and handleResult does
 * all the parsing.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class GetClientEvtLogSettingAPI : BaseAPI
    {
        public ClientEvtLogSetting logSetting;
        
        public GetClientEvtLogSettingAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "GetClientEvtLogSetting(1008)")
        {
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            // Fields are separated by ';' and empty ones are dropped, so "Y;N;Y;Y;N;N;Y;N;Y"
            // yields nine entries. A reply with fewer than nine entries makes a later index throw.
            String[] resultAry = result.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            logSetting = new ClientEvtLogSetting();
            // Only the exact text "Y" sets a flag; "y", "N" or anything else leaves it false.
            logSetting.logCreateFile = resultAry[0] == "Y";
            logSetting.logOpenFile = resultAry[1] == "Y";
            logSetting.logCloseFile = resultAry[2] == "Y";
            logSetting.logEditFile = resultAry[3] == "Y";
            logSetting.logRenameFile = resultAry[4] == "Y";
            logSetting.logPrintFile = resultAry[5] == "Y";
            logSetting.logDeleteFile = resultAry[6] == "Y";
            logSetting.logCopyFile = resultAry[7] == "Y";
            logSetting.logEncryptFile = resultAry[8] == "Y";
        }
    }
}
