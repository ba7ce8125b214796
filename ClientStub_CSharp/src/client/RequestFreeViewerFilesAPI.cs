/*
 * Posts a RequestFreeViewerFiles request for an uploaded set of files and stores the numeric reply
 * as retCode. The request sends the client info, upload id, group, form, access value and
 * watermark settings. The watermark info object is optional: when it is null the wmInfo item is
 * not posted at all, while every other item is always added.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class RequestFreeViewerFilesAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private String uploadId;
        private String dsGroup;
        private String freeviewerForm;
        private int acl;
        private String wmTemplate;
        private WatermarkInfo wmInfo;
        public int retCode;

        public RequestFreeViewerFilesAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, String uploadId_str, String dsGroup_str, String freeviewerForm_Str, int acl_int, String wmTemplate_str, WatermarkInfo wmInfo_class)
            : base(ip_str, port_int, webPath_str, "RequestFreeViewerFiles(1015)")
        {
            clientInfo = clientInfo_class;
            uploadId = uploadId_str;
            dsGroup = dsGroup_str;
            freeviewerForm = freeviewerForm_Str;
            acl = acl_int;
            wmTemplate = wmTemplate_str;
            wmInfo = wmInfo_class;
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
            // freeviewer_form
            httpClient.PostItems.Add("freeviewer_form", freeviewerForm);
            // acl
            httpClient.PostItems.Add("acl", acl + "");
            // wmTemplate
            httpClient.PostItems.Add("wmTemplate", wmTemplate);
            // wmInfo
            if (wmInfo != null)
            {
                // The watermark info is sent in its ToString form, and when wmInfo is null the
                // request carries only wmTemplate for the watermark.
                httpClient.PostItems.Add("wmInfo", wmInfo.ToString());
            }
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The whole result message must be a plain integer, because int.Parse throws on
            // anything else, including an empty reply.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
