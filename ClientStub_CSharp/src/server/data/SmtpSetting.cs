/*
 * Holds SMTP settings with defaults and fills them from a server string of comma-separated fields,
 * a ';', then the password.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server.data
{
	public class SmtpSetting
	{
		public Boolean isEmailSend;
		public String emailSMTPServer    = "192.168.3.222";
		public int emailSMTPServerPort   = 25;
		public String emailSMTPEncryptConn = "NONE";
		public String emailAdmin = "admin@mailhost.example";
		public Boolean isEmailAuth;
		public String emailAuthAccount  = "";
		public String emailAuthPassword = "";

		public void parseString(String resString)
		{
			String[] strArr = resString.Split(';');
			if(strArr.Length < 2)
			{
				throw new System.Exception("Fail to parse the SmtpSetting string.");
			}
			
			// The password is everything after the first ';', so it may itself contain ';';
			// "true,host;p;w" gives password "p;w".
			emailAuthPassword = resString.Substring(strArr[0].Length+1, resString.Length-(strArr[0].Length+1));
			
			strArr = strArr[0].Split(',');
			
		    // Fields fill in order until the list runs out, leaving later defaults untouched;
		    // "true,host" sets only isEmailSend and emailSMTPServer, and Boolean.Parse throws on
		    // text other than true or false.
		    if(strArr.Length==0)
		    {
				return;
		    }
			isEmailSend = Boolean.Parse(strArr[0]);
		    if(strArr.Length==1)
		    {
				return;
		    }
			emailSMTPServer = strArr[1];
		    if(strArr.Length==2)
		    {
				return;
		    }
			emailSMTPServerPort = Int32.Parse(strArr[2]);
		    if(strArr.Length==3)
		    {
				return;
		    }
			emailSMTPEncryptConn = strArr[3];
		    if(strArr.Length==4)
		    {
				return;
		    }
			emailAdmin = strArr[4];
		    if(strArr.Length==5)
		    {
				return;
		    }
			isEmailAuth = Boolean.Parse(strArr[5]);
		    if(strArr.Length==6)
		    {
				return;
		    }
			emailAuthAccount = strArr[6];
		}
	}
}
