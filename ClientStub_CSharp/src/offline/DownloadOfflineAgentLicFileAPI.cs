/*
 * Downloads an offline-agent license file from the server into a local folder. It posts
 * client_info and host_id like the other APIs but overrides doPost, so the response body is
 * written to destPath/filename rather than read as result text. downloadStateCode is the only
 * value kept, and a file missing after the download becomes an exception.
 */
using System;
using System.IO;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class DownloadOfflineAgentLicFileAPI : BaseAPI
    {
        public const int ErrorCode_LicenseCountOver = 520;
        public const int ErrorCode_LicenseTypeError = 521;
        public const int ErrorCode_LicenseException = 522;

        private CClientInfo clientInfo;
        private String hostID;
        private String destPath;
        private String filename;
        
        /// <summary>
        /// The value returned by CHttpClient.DownloadFileByPost, which the trace log labels an HTTP
        /// state code.
        /// </summary>
        public int downloadStateCode;
        
        public DownloadOfflineAgentLicFileAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class, String hostID_str, String destPath_str, String filename_str)
            : base(ip_str, port_int, webPath_str, "DownloadOfflineAgentLicFile(1000)")
        {
            this.clientInfo = clientInfo_class;
            this.hostID = hostID_str;
            this.destPath = destPath_str;
            this.filename = filename_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("host_id", hostID);
        }
        public override void doPost()
        {
            try
            {
                DateTime startDate = DateTime.Now;
                if (methodTrace)
                {
                    ClientStub.log("[ClientStubTrace] [request] ({0}:{1}) webPath({2}) [method] ({3})", ip, port, webPath, method);
                }
                CHttpClient httpClient = new CHttpClient();
                // Kept in the field so the catch block's log line can report the URL once it has
                // been prepared.
                preparedUrl = prepareUrl(httpClient);
                httpClient.Url = preparedUrl;
                addParameter(httpClient);
                httpClient.Type = CHttpClient.PostTypeEnum.Post;
                // Path.DirectorySeparatorChar is '\\' on Windows, so destPath "C:\lic" and
                // filename "a.lic" give "C:\lic\a.lic". A destPath that already ends in a
                // separator gets a second one.
                String filePath = destPath + Path.DirectorySeparatorChar + filename;
                downloadStateCode = httpClient.DownloadFileByPost(filePath);
                if (methodTrace)
                {
                    TimeSpan ts = DateTime.Now - startDate;
                    ClientStub.log("[ClientStubTrace] [request] ({0}:{1}) webPath({2}) [method] ({3}) download-HttpStateCode({4}) costTime:({5} ms)", ip, port, webPath, method, downloadStateCode, ts.TotalMilliseconds);
                }

                // Success is decided here by the file being present after the call;
                // downloadStateCode is recorded but not tested.
                if (!File.Exists(filePath))
                {
                    throw new Exception("Download offline agent license file error!");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged only when methodLog is on, but it is rethrown either
                // way, so the caller always sees the failure.
                if (methodLog)
                {
                    ClientStub.log("[ClientStubLog] [request] ({0}:{1}) [method] ({2}) [preparedURL] ({3}) exception.({4})", ip, port, method, preparedUrl, ex.Message);
                    ClientStub.log(ex);
                }
                throw ex;
            }
        }
    }
}
