/*
 * Tells the server to apply an uploaded file to a group. The request names the file's client path,
 * the upload ID returned by ClientStub.UploadFiles, and the target group. The reply is a code,
 * followed by a message when the code is not 0.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class BatchUpdateUserGroupAPI : BaseAPI
    {
        public String clientPath;
        public String uploadId;
        public String groupId;

        public int retCode;
        public String errorMsg;

        public BatchUpdateUserGroupAPI(string ip_str, int port_int, string webPath_str, String clientPath_str, String uploadId_str, String groupId_str)
            : base(ip_str, port_int, webPath_str, "BatchUpdateUserGroup")
        {
            clientPath = clientPath_str;
            uploadId = uploadId_str;
            groupId = groupId_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("clientPath", clientPath);
            httpClient.PostItems.Add("uploadId", uploadId);
            httpClient.PostItems.Add("groupId", groupId);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // For example, "0" gives retCode 0, and "3,bad line" gives retCode 3 and errorMsg "bad
            // line". A message that contains a comma is cut at that comma.
            String[] results = resultPV.GetResultMsg().Split( ",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
            
            retCode = Convert.ToInt32(results[0]);

            if (retCode != 0) errorMsg = results[1];
        }
    }
}
