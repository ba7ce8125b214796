/*
 * Batch form of the single upload. It posts several files under "files" to rest/v1/aip/uploadDocs,
 * lists each path as a filePaths form value and keeps the BatchWJIPFile from the reply.
 */
using System;
using System.Collections.Specialized;

using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using ClientStub_CSharp.com.lanmeno.rest.wjip.data;

using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip.aip
{
    public class UploadDocsAPI : BaseUploadRestAPI
    {
        public string mobileID;
        public string mobileFileName;
        public string viewerNameStr;
        public string localeStr;

        public BatchWJIPFile batchWJIPFile;

        /// <summary>
        /// Json.NET picks a public parameterless constructor when one exists, as when
        /// handleResponse builds RestResult&lt;UploadDocsAPI&gt;.
        /// </summary>
        public UploadDocsAPI() { }

        public UploadDocsAPI(String url, string[] files, string mobileID, string mobileFileName, string viewerNameStr, string localeStr,
            UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null) :
            base(url, "rest/v1/aip/uploadDocs", "files", files, progressHandler, completedHandler)
        {
            this.mobileID = mobileID;
            this.mobileFileName = mobileFileName;
            this.viewerNameStr = viewerNameStr;
            this.localeStr = localeStr;
        }

        /// <summary>
        /// NameValueCollection.Add keeps every value under a repeated key, so two paths give one
        /// filePaths key that holds both, in the order of filenames.
        /// </summary>
        protected override void prepareFormData(NameValueCollection formData)
        {
            foreach (string path in filenames)
            {
                formData.Add("filePaths", path);
            }

            // Optional fields follow the single-upload rule: null or empty ones are left out, and
            // the rest are sent as deviceId, fileName, viewerName and locale.
            if (mobileID != null && mobileID.Length > 0)
            {
                formData.Add("deviceId", mobileID);
            }
            if (mobileFileName != null && mobileFileName.Length > 0)
            {
                formData.Add("fileName", mobileFileName);
            }
            if (viewerNameStr != null && viewerNameStr.Length > 0)
            {
                formData.Add("viewerName", viewerNameStr);
            }
            if (localeStr != null && localeStr.Length > 0)
            {
                formData.Add("locale", localeStr);
            }
        }

        public override RestResult handleResponse(string responseJson)
        {
            return JsonConvert.DeserializeObject<RestResult<UploadDocsAPI>>(responseJson);
        }

        override public void handleResult(RestResult result)
        {
            RestResult<UploadDocsAPI> rResult = (RestResult<UploadDocsAPI>)result;
            this.batchWJIPFile = rResult.response.batchWJIPFile;
        }
    }
}
