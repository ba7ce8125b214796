using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSRenamePathAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the source
	 *                the directory should end above with '/'.
	 *                the file should end with no '/'.
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;
	private String newName;
	
	//return: 0: success, invalid path, existed new name, other fail
	public int retCode;
	
	/// <summary>
	/// newName is a name only, not a path; it is posted as given.
	/// </summary>
	public FSRenamePathAPI(String ip_str, int port_int, String webPath_str, String fullPath_str, String newName_str) : base(ip_str, port_int, webPath_str, "FSRenamePath")
	{
		this.fullPath = fullPath_str;
		this.newName = newName_str;
		
	}
	
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		httpClient.PostItems.Add("fullPath", fullPath);
		httpClient.PostItems.Add("newName", newName);
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{
		// Any nonzero value is a failure; a null message converts to 0.
		this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
	}
	
}
}
