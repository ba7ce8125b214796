/*
 * Lists a server directory with the "FSListPath" command and turns the reply into DSItem objects.
 * The reply is a count, optionally followed by '?'-separated item strings that DSItem.ParseStr
 * sorts into folders and files.
 */
using System;
using System.Security.Principal;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSListPathAPI : BaseAPI
	{

	/// <summary>
	/// Public path constants in ${...} form; addParameter sends whatever fullPath holds without
	/// expanding it.
	/// </summary>
	public const String SpecialPath_DLPHome           = "${DLPHome}";
	public const String SpecialPath_DLPWebApp         = "${DLPWebApp}";
	public const String SpecialPath_DLPClientConfig5  = "${DLPClientConfig5}";
	public const String SpecialPath_DLPAppList        = "${DLPAppList}";
	public const String SpecialPath_WMTemplate        = "${WMTemplate}";
	
	/*   param
	 *     fullPath : Full path of the source
	 *                The path can turncate without include '/'.
	 */
	private String fullPath;
	
	//children.count, return<0: fatal error, children==null : not a directory.
	public int retCode;
	public DSItem[] children;
	
	public FSListPathAPI(String ip_str, int port_int, String webPath_str, String fullPath_str) : base(ip_str, port_int, webPath_str, "FSListPath")
	{
		this.fullPath = fullPath_str;
		
	}
	
	public override void addParameter(CHttpClient httpClient) 
	{
		base.addParameter(httpClient);
		// A null fullPath sends no fullPath item at all rather than an empty one.
		if(fullPath != null)
		{
			httpClient.PostItems.Add("fullPath", fullPath);
		}
	}

	public override void handleResult(ProtocolVerifier resultPV) 
	{		
		String resultStr = resultPV.GetResultMsg();
		// Without '?' the reply is only the code and children stays null. With it, "2?a?b" gives
		// retCode 2 and two items parsed from "a" and "b"; a count of 0 or less also leaves
		// children null.
		if(resultStr.IndexOf('?') == -1) {
			this.retCode = Int32.Parse(resultStr);
		}
		else {
			String[] strArr = resultStr.Split("?".ToCharArray());
			this.retCode = Int32.Parse(strArr[0]);
			if(this.retCode > 0)
			{
				children = new DSItem[retCode];			
				for(int i=0; i<this.retCode; i++)
				{
				    children[i] = DSItem.ParseStr(strArr[i+1]);
				}
			}
		}
	}
	
}
}
