/*
 * Asks rest/v1/aip/checkingDocReadyService about a document identified by sha256, deviceId,
 * filename and viewerName, and keeps the returned wjipFile. The request JSON wraps this object
 * itself, and the response is read back as a RestResult of the same class.
 */
using System;

using ClientStub_CSharp.com.lanmeno.rest.wjip.data;

using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip.aip
{
	public class CheckingDocReadyServiceAPI : BaseRestAPI
	{
		public string sha256;
		public string deviceId;
		public string filename;
		public string viewerName;

		public WJIPFile wjipFile;

		public CheckingDocReadyServiceAPI(String url, string sha256, string deviceId, string filename, string viewerName) : 
			base(url, "rest/v1/aip/checkingDocReadyService")
		{
			this.sha256 = sha256;
			this.deviceId = deviceId;
			this.filename = filename;
			this.viewerName = viewerName;
		}

		override public string prepareJson()
		{
			RestRequest<CheckingDocReadyServiceAPI> rr = new RestRequest<CheckingDocReadyServiceAPI>(this.apiVer);
			rr.setRequest(this);
			return JsonConvert.SerializeObject(rr);
		}

		public override RestResult handleResponse(string responseJson)
		{
			return JsonConvert.DeserializeObject<RestResult<CheckingDocReadyServiceAPI>>(responseJson);
		}

		/// <summary>
		/// The cast needs the object built by handleResponse; any other RestResult type throws
		/// InvalidCastException.
		/// </summary>
		override public void handleResult(RestResult result) 
		{
			RestResult<CheckingDocReadyServiceAPI> rResult = (RestResult<CheckingDocReadyServiceAPI>)result;
            this.wjipFile = rResult.response.wjipFile;
		}
	}
}
