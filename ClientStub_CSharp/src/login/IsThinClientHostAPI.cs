/*
 * Asks whether this host is a thin client by posting agent and client info, and reduces the reply
 * to a boolean.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class IsThinClientHostAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private CClientAgentInfo agentInfo;
        public bool retBoolean;

        public IsThinClientHostAPI(string ip_str, int port_int, string webPath_str,
            CClientInfo clientInfo_class, CClientAgentInfo agentInfo_class)
            : base(ip_str, port_int, webPath_str, "IsThinClientHost")
        {
            this.clientInfo = clientInfo_class;
            this.agentInfo = agentInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("agent_info", this.agentInfo.ToString());
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Only an exact, case-sensitive 'N' means false. Any other reply, including 'n', an
            // empty string or an error text, sets retBoolean to true, unlike the 1016 variant,
            // which falls back to not-thin-client.
            if (resultPV.GetResultMsg().Equals("N"))
            {
                this.retBoolean = false;
                return;
            }
            this.retBoolean = true;
        }
    }
}
