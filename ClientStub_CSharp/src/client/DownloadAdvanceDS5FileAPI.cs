/*
 * Downloads the advance DS5 client installer to destPath as wjfs_inst.exe, asking the server for
 * its URL path first.
 */
using System.Windows.Forms;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadAdvanceDS5FileAPI : BaseDownloadClientAPI
    {
        public DownloadAdvanceDS5FileAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadAdvanceDS5File";
        }

        /// <summary>
        /// Every call posts a fresh GetDownloadAdvanceClient5Url request. The url field it fills
        /// becomes the path that prepareUrl appends to the base address.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadAdvanceClient5UrlAPI getDownloadUrlApi = new GetDownloadAdvanceClient5UrlAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }
    }
}
