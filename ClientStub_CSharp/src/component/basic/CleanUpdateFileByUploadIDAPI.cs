/*
 * Asks the server to clean up the update file tied to an upload ID and stores the numeric reply in
 * retCode. The target can be either ip and port or a CDlpServer.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.basic
{
    public class CleanUpdateFileByUploadIDAPI : BaseAPI
    {
        public string uploadId;

        public int retCode;

        public CleanUpdateFileByUploadIDAPI(string ip_str, int port_int, string webPath_str, string uploadId_str) : base(ip_str, port_int, webPath_str, "CleanUpdateFileByUploadID")
        {
            this.uploadId = uploadId_str;
        }

        public CleanUpdateFileByUploadIDAPI(CDlpServer server, string uploadId_str)
            : base(server, "CleanUpdateFileByUploadID")
        {
            this.uploadId = uploadId_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("uploadId", uploadId);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 turns a null reply into 0 and throws on text that is not a number.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
