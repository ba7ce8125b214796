using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSDeletePathAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the source
	 *                the directory should end above with '/'.
	 *                the file should end with no '/'.
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;
	
	//return: 0: success, invalid path, other fail
	public int retCode;
	
	/// <summary>
	/// The return code is only meaningful after doPost has run.
	/// </summary>
	public FSDeletePathAPI(String ip_str, int port_int, String webPath_str, String fullPath_str) : base(ip_str, port_int, webPath_str, "FSDeletePath")
	{
		this.fullPath = fullPath_str;
		
	}
	
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		httpClient.PostItems.Add("fullPath", fullPath);
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{
		// A null message converts to 0, which reads as success.
		this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
	}
	
}
}
