/*
 * Sends the client info to the server and parses the screen watermark settings it returns into
 * wmInfo.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetScreenWatermarkSettingAPI : BaseAPI
    {
        private CClientInfo clientInfo;

        public WatermarkInfo wmInfo;

        public GetScreenWatermarkSettingAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetScreenWatermarkSetting")
        {
            clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // clientInfo is posted as its ToString text, so it must be set; a null would throw
            // here.
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The whole result message is handed to WatermarkInfo.Parse.
            wmInfo = WatermarkInfo.Parse(resultPV.GetResultMsg());
        }
    }
}
