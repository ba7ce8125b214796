/*
 * Wraps the ListCanDecryptUsers request and parses its reply, one user per line, into the users
 * array through UserInfo.Parse.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ListCanDecryptUsersAPI: BaseAPI
    {
        public UserInfo[] users;
        public ListCanDecryptUsersAPI(String ip_str, int port_int, String webPath_str):base(ip_str, port_int, webPath_str, "ListCanDecryptUsers")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String[] lines = resultPV.GetResultMsg().Split(new String[] { "\r\n" },  StringSplitOptions.RemoveEmptyEntries );
            
            // A single CRLF-split piece is split again on LF, so LF-only replies also give one
            // line per user.
            if (lines != null && lines.Length == 1)
            {
                lines = lines[0].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }

            // On a sole "null" line the method returns before touching users, so users keeps its
            // previous value, which is null on first use.
            if (lines != null && lines.Length == 1 && lines[0].Equals("null"))
                return;
                
                users = new UserInfo[lines.Length];   
               
                for (int i = 0; i < lines.Length; i++)
            {
                UserInfo user = new UserInfo();
                user.Parse(lines[i]);

                users[i] = user;
            }
        }
    }
}
