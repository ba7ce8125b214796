/*
 * Wraps the SyncConfigSyncBackup request: posts an optional type value and stores the integer
 * reply in retCode. Two of its four constructors take a server object and two take an address,
 * port and web path. The ones without a type argument send no type item.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncConfigSyncBackupAPI : BaseAPI
    {
        String type;
        public int retCode;
        public SyncConfigSyncBackupAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncConfigSyncBackup")
        {
            
        }

        public SyncConfigSyncBackupAPI(CDlpServer server)
            : base(server, "SyncConfigSyncBackup")
        {
        }

        public SyncConfigSyncBackupAPI(String ip_str, int port_int, String webPath_str,String type_str)
            : base(ip_str, port_int, webPath_str, "SyncConfigSyncBackup")
        {
            type = type_str;
        }

        public SyncConfigSyncBackupAPI(CDlpServer server,String type_str)
            : base(server, "SyncConfigSyncBackup")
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
            // The whole reply text is read as one integer; non-numeric text raises
            // FormatException.
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
