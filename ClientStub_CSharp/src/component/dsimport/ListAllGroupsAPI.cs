/*
 * Asks the server for the group list and reads back either an error code or a comma-separated
 * summary that gives the entry count and the place of the file that holds the entries.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class ListAllGroupsAPI : BaseAPI
    {
        public int retCode;

        public int personCount;
        public String webRoot;
        public String filename;

        public ListAllGroupsAPI( string ip_str, int port_int, string webPath_str ) : 
             base( ip_str, port_int, webPath_str, "ListAllGroups" )
        {
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            String resultReturn = resultPV.GetResultMsg();

            // A reply that starts with '0' is read as "code,count[,webRoot,filename]", so
            // "0,12,root,f.txt" gives retCode 0 and personCount 12. Any other reply is a bare
            // code.
            if (resultReturn.ToCharArray()[0] == '0')
            {
                String[] resultArray = resultReturn.Split( ",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );

                retCode = Convert.ToInt32(resultArray[0]);
                personCount = Convert.ToInt32(resultArray[1]);

                if (personCount > 0)
                {
                    webRoot = resultArray[2];
                    filename = resultArray[3];
                }
            }
            else
            {
                retCode = Convert.ToInt32(resultReturn);
            }
        }
    }
}
