/*
 * Wraps the ListOnlineUser request. It decodes a reply that is either a bare return code or a
 * comma list with a count and, when the count is positive, a web root and file name.
 */
using System;


namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ListOnlineUserAPI: BaseAPI
    {
        
        public int retCode;
        public int personCount;
        public String webRoot;
        public String filename;
        public ListOnlineUserAPI( String ip_str, int port_int, String webPath_str):base(ip_str, port_int, webPath_str, "ListOnlineUser")
        {
        }


        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            // A first character of '0' selects the list form: "0,3,/r,u.txt" sets retCode 0,
            // personCount 3 and both path fields, while "0,0" leaves the path fields untouched.
            if (((Char)result.ToCharArray()[0]).Equals('0'))
            {
                String[] strs = result.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                retCode = Convert.ToInt32(strs[0]);
                personCount = Convert.ToInt32(strs[1]);
                if (personCount > 0)
                {
                    webRoot = strs[2];
                    filename = strs[3];
                }
            }
            else
            {
                retCode = Convert.ToInt32(result);
            }
        }
    }
}
