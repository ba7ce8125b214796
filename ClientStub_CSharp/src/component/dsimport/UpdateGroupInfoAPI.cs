/*
 * Sends an "UpdateGroupInfo" request that carries a group's ID and new name as one serialized
 * GroupVO, and returns the server's integer reply through retCode.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class UpdateGroupInfoAPI : BaseAPI
    {
        private GroupVO groupObj;
        public int retCode;

        public UpdateGroupInfoAPI( string ip_str, int port_int, string webPath_str, 
                                   string orgID_str, string orgName_str )
            : base( ip_str, port_int, webPath_str, "UpdateGroupInfo" )
        {
            groupObj = new GroupVO();
            groupObj.mOrgID = orgID_str;
            groupObj.mOrgName = orgName_str;
            // With no parent, serializeObject writes "@NULL@" in the third field, so ID "g1" and
            // name "Sales" post as "g1|Sales|@NULL@".
            groupObj.mParentOrgID = null;
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            httpClient.PostItems.Add( "GroupObj", groupObj.serializeObject() );
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
