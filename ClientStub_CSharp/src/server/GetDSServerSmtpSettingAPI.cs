/*
 * Reads the server's SMTP settings with "GetDSServerSmtpSetting": no extra parameters are posted,
 * and handleResult builds a fresh SmtpSetting from the reply, which throws if the reply has no
 * ';'.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server
{
	public class GetDSServerSmtpSettingAPI : BaseAPI
	{		
	//return
	public SmtpSetting smtpSetting;

	public GetDSServerSmtpSettingAPI(string ip_str, int port_int, string webPath_str)
			: base(ip_str, port_int, webPath_str, "GetDSServerSmtpSetting")
	{
	}

	public GetDSServerSmtpSettingAPI(CDlpServer server)
			: base(server, "GetDSServerSmtpSetting")
	{
	}

	
	public override void handleResult(ProtocolVerifier resultPV) 
	{		
		String resStr = resultPV.GetResultMsg();
		smtpSetting = new SmtpSetting();
		smtpSetting.parseString(resStr);
	}
	
}
}
