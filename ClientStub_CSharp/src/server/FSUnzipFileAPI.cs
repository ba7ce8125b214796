using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSUnzipFileAPI : BaseAPI
	{
	/*   param
	 *     ZipFullPath : Full path of the zip file
	 *                   the directory should end above with '/'.
	 *                   the file should end with no '/'.
	 *                   The path can turncate without include '/'.
	 *     OutputPath  : Full path of the output folder
	 *                   the directory should end above with '/'.
	 *                   the file should end with no '/'.
	 *                   The path can turncate without include '/'.
	 */
	private String zipFullPath;
	private String outputPath;
	
	//return: 0: success, -1:invalid path, -2:existed sub path, other fail
	public int retCode;
	
	/// <summary>
	/// The server code says -2 means a sub path already exists under outputPath.
	/// </summary>
	public FSUnzipFileAPI(String ip_str, int port_int, String webPath_str, String zipFullPath_str, String outputPath_str) : base(ip_str, port_int, webPath_str, "FSUnzipFile")
	{
		this.outputPath = outputPath_str;
		this.zipFullPath = zipFullPath_str;
		
	}

	public FSUnzipFileAPI(CDlpServer server, String zipFullPath_str, String outputPath_str) : base(server, "FSUnzipFile")
	{
		this.outputPath = outputPath_str;
		this.zipFullPath = zipFullPath_str;
	}
	
	/// <summary>
	/// The post item names are zipFullPath and outputPath, and these must match what the server
	/// expects.
	/// </summary>
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		httpClient.PostItems.Add("zipFullPath", zipFullPath);
		httpClient.PostItems.Add("outputPath", outputPath);
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{
		// 0 means success, -1 means an invalid path and -2 means an existing sub path. A null
		// message gives 0.
		this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
	}
	
}
}
