/*
 * Holds one online-user record and fills it from a pipe-separated string of nine fields.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user.data
{
    public class OnlineUser
    {
        public String accountID;
        public String accountName;
        public String hostName;
        public String ip;
        public String mac;
        public String hostID;
        public Int64 loginTime;
        public String sessionID;
        public bool isWaitingForcedLogout;

        public void deserializeOnlineUser(String onlineUserStr)
        {
            // Fields are taken by position 0 to 8. Field 6 must be a 64-bit integer and field 8 a
            // boolean text such as "True" or "false", and fields past the ninth are ignored.
            String[] info = onlineUserStr.Split("|".ToCharArray());
            accountID = info[0];
            accountName = info[1];
            hostName = info[2];
            ip = info[3];
            mac = info[4];
            hostID = info[5];
            loginTime = Convert.ToInt64(info[6]);
            sessionID = info[7];
            isWaitingForcedLogout = Convert.ToBoolean(info[8]);
        }
    }
}
