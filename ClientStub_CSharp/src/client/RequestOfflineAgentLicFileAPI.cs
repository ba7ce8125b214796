/*
 * Posts a RequestOfflineAgentLicFile request carrying the client info, group, offline agent form
 * and offline user info strings, and reads the reply as an integer return code. It posts the same
 * items as the offline agent request plus offlineuser_info, and handleResult keeps only the parsed
 * number.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestOfflineAgentLicFileAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String dsGroup;
        private String offlineAgentForm;
        private String offlineUserInfo;
        public int retCode;

        public RequestOfflineAgentLicFileAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, String dsGroup_str, String offlineAgentForm_Str, String offlineUserInfo_Str)
            : base(ip_str, port_int, webPath_str, "RequestOfflineAgentLicFile(1010)")
        {
            clientInfo = clientInfo_class;
            dsGroup = dsGroup_str;
            offlineAgentForm = offlineAgentForm_Str;
            offlineUserInfo = offlineUserInfo_Str;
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
            // offlineuser_info
            httpClient.PostItems.Add("offlineuser_info", offlineUserInfo);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is parsed with int.Parse, so any text other than an integer throws
            // FormatException and retCode keeps its last value.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
