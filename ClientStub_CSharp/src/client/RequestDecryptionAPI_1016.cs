/*
 * Submits a decryption request for the client, optionally tied to an upload ID, with the form
 * passed as JSON text. The server's numeric reply is stored in retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestDecryptionAPI_1016 : BaseAPI
    {
        private CClientInfo clientInfo;
        private string uploadId;
        private string decryptionFormJson;

        public int retCode;

        public RequestDecryptionAPI_1016(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, string uploadId_str, string decryptionForm_JsonStr)
            : base(ip_str, port_int, webPath_str, "RequestDecryption(1016)")
        {
            clientInfo = clientInfo_class;
            uploadId = uploadId_str;
            decryptionFormJson = decryptionForm_JsonStr;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // upload_id is left out entirely when uploadId is null, while client_info and
            // decryption_form_json are always posted.
            if (uploadId != null)
            {
                httpClient.PostItems.Add("upload_id", uploadId);
            }
            httpClient.PostItems.Add("decryption_form_json", decryptionFormJson);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse throws on a null or non-numeric reply, so a malformed answer surfaces as
            // an exception rather than as a code.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
