/*
 * Asks whether this host is a thin client and maps the text reply onto three codes: thin client,
 * not thin client, or duplicated host ID. Agent and client info are posted just as in
 * IsThinClientHostAPI.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class IsThinClientHostAPI_1016 : BaseAPI
    {
        public const int Ret_NotThinClient = 0;
        public const int Ret_ThinClient = 1;
        public const int Ret_GUID_Duplicate = 2;


        private CClientInfo clientInfo;
        private CClientAgentInfo agentInfo;
        public int retType;

        public IsThinClientHostAPI_1016(string ip_str, int port_int, string webPath_str,
            CClientInfo clientInfo_class, CClientAgentInfo agentInfo_class)
            : base(ip_str, port_int, webPath_str, "IsThinClientHost(1016)")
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
            // Matching is exact and case-sensitive: 'Y' gives Ret_ThinClient (1), 'N' gives
            // Ret_NotThinClient (0), and 'DUPLICATED_HOSTID' gives Ret_GUID_Duplicate (2).
            if (resultPV.GetResultMsg().Equals("Y"))
            {
                this.retType = Ret_ThinClient;
                return;
            }
            else if (resultPV.GetResultMsg().Equals("N"))
            {
                this.retType = Ret_NotThinClient;
                return;
            }
            else if (resultPV.GetResultMsg().Equals("DUPLICATED_HOSTID"))
            {
                this.retType = Ret_GUID_Duplicate;
                return;
            }

            // Any other reply, such as 'y' or an empty string, is logged with its text and treated
            // as not a thin client. Whenever this method returns normally, retType is one of the
            // three codes.
            ClientStub.log("[IsThinClientHostAPI_1016] 收到認不懂的 result (" + resultPV.GetResultMsg() + "), 直接當成 NotThinClient.");
            this.retType = Ret_NotThinClient;
        }
    }
}
