/*
 * Updates a user on the server by sending one serialized person object built from system ID,
 * account, name, status, e-mail and password. It stores the returned code and the optional system
 * ID.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class UpdateUser2API : BaseAPI
    {
        private dsimport.data.PersonDetailVO personObj;

        public int retCode;
        public string sysID;

        public UpdateUser2API(string ip_str, int port_int, string webPath_str, string sysId_str, string accountId_str, string accountName_str, bool status_bool, string email_str, string passwd_str)
            : base(ip_str, port_int, webPath_str, "UpdateUser2")
        {
            // The person object is built once here and sent unchanged by every addParameter call.
            personObj = new dsimport.data.PersonDetailVO();
            personObj.mSysID = sysId_str;
            personObj.mAccount = accountId_str;
            personObj.mUserName = accountName_str;
            personObj.mStatus = status_bool;
            personObj.mEMail = email_str;
            personObj.mUserPasswd = passwd_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // Only the serialized person object is posted, after the base items.
            httpClient.PostItems.Add("PersonObj", personObj.serializeObject());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is a code, optionally followed by a system ID; for example, 0,U9 sets
            // sysID U9, while a bare 0 leaves sysID null.
            string[] ret = resultPV.GetResultMsg().Split(",".ToCharArray());
            retCode = System.Convert.ToInt32(ret[0]);
            sysID = ret.Length > 1 ? ret[1] : null;
        }
    }
}
