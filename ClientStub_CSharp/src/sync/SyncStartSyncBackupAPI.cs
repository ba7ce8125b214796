using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
	public class SyncStartSyncBackupAPI : BaseAPI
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

		private String syncPath;
		
		public SyncStartSyncBackupAPI(string ip_str, int port_int, string webPath_str, String syncPath_str)
					: base(ip_str, port_int, webPath_str, "SyncStartSyncBackup")
		{
			// This constructor sets no type, so the request carries only syncPath.
			this.syncPath   = syncPath_str;
		}
	
		public SyncStartSyncBackupAPI(CDlpServer server, String syncPath_str) 
			: base(server, "SyncStartSyncBackup")
		{
			this.syncPath   = syncPath_str;
		}
	
		public SyncStartSyncBackupAPI(string ip_str, int port_int, string webPath_str, String syncPath_str, String type_str)
					: base(ip_str, port_int, webPath_str, "SyncStartSyncBackup")
		{		
			// The access-right type is optional; when it stays null, addParameter leaves the
			// "type" item out of the post.
			this.syncPath   = syncPath_str;
			this.type = type_str;

		}

		public SyncStartSyncBackupAPI(CDlpServer server, String syncPath_str, String type_str) 
			: base(server, "SyncStartSyncBackup")
		{
			this.syncPath   = syncPath_str;
			this.type = type_str;
		}

		public override void addParameter(CHttpClient httpClient) 
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("syncPath", syncPath);
			// A null type means no access right is checked, so the item is left out rather than
			// posted empty.
			if(type != null)
			{
				httpClient.PostItems.Add("type", type);
			}
		}

        public override void handleResult(ProtocolVerifier resultPV) 
        {
            // Convert.ToInt32 returns 0 for a null message, which reads the same as success.
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
