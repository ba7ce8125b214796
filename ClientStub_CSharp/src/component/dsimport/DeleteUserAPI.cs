/*
 * Posts a "DeleteUser" request that names the user by a single "SysID" item, and keeps the reply,
 * parsed as an integer, in retCode for ClientStub_DSImport.deleteUser.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class DeleteUserAPI : BaseAPI
    {
        private String sysID;
        public int retCode;

        public DeleteUserAPI( string ip_str, int port_int, string webPath_str, String sysId_str )
            : base( ip_str, port_int, webPath_str, "DeleteUser" )
        {
            sysID = sysId_str;
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            // The ID is posted exactly as given, with no "@NULL@" substitution.
            httpClient.PostItems.Add( "SysID", sysID );
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
