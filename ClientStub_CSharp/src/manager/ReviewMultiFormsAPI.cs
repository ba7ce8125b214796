/*
 * Submits several form reviews in one request. The caller's string is posted as review_multiforms
 * with no checks here, alongside client_info, and the integer reply is kept in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.manager
{
    public class ReviewMultiFormsAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String review_multiforms;

        public int retCode;

        public ReviewMultiFormsAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String review_multiforms_str)
            : base(ip_str, port_int, webPath_str, "ReviewMultiForms")
        {
            this.clientInfo = clientInfo_class;
            this.review_multiforms = review_multiforms_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("review_multiforms", review_multiforms);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Only integer text parses; anything else throws FormatException and leaves retCode as
            // it was.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
