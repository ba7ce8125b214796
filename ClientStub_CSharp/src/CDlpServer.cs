/*
 * Describes one server endpoint and builds its base, request and upload URLs, choosing http or
 * https from the protocol field.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class CDlpServer
	{
		public String ip = null;
		public int port = 0;
		public String webPath = null;
		public String webUpload = null;

        /// <summary>
        /// Takes ClientStub.httpProtocol when the object is created; assigning that static later
        /// does not change this server's scheme.
        /// </summary>
        public HttpProtocol protocol = ClientStub.httpProtocol;

        public CDlpServer() { }

        public CDlpServer(String ip, int port, String webPath)
        {
            this.ip = ip;
            this.port = port;
            this.webPath = webPath;
        }

		public CDlpServer(String ip, int port, String webPath, String webUpload)
		{
			this.ip = ip;
			this.port = port;
			this.webPath = webPath;
			this.webUpload = webUpload;
		}

        public String prepareHttp()
        {
			if (this.protocol == HttpProtocol.HTTP)
				return "http://" + this.ip + ":" + this.port;
			else
				return "https://" + this.ip + ":" + this.port;
        }

		public String prepareUrl()
		{
			if (this.protocol == HttpProtocol.HTTP)
				return "http://" + this.ip + ":" + this.port + this.webPath;
			else
				return "https://" + this.ip + ":" + this.port + this.webPath;
		}

		/// <summary>
		/// With the three-argument constructor webUpload stays null, and C# concatenation treats
		/// null as empty, so this returns the same text as prepareHttp.
		/// </summary>
		public String prepareUploadUrl()
		{
			if (this.protocol == HttpProtocol.HTTP)
				return "http://" + this.ip + ":" + this.port + this.webUpload;
			else
				return "https://" + this.ip + ":" + this.port + this.webUpload;
		}
	}
}
