/*
 * Downloads the viewer 5 installer to destPath as wjfs_inst.exe. The companion
 * GetDownloadViewer5UrlAPI fetches the URL path from the server and keeps the raw result text in
 * url.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadViewer5FileAPI : BaseDownloadClientAPI
    {
        public DownloadViewer5FileAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadViewer5File";
        }

        /// <summary>
        /// Posts the companion request on every call and returns its url unchanged.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadViewer5UrlAPI getDownloadUrlApi = new GetDownloadViewer5UrlAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }
    }

    public class GetDownloadViewer5UrlAPI : BaseAPI
    {
        public string url;

        public GetDownloadViewer5UrlAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadViewer5Url")
        {
        }

        /// <summary>
        /// The whole result message is taken as the path, with no trimming or check.
        /// </summary>
        public override void handleResult(ProtocolVerifier resultPV)
        {
            url = resultPV.GetResultMsg();
        }
    }
}
