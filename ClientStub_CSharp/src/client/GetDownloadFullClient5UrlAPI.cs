/*
 * Requests the "GetDownloadFullClient5Url" download URL with no extra post items and stores the
 * reply text, unparsed, in url.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadFullClient5UrlAPI : BaseAPI
    {

        public string url;

        public GetDownloadFullClient5UrlAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadFullClient5Url")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.url = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
