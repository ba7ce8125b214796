/*
 * Sends a create-user request: the constructor packs its arguments into a PersonDetailVO,
 * addParameter posts that record serialized under "PersonObj" after the base parameters, and
 * handleResult parses the reply into retCode and sysID. Those two public fields stay at their
 * defaults, 0 and null, until handleResult runs.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class CreateUserAPI : BaseAPI
    {
        private PersonDetailVO personObj;
        public int retCode;
        public String sysID;

        public CreateUserAPI( string ip_str, int port_int, string webPath_str, String sysId_str, 
                              String accountId_str, String accountName_str, bool status_bool, String email_str, String passwd_str ) : 
             base( ip_str, port_int, webPath_str, "CreateUser" )
        {
            personObj = new PersonDetailVO();
            // A null or empty sysId_str is serialized as "@NULL@", while the account ID and name
            // are sent as given.
            personObj.mSysID = sysId_str;
            personObj.mAccount = accountId_str;
            personObj.mUserName = accountName_str;
            personObj.mStatus = status_bool;
            personObj.mEMail = email_str;
            personObj.mUserPasswd = passwd_str;
        }

        public override void addParameter( CHttpClient httpClient )
        {
            base.addParameter( httpClient );
            // The record includes the password in its serialized form, with an empty password sent
            // as "@NULL@".
            httpClient.PostItems.Add( "PersonObj", personObj.serializeObject() );
        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            // The reply is expected as "code,sysID"; a bare code leaves sysID null.
            String[] resultArray = resultPV.GetResultMsg().Split( ",".ToCharArray() );
            // For example, "0,ab" gives retCode 0 and sysID "ab"; a non-numeric or empty first
            // field makes Convert.ToInt32 throw FormatException.
            retCode = Convert.ToInt32(resultArray[0]);
            sysID = resultArray.Length > 1 ? resultArray[1] : null;
        }
    }
}
