/*
 * Sends a "CreateGroup" request that carries one group, built from an ID, a name and a parent ID,
 * as a single serialized GroupVO post item, and turns the server's reply into the integer retCode.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class CreateGroupAPI : BaseAPI
    {
        private GroupVO groupObj;
        public int retCode;

        public CreateGroupAPI( string ip_str, int port_int, string webPath_str, 
                               string orgID_str, string orgName_str, string parentOrgID_str )
            : base( ip_str, port_int, webPath_str, "CreateGroup" )
        {
            // Only the three fields that GroupVO.serializeObject writes are set, and a null parent
            // ID is posted as "@NULL@".
            groupObj = new GroupVO();
            groupObj.mOrgID = orgID_str;
            groupObj.mOrgName = orgName_str;
            groupObj.mParentOrgID = parentOrgID_str;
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
