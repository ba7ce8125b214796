/*
 * Removes a user account from a group through the DeleteUserGroup2 call and stores the numeric
 * reply in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class DeleteUserGroupAPI : BaseAPI
    {
        private string userAccount;
        private string groupID;

        public int retCode;

        public DeleteUserGroupAPI(string ip_str, int port_int, string webPath_str, string userAccount_str, string groupID_str)
            : base(ip_str, port_int, webPath_str, "DeleteUserGroup2")
        {
            userAccount = userAccount_str;
            groupID = groupID_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("UserAccount", userAccount);
            // Both UserAccount and GroupID are posted on every call, after the base items.
            httpClient.PostItems.Add("GroupID", groupID);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 throws on text that is not a number, while a null reply gives 0.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
