/*
 * Sends an acknowledgement for a host's offline agent, posting client_info and host_id after the
 * base parameters. It declares no result field and no handleResult of its own.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class FireOfflineAgentAckAPI : BaseAPI
    {
        private String hostID;
        private CClientInfo clientInfo;
        
        public FireOfflineAgentAckAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String hostID_str)
            : base(ip_str, port_int, webPath_str, "FireOfflineAgentAck")
        {
            this.clientInfo = clientInfo_class;
            this.hostID = hostID_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("host_id", hostID);
        }
    }
}
