/*
 * Wraps the SyncIsEndSyncBackup request: posts an optional type value and stores the integer reply
 * in isEnd. It has only address-based constructors, with and without a type.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncIsEndSyncBackupAPI : BaseAPI
    {
        String type;
        public int isEnd;
        
        public SyncIsEndSyncBackupAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncIsEndSyncBackup")
        {
            
        }

        public SyncIsEndSyncBackupAPI(String ip_str, int port_int, String webPath_str, String type_str)
            : base(ip_str, port_int, webPath_str, "SyncIsEndSyncBackup")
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
            // Convert.ToInt32 turns a null reply into 0 and throws FormatException on non-numeric
            // text.
            isEnd = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
