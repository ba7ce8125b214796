/*
 * Downloads the full DS5 client installer to destPath as wjfs_inst.exe, asking the server for its
 * URL path first.
 */
using System.Windows.Forms;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadFullDS5FileAPI : BaseDownloadClientAPI
    {
        public DownloadFullDS5FileAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadFullDS5File";
        }

        /// <summary>
        /// Each call makes its own GetDownloadFullClient5Url request, and the url field it fills is
        /// returned as the path prepareUrl builds on.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadFullClient5UrlAPI getDownloadUrlApi = new GetDownloadFullClient5UrlAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }

    }
}
