/*
 * Fetches the agent uninstall password from the server and keeps the raw result text in password,
 * without parsing.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetAgentUninstallPasswordAPI : BaseAPI
    {
        public string password;

        public GetAgentUninstallPasswordAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetAgentUninstallPassword")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            password = resultPV.GetResultMsg();
        }
    }
}
