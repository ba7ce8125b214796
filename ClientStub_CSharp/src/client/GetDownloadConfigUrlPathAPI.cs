/*
 * Requests the config download URL path under "GetDownloadConfigUrlPath" and keeps the reply text
 * in urlPath as received.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadConfigUrlPathAPI : BaseAPI
    {

        public string urlPath;

        public GetDownloadConfigUrlPathAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadConfigUrlPath")
        {
        }

        /// <summary>
        /// This overload passes http_str to the base constructor in place of ip and port.
        /// </summary>
        public GetDownloadConfigUrlPathAPI(string http_str, string webPath_str)
            : base(http_str, webPath_str, "GetDownloadConfigUrlPath")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.urlPath = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
