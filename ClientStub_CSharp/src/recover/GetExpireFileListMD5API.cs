/*
 * Sends "GetExpireFileListMD5" with only the base parameters and keeps the reply text unparsed in
 * resultMsg for the caller.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class GetExpireFileListMD5API : BaseAPI
	{
		//return
		public String resultMsg;
		
		public GetExpireFileListMD5API(String ip_str, int port_int, String webPath_str) : base(ip_str, port_int, webPath_str, "GetExpireFileListMD5")
		{
		}
		
		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}
	}
}
