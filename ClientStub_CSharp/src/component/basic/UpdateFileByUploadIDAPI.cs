/*
 * Tells the server to apply an uploaded file, named by upload ID, to a target. The target is
 * described by a client path, an optional server location and an optional full path. Four
 * constructors cover ip and port versus CDlpServer, each with or without fullPath. The reply code
 * goes to retCode, and errorMsg is filled when that code is non-zero.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.basic
{
    public class UpdateFileByUploadIDAPI : BaseAPI
    {
        /// <summary>
        /// Always posted as clientPath.
        /// </summary>
        public string clientPath;
        /// <summary>
        /// 檔案在Server端的路徑(server restore path)
        /// </summary>
        public string location;
        /// <summary>
        /// Always posted as uploadId; it identifies which uploaded content is applied.
        /// </summary>
        public string uploadId;
        /// <summary>
        /// Optional: set only by the constructors that take it, and posted only when non-null.
        /// </summary>
        public string fullPath;

        public int retCode;
        public string errorMsg;

        /// <summary>
        /// Leaves fullPath null, so no fullPath item is sent.
        /// </summary>
        public UpdateFileByUploadIDAPI(string ip_str, int port_int, string webPath_str, string clientPath_str, string location_str, string uploadId_str)
            : base(ip_str, port_int, webPath_str, "UpdateFileByUploadID")
        {
            this.clientPath = clientPath_str;
            this.location = location_str;
            this.uploadId = uploadId_str;
        }

        public UpdateFileByUploadIDAPI(CDlpServer server, string clientPath_str, string location_str, string uploadId_str)
            : base(server, "UpdateFileByUploadID")
        {
            this.clientPath = clientPath_str;
            this.location = location_str;
            this.uploadId = uploadId_str;
        }

        public UpdateFileByUploadIDAPI(string ip_str, int port_int, string webPath_str, string clientPath_str, string location_str, string uploadId_str, string fullPath_str)
            : base(ip_str, port_int, webPath_str, "UpdateFileByUploadID")
        {
            this.clientPath = clientPath_str;
            this.location = location_str;
            this.uploadId = uploadId_str;
            this.fullPath = fullPath_str;
        }

        public UpdateFileByUploadIDAPI(CDlpServer server, string clientPath_str, string location_str, string uploadId_str, string fullPath_str)
            : base(server, "UpdateFileByUploadID")
        {
            this.clientPath = clientPath_str;
            this.location = location_str;
            this.uploadId = uploadId_str;
            this.fullPath = fullPath_str;
        }

        /// <summary>
        /// clientPath and uploadId are posted every time, while location and fullPath are added
        /// only when non-null.
        /// </summary>
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("clientPath", clientPath);
            if (location != null)
            {
                httpClient.PostItems.Add("location", location);
            }
            httpClient.PostItems.Add("uploadId", uploadId);
            if (fullPath != null)
            {
                httpClient.PostItems.Add("fullPath", fullPath);
            }
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Only the code is required on success; for example, 0 leaves errorMsg unset and
            // 2,denied sets it to denied. Empty fields are dropped, so a non-zero code with no
            // message throws.
            string[] ret = resultPV.GetResultMsg().Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            retCode = System.Convert.ToInt32(ret[0]);
            if (retCode != 0)
            {
                errorMsg = ret[1];
            }
        }
    }
}
