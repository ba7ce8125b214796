/*
 * Upgrades plain-HTTP posts to HTTPS when the server offers an SSL port. The port is asked for
 * once through GetSSLPortAPI and cached in the static SSLPort, which all instances share.
 */
using System;

using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using ClientStub_CSharp.com.lanmeno.rest.exception;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class BaseAPI_SSL : BaseAPI
	{
		public static Boolean isSupportSSL = false;
		public static int SSLPort = -1;

		static BaseAPI_SSL()
		{
			isSupportSSL = ClientStub.supportSSL();

			SSLPort = -1; // ssl port의 캐시 사용. 

			// ssl for MS .Net3.5 availabe on Windows6
			if( System.Environment.OSVersion.Version.Major < 6 )
				isSupportSSL = false;
		}

        public BaseAPI_SSL(String ip_str, int port_int, String webPath_str, String method_str)
            : base(ip_str, port_int, webPath_str, method_str)
        { }

        public BaseAPI_SSL(String http_str, String webPath_str, String method_str)
            : base(http_str, webPath_str, method_str)
        { }

        override public String prepareUrl(CHttpClient httpClient)
		{
			if (ClientStub.httpProtocol == HttpProtocol.HTTP)
			{
				if (this.httpUrl != null)
				{
					return this.httpUrl + this.webPath;
				}
				else
				{
					// -1 means not yet asked. GetSSLPortAPI sets SSLPort in its handleResult, and
					// a reply of 0 stops further queries and keeps http. A failed query throws out
					// of here and leaves -1, so the next call asks again.
					if (isSupportSSL && SSLPort == -1)
						new GetSSLPortAPI(this.ip, this.port, this.webPath).doPost();

					if (isSupportSSL && SSLPort > 0)
						return "https://" + this.ip + ":" + SSLPort + this.webPath;
					else
						return "http://" + this.ip + ":" + this.port + this.webPath;
				}
			}
			else
			{
				return base.prepareUrl(httpClient);
			}
		}
	}
}
