/*
 * Asks how the client should update, posting clientInfo's text and uiMode. The numeric answer is
 * stored in updateMode, where it can be compared with the UpdateMode_ constants.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetUpdateModeAPI : BaseAPI
    {

        CClientInfo clientInfo;
        /// <summary>
        /// The four-argument constructor leaves this at -1, so that form always posts "uiMode" as
        /// "-1".
        /// </summary>
        private int uiMode = -1;

        public const int UpdateMode_DontUpdate = -1;

        public const int UpdateMode_EnforceUpdate = 0;

        public const int UpdateMode_UserUpdate = 1;

        public const int UpdateMode_AutoUpdate = 3;

        /// <summary>
        /// Holds UpdateMode_DontUpdate until a reply is handled.
        /// </summary>
        public int updateMode = UpdateMode_DontUpdate;

        public GetUpdateModeAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUpdateMode")
        {
            this.clientInfo = clientInfo_class;
        }

        public GetUpdateModeAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class, int uiMode_int)
            : base(ip_str, port_int, webPath_str, "GetUpdateMode")
        {
            this.clientInfo = clientInfo_class;
            this.uiMode = uiMode_int;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.PostItems.Add("uiMode", "" + uiMode);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The parsed number is not checked against the constants, so a value such as 2 is kept
            // as is. Non-numeric text throws FormatException.
            updateMode = int.Parse(resultPV.GetResultMsg());
        }
    } // end of class GetUpdateModeAPI
} // end of com.lanmeno.clientstub.client
