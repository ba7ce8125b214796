/*
 * Requests the update version for this client and UI mode and stores the reply text unchanged in
 * updateVersion.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetUpdateVersionAPI : BaseAPI
    {

        private CClientInfo clientInfo;
        /// <summary>
        /// The -1 default never reaches the server, because the only constructor always assigns
        /// uiMode_int.
        /// </summary>
        private int uiMode = -1;

        public string updateVersion;

        public GetUpdateVersionAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, int uiMode_int)
            : base(ip_str, port_int, webPath_str, "GetUpdateVersion")
        {
            this.clientInfo = clientInfo_class;
            this.uiMode = uiMode_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            // uiMode is posted as decimal text, so -1 becomes "-1".
            httpClient.PostItems.Add("uiMode", "" + uiMode);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            updateVersion = resultPV.GetResultMsg();
        }
    } // end of GetUpdateVersionAPI
} // end of com.lanmeno.clientstub.client
