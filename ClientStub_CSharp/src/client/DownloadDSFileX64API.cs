/*
 * Downloads the x64 DS client installer to destPath as wjfs_inst.exe.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadDSFileX64API : BaseDownloadClientAPI
    {
        public DownloadDSFileX64API(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str)
        {
        }

        public override string methodName()
        {
            return "DownloadDSFileX64";
        }

        /// <summary>
        /// A fresh GetDownloadClientUrlX64 request is posted each time. Its url field goes to
        /// prepareUrl, which throws if that field is null or empty.
        /// </summary>
        public override string getUrlPath()
        {
            GetDownloadClientUrlX64API getDownloadUrlApi = new GetDownloadClientUrlX64API(ip, port, webPath);
            getDownloadUrlApi.doPost();

            return getDownloadUrlApi.url;
        }
    }
}
