/*
 * Downloads a server file in two steps: the "FSDownloadFile" command resolves fullPath to a
 * webRoot and filename, then ClientStub fetches that file to a local name. The static Download and
 * DownloadWithUI helpers run both steps and return a nonzero command code without fetching
 * anything; the ip/port/webPath overloads only wrap a new CDlpServer.
 */
using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSDownloadFileAPI : BaseAPI
	{
	/*   param
	 *     fullPath : Full path of the source
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;

	//return: 0: success, 1: invalid path, 2: isn't a file
	public int retCode;
	public long fileSize;
	public String webRoot;
	public String filename;

	public FSDownloadFileAPI(String ip_str, int port_int, String webPath_str, String fullPath_str) : base(ip_str, port_int, webPath_str, "FSDownloadFile")
	{
		this.fullPath = fullPath_str;
		
	}

	public FSDownloadFileAPI(CDlpServer server, String fullPath_str) : base(server, "FSDownloadFile")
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
		String resultStr = resultPV.GetResultMsg();
		
		// A reply starting with '0' carries four comma-separated fields, so "0,1024,root,a.txt"
		// gives retCode 0, fileSize 1024, webRoot "root" and filename "a.txt"; any other reply is
		// the code alone. An empty reply makes index 0 throw.
		if(resultStr.ToCharArray()[0] == '0')
		{			
			// Empty fields are kept so the field positions stay fixed even when webRoot is blank.
			String[] strArr = resultStr.Split(",".ToCharArray(), StringSplitOptions.None);
			
			this.retCode = Int32.Parse(strArr[0]);
			this.fileSize = Int64.Parse(strArr[1]);
			this.webRoot = strArr[2];
			this.filename = strArr[3];

		}
		else
		{
			this.retCode = Int32.Parse(resultStr);
		}

	}
	
	public static int Download(String ip, int port, String webPath, String fullPath, String localFileName) 
	{
		return Download(new CDlpServer(ip, port, webPath), fullPath, localFileName);
	}

	public static int Download(CDlpServer server, String fullPath, String localFileName) 
	{
		FSDownloadFileAPI API = new FSDownloadFileAPI(server, fullPath);
		API.doPost();
		// A nonzero code is returned as-is and no file transfer starts.
		if(API.retCode != 0)
		{
			return API.retCode;
		}
		ClientStub.DownloadMethodFile(server, API.webRoot, API.filename, localFileName);
		return 0;
	}

	public static int DownloadWithUI(String ip, int port, String webPath, String fullPath, String localFileName, IWin32Window owner) 
	{
		return DownloadWithUI(new CDlpServer(ip, port, webPath), fullPath, localFileName, owner);
	}

	public static int DownloadWithUI(CDlpServer server, String fullPath, String localFileName, IWin32Window owner) 
	{
		FSDownloadFileAPI API = new FSDownloadFileAPI(server, fullPath);
		API.doPost();
		if(API.retCode != 0)
		{
			return API.retCode;
		}
		// Unlike Download, which returns 0 after the fetch, this returns the fetch helper's own
		// result.
		return ClientStub.DownloadMethodFileWithUI(server, API.webRoot, API.filename, localFileName, owner);
	}

}
}
