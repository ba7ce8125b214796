/*
 * Requests the checklist for one client. addParameter posts the client's ToString text as
 * client_info, and handleResult stores the reply unparsed in jsonStr, leaving any decoding to the
 * caller.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.manager
{
    public class GetChecklistAPI : BaseAPI
    {
        private CClientInfo clientInfo;

        public String jsonStr;

        public GetChecklistAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetChecklist")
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
            // Replaced on every reply, and null until a reply has been handled.
            jsonStr = resultPV.GetResultMsg();
        }
    }
}
