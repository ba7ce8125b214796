/*
 * Fetches a signature string for one server path with the "FSGetFileSignature" command; the path
 * goes as "fullPath" and the reply text is stored unparsed in signature.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class FSGetFileSignatureAPI : BaseAPI
	{
		
	private String fullPath;
	
	public String signature;
	
	public FSGetFileSignatureAPI(String ip_str, int port_int, String webPath_str, String fullPath_str) : base(ip_str, port_int, webPath_str, "FSGetFileSignature")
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
		this.signature = resultPV.GetResultMsg();
	}
	
}
}
