/*
 * Requests a config download URL path and stores the reply text unchanged in urlPath.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadConfig5UrlPathAPI : BaseAPI
    {

        public string urlPath;

        public GetDownloadConfig5UrlPathAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadConfig5UrlPath")
        {
        }

        /// <summary>
        /// Lets the caller reach the server through http_str instead of ip and port. The method
        /// name sent is the same.
        /// </summary>
        public GetDownloadConfig5UrlPathAPI(string http_str, string webPath_str)
            : base(http_str, webPath_str, "GetDownloadConfig5UrlPath")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.urlPath = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
