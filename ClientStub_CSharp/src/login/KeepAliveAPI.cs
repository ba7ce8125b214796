/*
 * Sends a keep-alive carrying client info and treats any reply other than the integer 1 as failure
 * by throwing.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class KeepAliveAPI : BaseAPI
    {
        private CClientInfo clientInfo;

        public KeepAliveAPI(string ip_str, int port_int, string webPath_str,
            CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "KeepAlive")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A reply of '0' throws the 'Server no response!' exception. A non-numeric reply
            // throws FormatException from int.Parse before that check is reached.
            if (int.Parse(resultPV.GetResultMsg()) != 1)
            {
                throw new Exception("Server no response!");
            }
        }
    }
}
