/*
 * Asks the server for this client's offline-agent state. It posts client_info and reads the reply
 * as an integer into state.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class GetOfflineAgentStateAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        
        public int state;

        public GetOfflineAgentStateAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetOfflineAgentState")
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
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for text that
            // is not numeric, such as "N".
            state = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
