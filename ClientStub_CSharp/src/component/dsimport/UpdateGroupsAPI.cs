/*
 * Sends an "UpdateGroups" request in which the account ID and its group IDs travel as one
 * "PersonGroupObj" item of the form account|id&id&, and stores the server's reply as the integer
 * retCode.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class UpdateGroupsAPI : BaseAPI
    {
        private PersonGroup groupObj;
        public int retCode;

        public UpdateGroupsAPI( string ip_str, int port_int, string webPath_str, 
                              string accountId_str, string[] groupIDs )
            : base( ip_str, port_int, webPath_str, "UpdateGroups" )
        {
            groupObj = new PersonGroup();
            groupObj.userAccountID = accountId_str;
            // A null or empty array is posted as "@NULL@" in place of the group list, so account
            // "u7" with no groups gives "u7|@NULL@".
            groupObj.groupIDs = groupIDs;
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            httpClient.PostItems.Add( "PersonGroupObj", groupObj.serializeObject() );
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
