/*
 * Sends this machine's MAC address, host name and client version to the server and parses the
 * reply into a DSMonitorEndTime. The three values are posted exactly as given to the constructor,
 * after the base parameters.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.monitor
{
    public class UpdateDSMonitorEndTimeAPI : BaseAPI
    {
        private String macAddress;
        private String hostName;
        private String clientVersion;

        public DSMonitorEndTime dsmonitorEndTime;

        public UpdateDSMonitorEndTimeAPI(String ip_str, int port_int, String webPath_str, String macAddress_str, String hostName_str, String clientVersion_str)
            : base(ip_str, port_int, webPath_str, "UpdateDSMonitorEndTime")
        {
            this.macAddress = macAddress_str;
            this.hostName = hostName_str;
            this.clientVersion = clientVersion_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("mac_address", macAddress);
            httpClient.PostItems.Add("host_name", hostName);
            httpClient.PostItems.Add("client_version", clientVersion);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A new DSMonitorEndTime is created for each reply, so a result object a caller
            // already holds is not altered.
            dsmonitorEndTime = new DSMonitorEndTime();
            dsmonitorEndTime.Parse(resultPV.GetResultMsg());
        }
    }
}
