using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSMakePathAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the source
	 *                the directory should end above with '/'.
	 *                the file should end with no '/'.
	 *                The path can turncate without include '/'.
	 *     subPath  : subPath is included by fullPath
	 *                the directory should end above with '/' 
	 *                or end with no '/'.
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;
	private String subPath;
	
	//return: path(created), Null:failed
	public String newPath;
	
	/// <summary>
	/// subPath must lie inside fullPath; both are posted unchanged.
	/// </summary>
	public FSMakePathAPI(String ip_str, int port_int, String webPath_str, String fullPath_str, String subPath_str) : base(ip_str, port_int, webPath_str, "FSMakePath")
	{
		this.fullPath = fullPath_str;
		this.subPath = subPath_str;
		
	}
	
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		httpClient.PostItems.Add("fullPath", fullPath);
		httpClient.PostItems.Add("subPath", subPath);
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{
		// The server's message is stored as is, so a null or empty value is how a failure shows
		// up.
		this.newPath = resultPV.GetResultMsg();
	}
	
}
}
