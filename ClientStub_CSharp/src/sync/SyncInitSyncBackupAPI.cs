/*
 * Wraps the SyncInitSyncBackup request: posts an optional type value and keeps the reply as
 * syncHomePath. Unlike the other sync requests here, the reply is stored as text with no numeric
 * conversion.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncInitSyncBackupAPI : BaseAPI
    {
        String type;
        public String syncHomePath;
        public SyncInitSyncBackupAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncInitSyncBackup")
        {
            
        }

        public SyncInitSyncBackupAPI(CDlpServer server)
            : base(server, "SyncInitSyncBackup")
        {
        }

        public SyncInitSyncBackupAPI(String ip_str, int port_int, String webPath_str,String type_str)
            : base(ip_str, port_int, webPath_str, "SyncInitSyncBackup")
        {
            type = type_str;
        }

        public SyncInitSyncBackupAPI(CDlpServer server,String type_str)
            : base(server, "SyncInitSyncBackup")
        {
            type = type_str;
        }



        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            if (type != null)
            {
                httpClient.PostItems.Add("type", type);
            }
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is stored as returned, with no trimming or checks.
            syncHomePath = resultPV.GetResultMsg();
        }
    }
}
