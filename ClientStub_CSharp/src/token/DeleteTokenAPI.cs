/*
 * Wraps the DeleteToken request: posts the token id and stores the integer reply in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class DeleteTokenAPI: BaseAPI
    {
        int tokenID;

        public int retCode;

        public DeleteTokenAPI(String ip_str, int port_int, String webPath_str, int tokenID_int):base(ip_str, port_int, webPath_str, "DeleteToken")
        {
            tokenID = tokenID_int;
        }


        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The id goes out under the lower-case key "tokenid" as decimal text, e.g. 12 becomes
            // "12".
            httpClient.PostItems.Add("tokenid", "" + tokenID);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            retCode = Int32.Parse(resultPV.GetResultMsg());
        }
    }

}
