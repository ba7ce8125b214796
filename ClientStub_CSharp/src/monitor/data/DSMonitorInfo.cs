/*
 * Holds one monitor entry parsed from a ';'-separated record of six fields.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.monitor.data
{
    public class DSMonitorInfo
    {
        public String hostName;
        public String ip;
        public int port;
        public String macAddress;
        public String clientVersion;
        public String remark;

        public void Parse(String data)
        {
            // Empty fields are kept, so positions never shift. Fewer than six fields throws
            // IndexOutOfRangeException, a port that is not numeric throws FormatException, and
            // extra fields are ignored.
            String[] sAry = data.Split(new char[] { ';' });
            this.hostName = sAry[0];
            this.ip = sAry[1];
            this.port = Convert.ToInt32(sAry[2]);
            this.macAddress = sAry[3];
            this.clientVersion = sAry[4];
            this.remark = sAry[5];
        }
    }
}
