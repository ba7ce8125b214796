/*
 * Posts a RequestOfflineAgent request with the client info, a group and an offline agent form
 * string, and parses the reply as an integer return code. The constructor only stores values, and
 * nothing is sent until the base class calls addParameter, which adds these items after the base
 * ones.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestOfflineAgentAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String dsGroup;
        private String offlineAgentForm;
        public int retCode;

        public RequestOfflineAgentAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, String dsGroup_str, String offlineAgentForm_Str)
            : base(ip_str, port_int, webPath_str, "RequestOfflineAgent(1010)")
        {
            clientInfo = clientInfo_class;
            dsGroup = dsGroup_str;
            offlineAgentForm = offlineAgentForm_Str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            // method
            base.addParameter(httpClient);
            // client info
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // group
            httpClient.PostItems.Add("group", dsGroup);
            // offlineagent_form
            httpClient.PostItems.Add("offlineagent_form", offlineAgentForm);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A non-numeric reply makes int.Parse throw, and retCode is left unchanged.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
