/*
 * Asks the server to unlock the computer: the stored client info and unlock time are posted after
 * the base fields, and the numeric reply is kept in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.alert
{	
	/// <summary>
	/// 客户端的计算机解锁请求API。
	/// </summary>
	public class ComputerUnlockAPI : BaseAPI
	{
        private long unlockTime;
        private CClientInfo clientInfo;
        public int retCode;

		/// <summary>
        /// 构造一个客户端的计算机解锁请求API。
		/// </summary>
		public ComputerUnlockAPI(string ip_str, int port_int,string webPath_str,CClientInfo clientInfo_class, long unlockTime_long)
		    :base(ip_str, port_int, webPath_str,"ComputerUnlock"){
		    clientInfo = clientInfo_class;
		    unlockTime = unlockTime_long; 
		}
		
        public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			// The long is posted as plain decimal text, so 300 is sent as "300".
			httpClient.PostItems.Add("unlockTime", unlockTime.ToString());
		}
		
        public override void handleResult(ProtocolVerifier resultPV){
		    retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
