/*
 * Sends a keep-alive for a session and parses a multi-line reply: a result code, a sync timestamp,
 * then event lines turned into DSEvent objects left in dsEvents.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class KeepAliveWithEvents2API : BaseAPI
    {
        private CClientInfo clientInfo;
        private string sessionID;
        public int keepResult = KeepAliveResult_KeepSession;
        public const int KeepAliveResult_KeepSession = 0;
        public long syncSessionDataTimeStamp_JavaTime;
        public DSEvent[] dsEvents = null;

        public KeepAliveWithEvents2API(string ip_str, int port_int, string webPath_str,
            CClientInfo clientInfo_class, string sessionID_str)
            : base(ip_str, port_int, webPath_str, "KeepAliveWithEvents2(1001)")
        {
            this.clientInfo = clientInfo_class;
            this.sessionID = sessionID_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
            httpClient.PostItems.Add("sessionID", this.sessionID);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Splits on CRLF first. If that yields a single line, the reply may use bare LF, so it
            // is split again on '\n'. For example, '0\n123\nA\nB' becomes four lines and two
            // events.
            String[] lines = resultPV.GetResultMsg().Split(new String[] { "\r\n" },
                StringSplitOptions.RemoveEmptyEntries);
            if(lines!=null && lines.Length==1)
                lines = lines[0].Split(new String[] { "\n" },StringSplitOptions.RemoveEmptyEntries);

            try
            {
                // Parse failures here and on the timestamp are swallowed, so a bad or missing
                // value keeps the field's prior value. For keepResult that defaults to 0
                // (KeepAliveResult_KeepSession).
                this.keepResult = Convert.ToInt32(lines[0]);
            }catch(Exception){}
            try
            {
                this.syncSessionDataTimeStamp_JavaTime = Convert.ToInt64(lines[1]);
            }catch(Exception){}

            // A lone 'null' third line means no events. Otherwise each line from index 2 onward
            // becomes one DSEvent, so exactly two lines give an empty array.
            if (lines!=null && lines.Length == 3 && lines[2].Equals("null"))
            {
                this.dsEvents = null;
                return;
            }
            this.dsEvents = new DSEvent[lines.Length - 2];
            for (int i = 0; i < dsEvents.Length; i++)
            {
                DSEvent evt = new DSEvent();
                evt.Parse(lines[i + 2]);
                dsEvents[i] = evt;
            }
        }
    }
}
