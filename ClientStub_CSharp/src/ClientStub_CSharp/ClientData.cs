using System;

namespace ClientStub_CSharp
{
    /// <summary>
    /// The client's identity, sent as "client_info": WindowLoginName;WindowHostName;ClientIP;ClientMac;HostID.
    /// </summary>
    public class CClientInfo
    {
        public String WindowLoginName = "";
        public String WindowHostName = "";
        public String ClientIP = "";
        public String ClientMac = "";
        public String HostID = "";

        public CClientInfo(String windowLoginName, String windowHostName, String clientIP, String clientMac, String hostID)
        {
            this.WindowLoginName = windowLoginName;
            this.WindowHostName = windowHostName;
            this.ClientIP = clientIP;
            this.ClientMac = clientMac;
            this.HostID = hostID;
        }

        public String ToStringWithSplit(String split)
        {
            return WindowLoginName + split + WindowHostName + split + ClientIP + split + ClientMac + split + HostID;
        }

        public override String ToString()
        {
            return ToStringWithSplit(";");
        }

        public CClientInfo cloneClientInfo()
        {
            return new CClientInfo(WindowLoginName, WindowHostName, ClientIP, ClientMac, HostID);
        }
    }

    /// <summary>
    /// The agent's identity, sent as "agent_info": HostID;Type;Version.
    /// </summary>
    public class CClientAgentInfo
    {
        public String HostID = "";
        public int Type;
        public String Version = "";

        public override String ToString()
        {
            return HostID + ";" + Type + ";" + Version;
        }
    }

    public class UserInfo
    {
        public String AccountID = "";

        public void Parse(String data)
        {
            if (data == null || data.Trim().Length == 0)
                throw new Exception("Parse UserInfo object fail!");
            AccountID = data.Trim();
        }
    }

    public class PackageString
    {
        public String packageName = "";
        public bool isCheck;

        public PackageString clonePackageString()
        {
            PackageString ps = new PackageString();
            ps.packageName = this.packageName;
            ps.isCheck = this.isCheck;
            return ps;
        }
    }

    /// <summary>
    /// "now;end" in seconds, as DSMonitorEndTime; an end of -1 means no limit.
    /// </summary>
    public class CEOAgentEndTime
    {
        public Int64 CurrentTime = 0L;
        public Int64 EndTime = 0L;

        public void Parse(string data)
        {
            string[] results = data.Split(';');
            if (results.Length == 2)
            {
                CurrentTime = Int64.Parse(results[0]);
                EndTime = Int64.Parse(results[1]);
            }
        }
    }

    /// <summary>
    /// "now;end" in seconds, as DSMonitorEndTime; an end of -1 means no limit.
    /// </summary>
    public class ThinClientAgentEndTime
    {
        public Int64 CurrentTime = 0L;
        public Int64 EndTime = 0L;

        public void Parse(string data)
        {
            string[] results = data.Split(';');
            if (results.Length == 2)
            {
                CurrentTime = Int64.Parse(results[0]);
                EndTime = Int64.Parse(results[1]);
            }
        }
    }

    /// <summary>
    /// One monitor event (ClientStub.DSMONITOR_LOG_*), in the ';' layout of LogInfoForDecryptFile.
    /// </summary>
    public class LogInfoForDSMonitor
    {
        public CClientInfo CInfo;
        public int Type;
        public String Filename = "";
        public long Time;

        public override String ToString()
        {
            return CInfo.ToString() + ";" + Type + ";" + Filename + ";" + Time;
        }
    }

    /// <summary>
    /// Parameter type of the retired ClientStub.LogClientSetFileRoleToken; log.data.LogInfoForSetFileRoleToken3 is sent instead.
    /// </summary>
    public class LogInfoForSetFileRoleToken
    {
    }

    public enum ErrorCode
    {
        SUCCESS = 0
    }
}
