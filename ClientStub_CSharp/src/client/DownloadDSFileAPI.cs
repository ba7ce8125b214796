/*
 * Downloads the DS client installer to destPath as wjfs_inst.exe.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadDSFileAPI : BaseDownloadClientAPI
    {
        public DownloadDSFileAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadDSFile";
        }

        /// <summary>
        /// Posts a GetDownloadClientUrl request on every call and returns its url field as the path
        /// that prepareUrl prefixes with the server address.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadClientUrlAPI getDownloadUrlApi = new GetDownloadClientUrlAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }
    }
}
