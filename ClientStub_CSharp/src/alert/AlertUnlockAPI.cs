/*
 * Builds an alert-unlock request the same way as the lock request, adding an unlockType post field
 * after the client info, alert type and lock JSON; handleResult turns the reply message into
 * retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.alert
{	
	/// <summary>
	/// 客户端警告锁解锁请求API。
	/// </summary>
	public class AlertUnlockAPI : BaseAPI
	{
        private int unlockType;
        private int alertType;
        private string alertLockJsonStr;
        private CClientInfo clientInfo;
        public int retCode;

		/// <summary>
        /// 构造一个客户端的警告锁解锁请求API。
		/// </summary>
		/// <param name="alertLockJson_str">jsonStr</param>
		public AlertUnlockAPI(string ip_str, int port_int,string webPath_str,CClientInfo clientInfo_class,int alertType_int, string alertLockJson_str, int unlockType_int)
		    :base(ip_str, port_int, webPath_str,"AlertUnlock") {
		    clientInfo = clientInfo_class;
		    alertType = alertType_int;
		    alertLockJsonStr = alertLockJson_str;
		    unlockType = unlockType_int;
		}
		
        public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			// Calls ToString on clientInfo, so a null client info given to the constructor fails
			// here with NullReferenceException.
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("alertType", alertType.ToString());
			httpClient.PostItems.Add("alertLock", alertLockJsonStr);
			httpClient.PostItems.Add("unlockType", unlockType.ToString());
		}
		
        public override void handleResult(ProtocolVerifier resultPV){
		    // Convert.ToInt32 gives 0 for a null message and throws FormatException for
		    // non-numeric text, which leaves retCode unchanged.
		    retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
