/*
 * Requests the client download URL with no extra parameters. url holds the reply text as received
 * and is null before any reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadClientUrlAPI : BaseAPI
    {

        public string url;

        public GetDownloadClientUrlAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadClientUrl")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            url = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
