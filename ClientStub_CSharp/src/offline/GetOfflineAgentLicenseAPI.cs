/*
 * Requests the client's offline-agent license. It posts client_info and hands the whole reply text
 * to OfflineAgentLicense.Parse.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class GetOfflineAgentLicenseAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        
        public OfflineAgentLicense offAgentLic;

        public GetOfflineAgentLicenseAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetOfflineAgentLicense")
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
            // A new license object is built for every reply, so offAgentLic stays null until a
            // reply has been handled.
            offAgentLic = new OfflineAgentLicense();
            offAgentLic.Parse(resultPV.GetResultMsg());
        }
    }
}
