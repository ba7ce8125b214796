/*
 * Wraps the SyncEndSyncBackup request: posts an optional type value and stores the integer reply
 * in isEnd, its only result field. Constructors come in address and server forms, each with and
 * without a type.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncEndSyncBackupAPI : BaseAPI
    {
        String type;
        public int isEnd;
        
        public SyncEndSyncBackupAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncEndSyncBackup")
        {
            
        }

        public SyncEndSyncBackupAPI(CDlpServer server)
            : base(server, "SyncEndSyncBackup")
        {
        }

        public SyncEndSyncBackupAPI(String ip_str, int port_int, String webPath_str, String type_str)
            : base(ip_str, port_int, webPath_str, "SyncEndSyncBackup")
        {
            type = type_str;
        }

        public SyncEndSyncBackupAPI(CDlpServer server, String type_str)
            : base(server, "SyncEndSyncBackup")
        {
            type = type_str;
        }


        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // A null type, as left by the constructors without one, means no type item is posted.
            if (type != null)
            {
                httpClient.PostItems.Add("type", type);
            }
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // isEnd receives the reply as a plain integer; no mapping of the number is done here.
            isEnd = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
