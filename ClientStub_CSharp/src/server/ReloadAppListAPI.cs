/*
 * Sends the "ReloadAppList" command with only the base parameters and stores the reply, converted
 * with Convert.ToInt32, in retCode.
 */
using System;
using System.Security.Principal;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class ReloadAppListAPI : BaseAPI
	{
		
	//return<0: fatal error
	public int retCode;
	
	public ReloadAppListAPI(string ip_str, int port_int, string webPath_str) : base(ip_str, port_int, webPath_str, "ReloadAppList")
	{
		
	}
	
	public override void handleResult(ProtocolVerifier resultPV) 
	{		
		this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
	}
	
}
}
