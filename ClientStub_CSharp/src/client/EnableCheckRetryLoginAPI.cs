/*
 * Asks the server for the client's login retry limits under "EnableCheckRetryLogin". It sends
 * clientInfo's text form and reads two numbers back.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class EnableCheckRetryLoginAPI : BaseAPI
    {

        CClientInfo clientInfo;
        public int retryTimes;
        public int retryInMinutes;

        /// <summary>
        ///  呼叫可使用的Check重試登入API
        /// </summary>
        public EnableCheckRetryLoginAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "EnableCheckRetryLogin")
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
            // The reply is split on commas, so "3,10" gives retryTimes 3 and retryInMinutes 10.
            // Fewer than two fields throws IndexOutOfRangeException, and a non-numeric field
            // throws FormatException.
            string[] ary = resultPV.GetResultMsg().Split(",".ToCharArray());
            this.retryTimes = Convert.ToInt32(ary[0]);
            this.retryInMinutes = Convert.ToInt32(ary[1]);
        }
    } // end of EnableCheckRetryLoginAPI
} // end of com.lanmeno.clientstub.client
