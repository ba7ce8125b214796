/*
 * Sends the "GenerateExpireFileList" command with only the base parameters and reads the reply as
 * an integer code.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class GenerateExpireFileListAPI : BaseAPI
	{
		//return
		public int retCode;
		
		public GenerateExpireFileListAPI(String ip_str, int port_int, String webPath_str) : base(ip_str, port_int, webPath_str, "GenerateExpireFileList")
		{
		}
		
		public override void handleResult(ProtocolVerifier resultPV) 
		{
			// Convert.ToInt32 throws if the reply is not a whole number.
			retCode = Convert.ToInt32(resultPV.GetResultMsg());
		}
	}
}
