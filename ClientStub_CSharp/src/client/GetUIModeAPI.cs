/*
 * Asks which UI mode applies to this client, posting clientInfo's text as "client_info" and
 * converting the reply into uiMode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetUIModeAPI : BaseAPI
    {

        CClientInfo clientInfo;
        public int uiMode;

        public GetUIModeAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUIMode")
        {
            clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 gives 0 for a null reply and throws FormatException on non-numeric
            // text.
            this.uiMode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    } // end of class GetUIModeAPI
} // end of com.lanmeno.clientstub.client
