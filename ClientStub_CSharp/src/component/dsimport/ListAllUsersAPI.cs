/*
 * Requests the user list. The server answers either with an error code or with a count plus the
 * web root and file name under which it stored the entries.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class ListAllUsersAPI : BaseAPI
    {
        public int retCode;

        public int personCount;
        public String webRoot;
        public String filename;

        public ListAllUsersAPI( string ip_str, int port_int, string webPath_str ) : 
             base( ip_str, port_int, webPath_str, "ListAllUsers" )
        {
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            String resultReturn = resultPV.GetResultMsg();

            // On the error branch personCount keeps its default 0, so
            // ClientStub_DSImport.listAllUsers returns an empty list without downloading anything.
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
