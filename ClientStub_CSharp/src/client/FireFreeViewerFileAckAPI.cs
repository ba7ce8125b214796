/*
 * Sends an acknowledgement for one free-viewer file item under "FireFreeViewerFileAck", posting
 * client info, item id and ack type. Nothing is read back from the reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class FireFreeViewerFileAckAPI : BaseAPI
    {

        CClientInfo clientInfo;
        string fileItemId;
        int ackType;

        public FireFreeViewerFileAckAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, string fileItemId_str, int ackType_int)
            : base(ip_str, port_int, webPath_str, "FireFreeViewerFileAck")
        {
            this.clientInfo = clientInfo_class;
            this.fileItemId = fileItemId_str;
            this.ackType = ackType_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("fileitem_id", fileItemId);
            // The int is posted as decimal text, so -1 goes out as "-1".
            httpClient.PostItems.Add("ack_type", "" + ackType);
        }
    } // end of FireFreeViewerFileAckAPI
} // end of com.lanmeno.clientstub.client
