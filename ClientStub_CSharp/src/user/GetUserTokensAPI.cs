/*
 * Sends client_info and parses the reply into a fresh UserTokens each time handleResult runs, so
 * tokens holds only the latest post's result. tokens stays null until a post succeeds.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class GetUserTokensAPI : BaseAPI
    {
        CClientInfo clientInfo;
        public UserTokens tokens;

        public GetUserTokensAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserTokens")
        {
            this.clientInfo = clientInfo_class;
        }

        override public void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        override public void handleResult(ProtocolVerifier resultPV)
        {
            tokens = new UserTokens();
            tokens.Parse(resultPV.GetResultMsg());
        }
    }
}
