/*
 * Downloads a client update: getUrlPath asks the server for the update URL, and
 * BaseDownloadClientAPI does the download into destPath_str.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadUpdateClientAPI : BaseDownloadClientAPI
    {
        private CClientInfo clientInfo;
        private int uiMode = -1;

        public DownloadUpdateClientAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, int uiMode_int, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
            clientInfo = clientInfo_class;
            uiMode = uiMode_int;
        }

        public override string methodName()
        {
            return "DownloadUpdateClient";
        }

        public override string getUrlPath()
        {
            // Every call builds and posts a new request that passes on the stored clientInfo and
            // uiMode. GetUpdateClientURLAPI.handleResult fills updateClientURL from the reply.
            GetUpdateClientURLAPI api = new GetUpdateClientURLAPI(ip, port, webPath, clientInfo, uiMode);
            api.doPost();
            return api.updateClientURL;
        }
    }
} // end of com.lanmeno.clientstub.client
