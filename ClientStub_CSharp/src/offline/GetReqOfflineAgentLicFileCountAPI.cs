/*
 * Asks how many offline-agent license file requests exist for a client and stores the integer
 * reply in count.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class GetReqOfflineAgentLicFileCountAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        
        public int count = 0;

        public GetReqOfflineAgentLicFileCountAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetReqOfflineAgentLicFileCount")
        {
            this.clientInfo = clientInfo_class;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // count starts at 0 and is replaced only on a reply that parses. "3" gives 3, while
            // text that is not numeric throws FormatException before any assignment.
            count = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
