/*
 * Sends an alert-lock request: the constructor stores the client info, alert type and lock JSON,
 * addParameter appends them as post fields after the base fields, and handleResult parses the
 * reply message into retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.alert
{	
	/// <summary>
	/// 客户端警告锁请求API。
	/// </summary>
    public class AlertLockAPI : BaseAPI
	{
        private int alertType;
        private string alertLockJsonStr;
        private CClientInfo clientInfo;
        /// <summary>
        /// Stays 0 until handleResult has parsed a reply, so read it only after the request has
        /// completed.
        /// </summary>
        public int retCode = 0;

		/// <summary>
        /// 构造一个客户端警告锁请求API。
		/// </summary>
		/// <param name="alertLockJson_str">jsonStr</param>
		public AlertLockAPI(string ip_str, int port_int,string webPath_str,CClientInfo clientInfo_class,int alertType_int, string alertLockJson_str)
		    :base(ip_str, port_int, webPath_str,"AlertLock") {
		    clientInfo = clientInfo_class;
		    alertType = alertType_int;
		    alertLockJsonStr = alertLockJson_str;
		}
		
        public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("alertType", alertType.ToString());
			httpClient.PostItems.Add("alertLock", alertLockJsonStr);
		}
		
        public override void handleResult(ProtocolVerifier resultPV){
		    retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
