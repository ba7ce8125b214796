using System;
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// Base record for all log kinds. Subclasses override serialization and upload; the defaults
    /// here return null or -1.
    /// </summary>
    public class Log
    {
        public const char SplitFlag1 = '|';
        public const String SplitFlag1_Str = "|";

        public const char SplitFlag2 = '>';
        public const String SplitFlag2_Str = ">";

        /// <summary>
        /// Same character as SplitFlag1, so the client info fields use the same separator as the IO
        /// fields.
        /// </summary>
        public const char SplitFlag3 = '|';
        public const string SplitFlag3_Str = "|";
        public const char SplitFlag4 = '<';
        public const string SplitFlag4_Str = "<";

        public long currentTime;
        public CClientInfo clientInfo;

        /// <summary>
        /// Field order must match parseClientInfoStr. info must not be null.
        /// </summary>
        public string getClientInfoStr(CClientInfo info)
        {
            return info.ClientIP + "|"
                + info.ClientMac + "|"
                + info.HostID + "|"
                + info.WindowHostName + "|"
                + info.WindowLoginName;
        }

        /// <summary>
        /// Always replaces clientInfo. On failure it sets clientInfo to null and returns -1, and a
        /// later buildLogStr on this object would then throw.
        /// </summary>
        public int parseClientInfoStr(String str)
        {
            try
            {
                // Fewer than five '|'-separated fields throws inside the try and is reported as
                // -1.
                String[] data = str.Split(Log.SplitFlag1);
                clientInfo = new CClientInfo("", "", "", "", "");
                clientInfo.ClientIP = data[0];
                clientInfo.ClientMac = data[1];
                clientInfo.HostID = data[2];
                clientInfo.WindowHostName = data[3];
                clientInfo.WindowLoginName = data[4];
                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(logStr:[" + str + "])");
                Logger.getInstance().logException(e);
                clientInfo = null;
                return -1;
            }
        }

        public virtual string buildLogStr()
        {
            return null;
        }

        public virtual int parseLogStr(string logStr)
        {
            return -1;
        }

        public virtual int sendLogToPS(LogCtrl logCtrl)
        {
            return -1;
        }

        public virtual int sendLogToPS(LogCtrl logCtrl, System.Collections.IList list)
        {
            return -1;
        }
    }
}
