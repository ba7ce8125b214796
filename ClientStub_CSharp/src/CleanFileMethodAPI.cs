/*
 * Posts CleanFileMethod with a filename form item and stores the integer reply in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class CleanFileMethodAPI : BaseAPI
	{
		String filename;

		public int retCode = 0;

		public CleanFileMethodAPI(String ip_str, int port_int, String webPath_str, String filename_str)
			: base(ip_str, port_int, webPath_str, "CleanFileMethod")
		{
            this.filename = filename_str;
		}

		public CleanFileMethodAPI(CDlpServer server, String filename_str)
			: base(server, "CleanFileMethod")
		{
            this.filename = filename_str;
		}

		override public void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("filename", this.filename);
		}

		/// <summary>
		/// Convert.ToInt32 throws FormatException for a non-numeric reply, and that exception
		/// propagates out of doPost.
		/// </summary>
		override public void handleResult(ProtocolVerifier resultPV)
		{
			this.retCode = Convert.ToInt32(resultPV.GetResultMsg());
		}
	}
}
