/*
 * Posts an "UpdateGroupMgrs" request that pairs one account ID with a list of group IDs, packed by
 * PersonGroup.serializeObject into one "PersonGroupObj" item, and keeps the integer reply in
 * retCode.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class UpdateGroupMgrsAPI : BaseAPI
    {
        private PersonGroup groupObj;
        public int retCode;

        public UpdateGroupMgrsAPI( string ip_str, int port_int, string webPath_str, 
                              string accountId_str, string[] groupIDs )
            : base( ip_str, port_int, webPath_str, "UpdateGroupMgrs" )
        {
            groupObj = new PersonGroup();
            groupObj.userAccountID = accountId_str;
            // The array is stored by reference, so changes the caller makes before the post show
            // up in the request.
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
