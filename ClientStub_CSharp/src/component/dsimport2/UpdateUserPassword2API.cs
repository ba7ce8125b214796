/*
 * Sets a user's password on the server by account name and stores the numeric reply in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class UpdateUserPassword2API : BaseAPI
    {
        private string userAccount;
        private string password;

        public int retCode;

        public UpdateUserPassword2API(string ip_str, int port_int, string webPath_str, string userAccount_str, string password_str)
            : base(ip_str, port_int, webPath_str, "UpdateUserPassword2")
        {
            userAccount = userAccount_str;
            password = password_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("UserAccount", userAccount);
            // UserAccount and Password are posted as given, after the base items, on every call.
            httpClient.PostItems.Add("Password", password);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 throws on a non-numeric reply, while a null reply gives 0.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
