/*
 * Asks the server for its protocol version. The version string given to the constructor goes into
 * the method name and decides how the reply is parsed.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class GetClientStubProtocolVersionAPI : BaseAPI
	{
		public String version = null;

		public int protocolVersion = 0;
		public int componentProtocolVersion = 0;

		public GetClientStubProtocolVersionAPI(String ip_str, int port_int, String webPath_str)
			: base(ip_str, port_int, webPath_str, "GetClientStubProtocolVersion(1000)")
		{ }
		public GetClientStubProtocolVersionAPI(String ip_str, int port_int, String webPath_str, String ver)
			: base(ip_str, port_int, webPath_str, "GetClientStubProtocolVersion(" + ver + ")")
		{
			this.version = ver;
		}

		public GetClientStubProtocolVersionAPI(CDlpServer server, String ver)
			: base(server, "GetClientStubProtocolVersion(" + ver + ")")
		{
            this.version = ver;
		}

		override public void handleResult(ProtocolVerifier resultPV)
		{
			// With no version the reply is one integer. With "1001" it is two integers, so "7,3"
			// gives protocolVersion 7 and componentProtocolVersion 3. Any other version leaves
			// both at 0.
			if (this.version == null)
			{
				this.protocolVersion = Convert.ToInt32(resultPV.GetResultMsg());
			}
			else if (this.version.Equals("1001"))
			{
				String[] tempStrArray = resultPV.GetResultMsg().Split(",".ToCharArray());
				this.protocolVersion = Convert.ToInt32(tempStrArray[0]);
				this.componentProtocolVersion = Convert.ToInt32(tempStrArray[1]);
			}
		}
	}
}
