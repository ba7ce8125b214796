/*
 * Posts a "DeleteGroup" request with one "GroupID" item, and parses the whole reply as an integer
 * code that ClientStub_DSImport.deleteGroup returns.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class DeleteGroupAPI : BaseAPI
    {
        private String groupID;
        public int retCode;

        public DeleteGroupAPI( string ip_str, int port_int, string webPath_str, String groupId_str )
            : base( ip_str, port_int, webPath_str, "DeleteGroup" )
        {
            groupID = groupId_str;
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            httpClient.PostItems.Add( "GroupID", groupID );
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            // Convert.ToInt32 throws a FormatException if the message is not a plain integer.
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
