/*
 * Returns an offline-agent license to the server, posting client_info and the licenseID supplied
 * at construction.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class ReturnOfflineAgentLicenseAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String licenseID;
        
        private String resultRet = "";

        public ReturnOfflineAgentLicenseAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String licenseID_str)
            : base(ip_str, port_int, webPath_str, "ReturnOfflineAgentLicense(1010)")
        {
            this.clientInfo = clientInfo_class;
            this.licenseID = licenseID_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("licenseID", licenseID);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is kept verbatim in the private resultRet. It starts as "" and is replaced
            // by whatever text the server sends.
            resultRet = resultPV.GetResultMsg();
        }
    }
}
