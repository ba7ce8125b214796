/*
 * Requests the disconnect duration. duration starts at 0 and is replaced by int.Parse of the
 * reply, which throws on non-numeric text.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDisconnectDurationAPI : BaseAPI
    {

        public int duration = 0;

        public GetDisconnectDurationAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDisconnectDuration")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            duration = int.Parse(resultPV.GetResultMsg());
        }
    }
} // end of com.lanmeno.clientstub.client
