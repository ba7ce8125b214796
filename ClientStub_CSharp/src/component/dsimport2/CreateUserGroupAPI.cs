/*
 * Adds a user account to a group through the CreateUserGroup2 call, with an AD import flag, and
 * stores the numeric reply in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class CreateUserGroupAPI : BaseAPI
    {
        private string userAccount;
        private string groupID;
        private string adImportFlag;

        public int retCode;

        public CreateUserGroupAPI(string ip_str, int port_int, string webPath_str, string userAccount_str, string groupID_str, int flag_int)
            : base(ip_str, port_int, webPath_str, "CreateUserGroup2")
        {
            userAccount = userAccount_str;
            groupID = groupID_str;
            // The flag is sent as its decimal string, so 1 becomes "1".
            adImportFlag = "" + flag_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("UserAccount", userAccount);
            httpClient.PostItems.Add("GroupID", groupID);
            httpClient.PostItems.Add("ADImportFlag", adImportFlag);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 throws on non-numeric text, while a null reply gives 0.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
