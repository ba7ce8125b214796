/*
 * Downloads the read-only DS5 client installer to destPath as wjfs_inst.exe, asking the server for
 * its URL path first.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadReadOnlyDS5FileAPI : BaseDownloadClientAPI
    {
        public DownloadReadOnlyDS5FileAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadReadOnlyDS5File";
        }

        /// <summary>
        /// Each call posts a GetDownloadReadOnlyClient5Url request and returns its url field for
        /// prepareUrl to prefix.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadReadOnlyClient5UrlAPI getDownloadUrlApi = new GetDownloadReadOnlyClient5UrlAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }
    }
}
