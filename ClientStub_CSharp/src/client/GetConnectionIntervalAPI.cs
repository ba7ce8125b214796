/*
 * Requests the connection interval and parses the reply with long.Parse into interval. interval
 * stays 0 until a reply parses.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetConnectionIntervalAPI : BaseAPI
    {

        public long interval = 0;

        public GetConnectionIntervalAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetConnectionInterval")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            interval = long.Parse(resultPV.GetResultMsg());
        }
    }
} // end of com.lanmeno.clientstub.client
