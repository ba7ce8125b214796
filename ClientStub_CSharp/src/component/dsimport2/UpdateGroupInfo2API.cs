/*
 * Updates a group's info on the server, sending a group object built from an org ID and name
 * together with two AD import flags. The numeric reply is stored in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class UpdateGroupInfo2API : BaseAPI
    {
        private dsimport.data.GroupVO groupObj;
        private string adImportOrgFlag;
        private string adImportGroupFlag;

        public int retCode;

        public UpdateGroupInfo2API(string ip_str, int port_int, string webPath_str, string orgID_str, string orgName_str, int adImportOrgFlag_int, int adImportGroupFlag_int)
            : base(ip_str, port_int, webPath_str, "UpdateGroupInfo2")
        {
            groupObj = new dsimport.data.GroupVO();
            groupObj.mOrgID = orgID_str;
            groupObj.mOrgName = orgName_str;
            // The parent org ID is set to null, so only the ID and the name describe the group
            // being sent.
            groupObj.mParentOrgID = null;

            // Both flags are sent as decimal strings, so 1 becomes "1".
            adImportOrgFlag = "" + adImportOrgFlag_int;
            adImportGroupFlag = "" + adImportGroupFlag_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The group object is posted as whatever serializeObject produces, alongside the two
            // flags.
            httpClient.PostItems.Add("GroupObj", groupObj.serializeObject());
            httpClient.PostItems.Add("ADImportOrgFlag", adImportOrgFlag);
            httpClient.PostItems.Add("ADImportGroupFlag", adImportGroupFlag);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 throws on non-numeric text, while a null reply gives 0.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
