/*
 * Uploads one file to rest/v1/aip/uploadDoc under the form field "file", with optional progress
 * and completion handlers, and keeps the wjipFile from the reply.
 */
using System;
using System.Collections.Specialized;

using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using ClientStub_CSharp.com.lanmeno.rest.wjip.data;

using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip.aip
{
	public class UploadDocAPI : BaseUploadRestAPI
	{
		public string mobileID;
		public string mobileFileName;
		public string viewerNameStr;
		public string localeStr;

		public WJIPFile wjipFile;

		public UploadDocAPI(String url, string file, string mobileID, string mobileFileName, string viewerNameStr, string localeStr,
			UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null) : 
			base(url, "rest/v1/aip/uploadDoc", "file", file, progressHandler, completedHandler)
		{
			this.mobileID = mobileID;
			this.mobileFileName = mobileFileName;
			this.viewerNameStr = viewerNameStr;
			this.localeStr = localeStr;
		}

		/// <summary>
		/// Form keys differ from the field names: mobileID goes out as "deviceId", mobileFileName
		/// as "fileName", viewerNameStr as "viewerName" and localeStr as "locale". Null or empty
		/// values are left out, so with only localeStr "en" set the form carries just locale.
		/// </summary>
		protected override void prepareFormData(NameValueCollection formData)
		{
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
			return JsonConvert.DeserializeObject<RestResult<UploadDocAPI>>(responseJson);
		}

		/// <summary>
		/// Reads the object that handleResponse produced; result must be a
		/// RestResult&lt;UploadDocAPI&gt;, or the cast throws.
		/// </summary>
		override public void handleResult(RestResult result)
		{
			RestResult<UploadDocAPI> rResult = (RestResult<UploadDocAPI>)result;
            this.wjipFile = rResult.response.wjipFile;
		}
	}
}
