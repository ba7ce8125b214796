/*
 * Requests "GetDownloadViewerUrl" with no extra parameters and keeps the reply text as received in
 * url, which is null before any reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadViewerUrlAPI : BaseAPI
    {

        public string url;

        public GetDownloadViewerUrlAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadViewerUrl")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            url = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
