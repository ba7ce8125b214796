/*
 * Posts an UpdateCEOAgentEndTime request that identifies the agent by MAC address, host name and
 * agent version, and turns the reply into a CEOAgentEndTime object. Unlike the requests that post
 * client_info, this one sends only these three items after the base ones.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class UpdateCEOAgentEndTimeAPI : BaseAPI
    {
        private String macAddress;
        private String hostName;
        private String agentVersion;
        public CEOAgentEndTime ceoAgentEndTime;

        public UpdateCEOAgentEndTimeAPI(string ip_str, int port_int, string webPath_str, String macAddress_str, String hostName_str, String agentVersion_str)
            : base(ip_str, port_int, webPath_str, "UpdateCEOAgentEndTime")
        {
            macAddress = macAddress_str;
            hostName = hostName_str;
            agentVersion = agentVersion_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            // method
            base.addParameter(httpClient);
            // macAddress
            httpClient.PostItems.Add("mac_address", macAddress);
            // hostName
            httpClient.PostItems.Add("host_name", hostName);
            // agentVersion
            httpClient.PostItems.Add("agent_version", agentVersion);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // 回傳結果: CEOAgentEndTime
            ceoAgentEndTime = new CEOAgentEndTime();
            // A new object is assigned before parsing, so if Parse throws, the field holds that
            // new object rather than the result of an earlier call.
            ceoAgentEndTime.Parse(resultPV.GetResultMsg());
        }
    }
}
