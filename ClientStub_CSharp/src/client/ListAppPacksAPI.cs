/*
 * Lists the app packs for this client. The first reply line is read as a number, and every later
 * line becomes one entry of appPacks.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListAppPacksAPI : BaseAPI
    {

        CClientInfo clientInfo;
        public string[] appPacks;

        public ListAppPacksAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "ListAppPacks")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is split on CRLF first, and on bare LF only when that leaves a single
            // element.
            String[] ary = resultPV.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (ary != null && ary.Length == 1)
            {
                ary = ary[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // An empty reply leaves ary empty, so this throws IndexOutOfRangeException; a
            // non-numeric first line throws FormatException.
            long lastUpdate = long.Parse(ary[0]);
            if (ary != null && ary.Length == 2 && ary[1].Equals("null"))
            {
                this.appPacks = null;
                return;
            }
            // "123\nA\nB" gives ["A", "B"], "123\nnull" returns null above, and "123" alone gives
            // an empty array.
            appPacks = new String[ary.Length - 1];
            for (int i = 1; i < ary.Length; i++)
            {
                appPacks[i - 1] = ary[i];
            }
        }
    } // end of class ListAppPacksAPI
} // end of com.lanmeno.clientstub.client
