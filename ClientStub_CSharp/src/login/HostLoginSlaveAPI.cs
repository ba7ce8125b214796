/*
 * Same request shape as the host login, sent under the HostLoginSlave name: posts HostID and
 * client info and parses the integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class HostLoginSlaveAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        public int retCode;

        public HostLoginSlaveAPI(string ip_str, int port_int,
            string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "HostLoginSlave")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("hostID", this.clientInfo.HostID);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // retCode stays 0 until this runs. A non-integer reply throws FormatException from
            // int.Parse instead of setting it.
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
