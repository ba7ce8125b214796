/*
 * Requests the password expire value for the user in clientInfo, posting its text as "client_info"
 * and storing the converted int in expire.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetUserPasswordExpireTimeAPI : BaseAPI
    {

        CClientInfo clientInfo;
        /// <summary>
        /// Stays -1 until a reply is handled. A null reply sets it to 0, because Convert.ToInt32
        /// returns 0 for null.
        /// </summary>
        public int expire = -1;

        public GetUserPasswordExpireTimeAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserPasswordExpireTime")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.expire = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
} // end of com.lanmeno.clientstub.client
