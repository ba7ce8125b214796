/*
 * Sends "GetOfflineAgentLmt" and hands the reply text to a new DateLmt's Parse. Each reply
 * replaces dateLmt with a fresh object rather than updating the old one.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetOfflineAgentLmtAPI : BaseAPI
    {

        public DateLmt dateLmt;

        public GetOfflineAgentLmtAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetOfflineAgentLmt")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            dateLmt = new DateLmt();
            dateLmt.Parse(resultPV.GetResultMsg());
        }
    } // end of class GetOfflineAgentLmtAPI
} // end of com.lanmeno.clientstub.client
