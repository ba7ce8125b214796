/*
 * Creates a user on the server from account, name, e-mail and password plus enable, import and AD
 * import flags. The returned code is stored in retCode and the optional system ID in sysID.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class CreateUser2API : BaseAPI
    {
        private string accountID;
        private string accountName;
        private string email;
        private string password;
        private string enable;
        private string import;
        private string adImportFlag;

        public int retCode;
        public string sysID;

        public CreateUser2API(string ip_str, int port_int, string webPath_str, string accountId_str, string accountName_str, bool status_bool, string email_str, string passwd_str, bool isImport_bool, int adImportFlag_int)
            : base(ip_str, port_int, webPath_str, "CreateUser2")
        {
            accountID = accountId_str;
            accountName = accountName_str;
            email = email_str;
            password = passwd_str;
            // Booleans go out as Y or N text and the AD flag as its decimal string, so true gives
            // Y and 2 gives "2".
            enable = status_bool ? "Y" : "N";
            import = isImport_bool ? "Y" : "N";
            adImportFlag = "" + adImportFlag_int;
        }

        /// <summary>
        /// All seven fields are posted every time, after the base items.
        /// </summary>
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("AccountID", accountID);
            httpClient.PostItems.Add("AccountName", accountName);
            httpClient.PostItems.Add("Email", email);
            httpClient.PostItems.Add("Password", password);
            httpClient.PostItems.Add("Enable", enable);
            httpClient.PostItems.Add("Import", import);
            httpClient.PostItems.Add("ADImportFlag", adImportFlag);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is a code, optionally followed by the new system ID; for example, 0,U123
            // sets retCode 0 and sysID U123. A bare code leaves sysID null, and empty fields keep
            // their place.
            string[] ret = resultPV.GetResultMsg().Split(",".ToCharArray());
            retCode = System.Convert.ToInt32(ret[0]);
            sysID = ret.Length > 1 ? ret[1] : null;
        }
    }
}
