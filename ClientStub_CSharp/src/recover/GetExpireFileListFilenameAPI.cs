/*
 * Sends "GetExpireFileListFilename" with only the base parameters and stores the reply text as-is
 * in resultMsg, leaving the caller to interpret it.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class GetExpireFileListFilenameAPI : BaseAPI
	{
		//return
		public String resultMsg;
		
		public GetExpireFileListFilenameAPI(String ip_str, int port_int, String webPath_str) : base(ip_str, port_int, webPath_str, "GetExpireFileListFilename")
		{
		}
		
		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}
	}
}
