/*
 * Builds a "CreateGroup2" request. The group's ID, name and parent go out as one serialized
 * GroupVO, while the two import flags, kept as decimal text, travel as separate items. The reply
 * becomes retCode, which ClientStub_DSImport2.createGroup returns.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class CreateGroup2API : BaseAPI
    {
        private GroupVO groupObj;
        private String adImportOrgFlag;
        private String adImportGroupFlag;
        
        public int retCode;

        public CreateGroup2API( string ip_str, int port_int, string webPath_str, 
                               string orgID_str, string orgName_str, string parentOrgID_str, int adImportOrgFlag_int, int adImportGroupFlag_int )
            : base( ip_str, port_int, webPath_str, "CreateGroup2" )
        {
            groupObj = new GroupVO();
            groupObj.mOrgID = orgID_str;
            groupObj.mOrgName = orgName_str;
            groupObj.mParentOrgID = parentOrgID_str;
            // Concatenating with "" turns the int into its decimal text, so flag 1 posts as "1".
            adImportOrgFlag = adImportOrgFlag_int + "";
            adImportGroupFlag = adImportGroupFlag_int + "";
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            // The flags stay out of groupObj because GroupVO.serializeObject writes only the ID,
            // the name and the parent ID.
            httpClient.PostItems.Add( "GroupObj", groupObj.serializeObject() );
            httpClient.PostItems.Add("ADImportOrgFlag", adImportOrgFlag);
            httpClient.PostItems.Add("ADImportGroupFlag", adImportGroupFlag);
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
