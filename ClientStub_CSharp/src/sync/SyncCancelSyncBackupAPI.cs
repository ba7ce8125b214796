/*
 * Wraps the SyncCancelSyncBackup request: posts an optional type value and stores the integer
 * reply in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncCancelSyncBackupAPI : BaseAPI
    {
        String type;
        public int retCode;

        public SyncCancelSyncBackupAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncCancelSyncBackup")
        {
            
        }

        public SyncCancelSyncBackupAPI(String ip_str, int port_int, String webPath_str,String type_str)
            : base(ip_str, port_int, webPath_str, "SyncCancelSyncBackup")
        {
            type = type_str;
        }

        public SyncCancelSyncBackupAPI(CDlpServer server, String type_str)
            : base(server, "SyncCancelSyncBackup")
        {
            type = type_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // Only a non-null type is posted; the three-argument constructor leaves it null.
            if (type != null)
            {
                httpClient.PostItems.Add("type", type);
            }
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The whole reply must be an integer; Convert.ToInt32 throws FormatException on other
            // text and turns a null string into 0.
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
