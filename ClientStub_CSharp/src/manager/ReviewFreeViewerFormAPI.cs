/*
 * Submits a free-viewer form review for a client. The review string is posted unchanged as
 * review_freeviewerform together with client_info, and the reply becomes an integer retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.manager
{
    public class ReviewFreeViewerFormAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String review_freeviewerform;

        public int retCode;

        public ReviewFreeViewerFormAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String review_freeviewerform_str)
            : base(ip_str, port_int, webPath_str, "ReviewFreeViewerForm")
        {
            this.clientInfo = clientInfo_class;
            this.review_freeviewerform = review_freeviewerform_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("review_freeviewerform", review_freeviewerform);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A reply that is not an integer makes int.Parse throw FormatException before retCode
            // is assigned.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
