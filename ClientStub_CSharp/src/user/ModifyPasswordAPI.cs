/*
 * Wraps the ModifyPassword request: posts the user name with the old and new passwords and stores
 * the integer reply in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ModifyPasswordAPI: BaseAPI
    {
        String username;
        String oldPasswd;
        String newPasswd;

        public int retCode;
        public ModifyPasswordAPI(String ip_str, int port_int, String webPath_str, String username_str, String oldPasswd_str, String newPasswd_str):base(ip_str, port_int, webPath_str, "ModifyPassword")
        {
            username = username_str;
            oldPasswd = oldPasswd_str;
            newPasswd = newPasswd_str;
        }

      
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The three items are posted on every call under the keys username, old_passwd and
            // new_passwd, with no check for null or empty values.
            httpClient.PostItems.Add("username", username);
            httpClient.PostItems.Add("old_passwd", oldPasswd);
            httpClient.PostItems.Add("new_passwd", newPasswd);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            retCode = Int32.Parse(resultPV.GetResultMsg());
        }
    }
}
