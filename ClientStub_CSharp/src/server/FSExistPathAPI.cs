/*
 * Asks the server through "FSExistPath" whether fullPath exists; the path is posted as "fullPath"
 * and the reply is read as an integer.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSExistPathAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the source
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;
		
	//return
	public Boolean isExist;
	
	public FSExistPathAPI(String ip_str, int port_int, String webPath_str, String fullPath_str) : base(ip_str, port_int, webPath_str, "FSExistPath")
	{
		this.fullPath = fullPath_str;
	}

	public FSExistPathAPI(CDlpServer server, String fullPath_str) 	: base(server, "FSExistPath")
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
		// Only a reply of exactly 1 sets isExist; 0 or any other number gives false, and a
		// non-numeric reply throws.
		isExist = Convert.ToInt32(resultPV.GetResultMsg()) == 1;
	}
	
}
}
