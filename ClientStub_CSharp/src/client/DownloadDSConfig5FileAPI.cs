/*
 * Downloads a named configuration file into destPath, first asking the server for the path under
 * which config files are served.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadDSConfig5FileAPI : BaseDownloadFileAPI
    {
        public DownloadDSConfig5FileAPI(string ip_str, int port_int, string webPath_str, string destPath_str, string filename_str)
            : base(ip_str, port_int, webPath_str, destPath_str, filename_str)
        {
        }

        public override string methodName()
        {
            return "DownloadDSConfig5File";
        }

        public override string getUrlPath()
        {
            GetDownloadConfig5UrlPathAPI getDownloadUrlApi = new GetDownloadConfig5UrlPathAPI(ip, port, webPath);
            getDownloadUrlApi.doPost();

            // A missing or empty path returns null, which makes prepareUrl throw. Otherwise
            // filename is appended; for example, /cfg/ and a.xml give /cfg/a.xml.
            if (getDownloadUrlApi.urlPath == null || getDownloadUrlApi.urlPath.Length == 0)
            {
                return null;
            }
            else
            {
                return getDownloadUrlApi.urlPath + filename;
            }
        }
    }
}
