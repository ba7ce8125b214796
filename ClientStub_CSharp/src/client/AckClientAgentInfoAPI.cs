/*
 * Reports a client agent's info to the server through the AckClientAgentInfo call and reads
 * nothing back from the result.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class AckClientAgentInfoAPI : BaseAPI
    {
        private CClientAgentInfo agentInfo;

        public AckClientAgentInfoAPI(string ip_str, int port_int, string webPath_str, CClientAgentInfo agentInfo_class)
            : base(ip_str, port_int, webPath_str, "AckClientAgentInfo")
        {
            agentInfo = agentInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // agentInfo must be set, because its ToString text is the posted value and a null
            // would throw here.
            httpClient.PostItems.Add("agent_info", agentInfo.ToString());
        }
    }
}
