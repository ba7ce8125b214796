/*
 * Requests the list of all groups. On success it stores a count in personCount and, when that
 * count is positive, the webRoot and filename where the list can be fetched.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class ListAllGroups2API : BaseAPI
    {
        public int retCode;
        public int personCount;
        public string webRoot;
        public string filename;

        public ListAllGroups2API(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "ListAllGroups2")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            string retMsg = resultPV.GetResultMsg();

            // Only a reply starting with 0 is split; for example, 0,5,/web/,g.xml gives
            // personCount 5, webRoot /web/ and filename g.xml, and 0,0 leaves both unset. Any
            // other reply, such as -1, is read whole as the code. An empty reply throws here.
            if (retMsg.ToCharArray()[0] == '0')
            {
                string[] ret = retMsg.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                retCode = System.Convert.ToInt32(ret[0]);
                personCount = System.Convert.ToInt32(ret[1]);
                if (personCount > 0)
                {
                    webRoot = ret[2];
                    filename = ret[3];
                }
            }
            else
            {
                retCode = System.Convert.ToInt32(retMsg);
            }
        }
    }
}
