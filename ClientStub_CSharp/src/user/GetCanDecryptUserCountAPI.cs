/*
 * Posts only the method name and parses the reply with Int32.Parse, which throws on a null or
 * non-numeric reply.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetCanDecryptUserCountAPI : BaseAPI
	{
        public int count;

        public GetCanDecryptUserCountAPI(String ip_str, int port_int, String webPath_str)
			: base(ip_str, port_int, webPath_str, "GetCanDecryptUserCount")
		{ }

		override public void handleResult(ProtocolVerifier resultPV)
		{
			this.count = Int32.Parse(resultPV.GetResultMsg());
		}
	}
}
