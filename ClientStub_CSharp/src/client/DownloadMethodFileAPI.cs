/*
 * Downloads a server file, named by a web root plus a file name, to an exact local path, using
 * either ip and port or a CDlpServer. destPath is passed as null because getDownloadFilename
 * returns local_filename instead.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class DownloadMethodFileAPI : BaseDownloadFileAPI
    {
        private string webRoot;
        private string local_filename;

        public DownloadMethodFileAPI(string ip_str, int port_int, string webPath_str, string webRoot_str, string filename_str, string local_filename_str)
            : base(ip_str, port_int, webPath_str, null, filename_str)
        {
            this.webRoot = webRoot_str;
            this.local_filename = local_filename_str;
        }

        public DownloadMethodFileAPI(CDlpServer server, string webRoot_str, string filename_str, string local_filename_str)
            : base(server, null, filename_str)
        {
            this.webRoot = webRoot_str;
            this.local_filename = local_filename_str;
        }

        public override string methodName()
        {
            return "DownloadMethodFileAPI";
        }

        /// <summary>
        /// The two parts are joined by plain concatenation, so webRoot must already end with the
        /// separator the server expects; for example, /files/ and a.bin give /files/a.bin.
        /// </summary>
        public override string getUrlPath()
        {
            return webRoot + filename;
        }

        public override string getDownloadFilename()
        {
            return local_filename;
        }
    }
}
