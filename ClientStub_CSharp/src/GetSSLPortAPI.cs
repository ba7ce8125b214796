/*
 * Fetches the server's SSL port and publishes it to the static BaseAPI_SSL.SSLPort, where
 * BaseAPI_SSL.prepareUrl reads it.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class GetSSLPortAPI : BaseAPI
	{
		public long ssl_port = 0;

		public GetSSLPortAPI(String ip_str, int port_int, String webPath_str)
			: base(ip_str, port_int, webPath_str, "GetSSLPort")
		{ }

		public GetSSLPortAPI(String http_str, String webPath_str)
			: base(http_str, webPath_str, "GetSSLPort")
		{ }

		override public void handleResult(ProtocolVerifier resultPV)
		{
			this.ssl_port = Int64.Parse(resultPV.GetResultMsg());
			BaseAPI_SSL.SSLPort = (int)ssl_port;
		}
	}
}
