/*
 * Posts a RequestDecryption request carrying the client info, an upload id, a group and a
 * decryption form string, and keeps the server's numeric reply. addParameter adds these items
 * after the base items, and handleResult reads the whole result message as the return code.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestDecryptionAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String uploadId;
        private String dsGroup;
        private String decryptionForm;
        public int retCode;

        public RequestDecryptionAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, String uploadId_str, String dsGroup_str, String decryptionForm_Str)
            : base(ip_str, port_int, webPath_str, "RequestDecryption(1010)")
        {
            clientInfo = clientInfo_class;
            uploadId = uploadId_str;
            dsGroup = dsGroup_str;
            decryptionForm = decryptionForm_Str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            // method
            base.addParameter(httpClient);
            // client info
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // upload_id
            httpClient.PostItems.Add("upload_id", uploadId);
            // group
            httpClient.PostItems.Add("group", dsGroup);
            // decryption_form
            httpClient.PostItems.Add("decryption_form", decryptionForm);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse accepts only a plain integer reply, so any other text throws
            // FormatException out of handleResult and retCode keeps its previous value.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
