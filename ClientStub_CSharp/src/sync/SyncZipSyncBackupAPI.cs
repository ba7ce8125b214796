using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
	public class SyncZipSyncBackupAPI : BaseAPI
	{		
	    //return: 0: success, -1: failed, -2: in progress
	    public int retCode;
	    /*
	     *   param
	     *     type : AccessRight is needed.
	     *            type = null : no AccessRight is needed.
	     *                     : "-1" : only check login account.
	     *                     : "0"  : only check Server Administrator.
	     *                     : "1"  : only check Application Administrator.
	     *                     : "2"  : only check Database Designer.
	     *                     : "3"  : only check Server Designer.
	     *                     : "4"  : only check DB Monitoring.
	     *                     : "5"  : only check Application Publishing.
	     *                     : "6"  : only check Sync Designer.
	     *                     : "7"  : only check User Designer.
	     */

		private String type;

		public SyncZipSyncBackupAPI(string ip_str, int port_int, string webPath_str) : base(ip_str, port_int, webPath_str, "SyncZipSyncBackup")
		{
		}
	
		public SyncZipSyncBackupAPI(CDlpServer server) : base(server, "SyncZipSyncBackup")
		{
		}
	
		/// <summary>
		/// Same as the plain constructor, but it also asks the server to check an access right.
		/// </summary>
		public SyncZipSyncBackupAPI(string ip_str, int port_int, string webPath_str, String type_str) : base(ip_str, port_int, webPath_str, "SyncZipSyncBackup")
		{		
            this.type = type_str;
		}

		public SyncZipSyncBackupAPI(CDlpServer server, String type_str) : base(server, "SyncZipSyncBackup")
		{
			this.type = type_str;
		}

		public override void addParameter(CHttpClient httpClient) 
		{
			base.addParameter(httpClient);
			// The type item is posted only when one was given; a null type means no access check.
			if(type != null)
			{
				httpClient.PostItems.Add("type", type);
			}
		}

        public override void handleResult(ProtocolVerifier resultPV) 
        {
            // A null message converts to 0, which is the same value as success.
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
