/*
 * Submits a decryption-form review for a client. The review text is posted exactly as supplied
 * under review_decryptionform, next to client_info, and the reply is parsed into an integer
 * retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.manager
{
    public class ReviewDecryptionFormAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String review_decryptionform;

        public int retCode;

        public ReviewDecryptionFormAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String review_decryptionform_str)
            : base(ip_str, port_int, webPath_str, "ReviewDecryptionForm")
        {
            this.clientInfo = clientInfo_class;
            this.review_decryptionform = review_decryptionform_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("review_decryptionform", review_decryptionform);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse throws FormatException on a reply that is not an integer, so retCode
            // changes only on integer text such as "0".
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
