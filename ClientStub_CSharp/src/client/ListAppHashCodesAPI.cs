/*
 * Lists the hash codes the server holds for one app, posting appName as "appID" and splitting the
 * reply into one entry per line.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListAppHashCodesAPI : BaseAPI
    {

        string appName;
        public String[] appHashcodes;

        public ListAppHashCodesAPI(string ip_str, int port_int, string webPath_str, string appName_str)
            : base(ip_str, port_int, webPath_str, "ListAppHashCodes")
        {
            this.appName = appName_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("appID", appName);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String resultMsg = resultPV.GetResultMsg();
            appHashcodes = resultMsg.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // A single element means the reply had no CRLF, so it is split again on bare LF;
            // "a\nb" becomes ["a", "b"].
            if (appHashcodes != null && appHashcodes.Length == 1)
            {
                appHashcodes = appHashcodes[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // A lone "null" line means there are no codes and yields null. An empty reply yields
            // an empty array instead.
            if (appHashcodes != null && appHashcodes.Length == 1 && appHashcodes[0].Equals("null"))
            {
                appHashcodes = null;
            }
        }
    } // end of class ListAppHashCodesAPI
} // end of com.lanmeno.clientstub.client
