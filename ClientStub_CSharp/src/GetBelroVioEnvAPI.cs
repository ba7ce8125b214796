/*
 * Requests GetBelroVioEnv(1016) and splits the semicolon-separated reply into server time, OS
 * name, protocol and component versions, server version and schema version.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	public class GetBelroVioEnvAPI : BaseAPI
	{
		public int protocolVersion = 0;
		public int componentVersion = 0;
		public DateTime serverTime = DateTime.Now;
		public String platform_os = "Unknown";
		public String dsVersion = "";
		public String dbSchemaVersion = "";

		public GetBelroVioEnvAPI(String ip_str, int port_int, String webPath_str)
			: base(ip_str, port_int, webPath_str, "GetBelroVioEnv(1016)")
		{ }

		public GetBelroVioEnvAPI(CDlpServer server)
			: base(server, "GetBelroVioEnv(1016)")
		{ }

		/// <summary>
		/// Treats javaMS as milliseconds since the Unix epoch in UTC and converts the result to
		/// local time; 86,400,000 gives one day after the epoch.
		/// </summary>
		public DateTime convertJavaMiliSecondToDateTime(long javaMS)
		{
			DateTime StartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime time = StartTime.Add(new TimeSpan(javaMS * TimeSpan.TicksPerMillisecond));
			return time.ToLocalTime();
		}

		override public void handleResult(ProtocolVerifier resultPV)
		{
			// Fields may be missing from the end: a reply with three parts sets serverTime,
			// platform_os and protocolVersion and leaves the rest at their defaults. A numeric
			// field that is present but not a number throws FormatException.
			String[] values = resultPV.GetResultMsg().Split(";".ToCharArray());
			int idx = 0;

			if (values.Length >= (idx + 1))
			{
                long javaMilliSeconds = Convert.ToInt64(values[idx]);
				this.serverTime = convertJavaMiliSecondToDateTime(javaMilliSeconds);
			}
			idx++; if (values.Length >= (idx + 1))
			{
				this.platform_os = values[idx];
            }
            idx++; if (values.Length >= (idx + 1))
            {
                this.protocolVersion = Convert.ToInt32(values[idx]);
            }
            idx++; if (values.Length >= (idx + 1))
			{
                this.componentVersion = Convert.ToInt32(values[idx]);
            }
            idx++; if (values.Length >= (idx + 1))
			{
				this.dsVersion = values[idx];
            }
            idx++; if (values.Length >= (idx + 1))
			{
				this.dbSchemaVersion = values[idx];
			}
			
		}
	}
}
