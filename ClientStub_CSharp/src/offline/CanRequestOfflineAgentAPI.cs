/*
 * Asks the server whether this client may request an offline agent. It posts client_info and turns
 * the text reply into canRequest.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class CanRequestOfflineAgentAPI : BaseAPI
    {
        private CClientInfo clientInfo;

        public bool canRequest = false;

        public CanRequestOfflineAgentAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "CanRequestOfflineAgent")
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
            // Any reply other than exactly "N" counts as yes, including "Y" and "". A null reply
            // throws on the Equals call.
            canRequest = !resultPV.GetResultMsg().Equals("N");
        }
    }
}
