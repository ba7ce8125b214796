/*
 * Asks for a client update URL, posting clientInfo's text and uiMode.
 * DownloadUpdateClientAPI.getUrlPath reads updateClientURL right after doPost.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetUpdateClientURLAPI : BaseAPI
    {

        private CClientInfo clientInfo;
        /// <summary>
        /// The only constructor always overwrites this -1, so the value posted is whatever the
        /// caller passed.
        /// </summary>
        private int uiMode = -1;

        public string updateClientURL;

        public GetUpdateClientURLAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, int uiMode_int)
            : base(ip_str, port_int, webPath_str, "GetUpdateClientURL")
        {
            this.clientInfo = clientInfo_class;
            this.uiMode = uiMode_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // The int is sent as decimal text, so 2 becomes "2".
            httpClient.PostItems.Add("uiMode", "" + uiMode);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            updateClientURL = resultPV.GetResultMsg();
        }
    } // end of GetUpdateClientURLAPI
} // end of com.lanmeno.clientstub.client
