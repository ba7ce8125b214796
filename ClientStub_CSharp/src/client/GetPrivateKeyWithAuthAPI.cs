/*
 * Fetches a key string after posting the account and password as "username" and "passwd". Unlike
 * GetPrivateKeyAPI, the reply goes into privateKey with no decryption step.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.client;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetPrivateKeyWithAuthAPI : BaseAPI
    {

        string account;
        string passwd;
        public string privateKey;

        /// <summary>
        /// Both credentials stay on the instance as plain strings until addParameter copies them
        /// into the post.
        /// </summary>
        public GetPrivateKeyWithAuthAPI(string ip_str, int port_int, string webPath_str, string account_str, string passwd_str)
            : base(ip_str, port_int, webPath_str, "GetPrivateKeyWithAuth")
        {
            this.account = account_str;
            this.passwd = passwd_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("username", account);
            httpClient.PostItems.Add("passwd", passwd);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            privateKey = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
