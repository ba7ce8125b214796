/*
 * Posts a domain login carrying a username, a domain server name and client info, with no password
 * field, and parses the integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class NTDomainLoginAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private string username;
        private string domainSvrName;
        public int retCode;

        public NTDomainLoginAPI(string ip_str, int port_int, string webPath_str, string username_str, string domainSvrName_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "NTDomainLogin")
        {
            this.username = username_str;
            this.domainSvrName = domainSvrName_str;
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The keys are fixed (username, domain_svr_name, client_info) and are added after the
            // base parameters.
            httpClient.PostItems.Add("username", this.username);
            httpClient.PostItems.Add("domain_svr_name", this.domainSvrName);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A non-integer reply makes int.Parse throw FormatException and leaves retCode at 0 if
            // it was never set.
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
