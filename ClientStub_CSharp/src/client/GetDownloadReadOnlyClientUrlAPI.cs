/*
 * Sends "GetDownloadReadOnlyClientUrl" with no extra parameters. Whatever text the server returns
 * is kept unchanged in url, and url is null before that.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadReadOnlyClientUrlAPI : BaseAPI
    {

        public string url;

        public GetDownloadReadOnlyClientUrlAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadReadOnlyClientUrl")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            url = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
