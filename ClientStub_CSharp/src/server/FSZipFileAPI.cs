using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSZipFileAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the dir/file to be zipped
	 *                the directory should end above with '/'.
	 *                the file should end with no '/'.
	 *                The path can turncate without include '/'.
	 *     ZipFullPath : Full path of the zip file name
	 *                   the directory should end above with '/'.
	 *                   the file should end with no '/'.
	 *                   The path can turncate without include '/'.
	 */
	private String fullPath;
	private String zipFullPath;
	
	//return: 0: success, -1:invalid path, -2:existed sub path, other fail
	public int retCode;
	
	/// <summary>
	/// fullPath is the source to compress and zipFullPath is the zip to create.
	/// </summary>
	public FSZipFileAPI(String ip_str, int port_int, String webPath_str, String fullPath_str, String zipFullPath_str) : base(ip_str, port_int, webPath_str, "FSZipFile")
	{
		this.fullPath = fullPath_str;
		this.zipFullPath = zipFullPath_str;
		
	}
	
	public FSZipFileAPI(CDlpServer server, String fullPath_str, String zipFullPath_str) : base(server, "FSZipFile")
	{
		this.fullPath = fullPath_str;
		this.zipFullPath = zipFullPath_str;
	}
	
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		httpClient.PostItems.Add("fullPath", fullPath);
		httpClient.PostItems.Add("zipFullPath", zipFullPath);
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{
		// 0 means success, -1 means an invalid path and -2 means an existing sub path. A null
		// message gives 0.
		this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
	}
	
}
}
