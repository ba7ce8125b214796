/*
 * Asks whether a given offline-agent license may be returned. It posts client_info and licenseID
 * and reduces the reply to a bool.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class CanReturnOfflineAgentLicenseAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String licenseID;

        /// <summary>
        /// Starts false and is overwritten on every reply.
        /// </summary>
        public bool canReturnOfflineAgentLicense = false;

        public CanReturnOfflineAgentLicenseAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String licenseID_str)
            : base(ip_str, port_int, webPath_str, "CanReturnOfflineAgentLicense(1010)")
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
            // The opposite default to CanRequestOfflineAgentAPI: only the exact text "Y" gives
            // true, so "y", "N", "" or a null reply all give false.
            if (resultPV.GetResultMsg() == "Y")
            {
                canReturnOfflineAgentLicense = true;
                return;
            }
            canReturnOfflineAgentLicense = false;
        }
    }
}
