/*
 * Requests the app count with no extra parameters and parses the reply with int.Parse. Non-numeric
 * text throws FormatException and leaves count unchanged.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetAppCountAPI : BaseAPI
    {

        public int count;

        public GetAppCountAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetAppCount")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            count = int.Parse(resultPV.GetResultMsg());
        }
    } // end of class GetAppCountAPI
} // end of com.lanmeno.clientstub.client
