/*
 * Submits a free viewer request for the client with the form passed as JSON text, optionally tied
 * to an upload ID and carrying watermark settings. The server's numeric reply is stored in
 * retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestFreeViewerFilesAPI_1016 : BaseAPI
    {
        private CClientInfo clientInfo;
        private string uploadId;
        private string freeviewerForm_json;
        private WatermarkInfo wmInfo;

        public int retCode;

        public RequestFreeViewerFilesAPI_1016(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, string uploadId_str, string freeviewerForm_JsonStr, WatermarkInfo wmInfo_class)
            : base(ip_str, port_int, webPath_str, "RequestFreeViewerFiles(1016)")
        {
            clientInfo = clientInfo_class;
            uploadId = uploadId_str;
            freeviewerForm_json = freeviewerForm_JsonStr;
            wmInfo = wmInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // upload_id is sent only when an upload ID was given; client_info and
            // freeviewer_form_json are always sent.
            if (uploadId != null)
            {
                httpClient.PostItems.Add("upload_id", uploadId);
            }
            httpClient.PostItems.Add("freeviewer_form_json", freeviewerForm_json);

            // Watermark settings are optional and are posted as the ToString text of wmInfo only
            // when it is set.
            if (wmInfo != null)
            {
                httpClient.PostItems.Add("wmInfo", wmInfo.ToString());
            }
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse throws on a null or non-numeric reply instead of returning a code.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
