/*
 * Lists the apps on the server, one per reply line. Lines are split on CRLF, or on bare LF when
 * CRLF gave only one element.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListAppsAPI : BaseAPI
    {

        public String[] apps;

        public ListAppsAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "ListApps")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String resultMsg = resultPV.GetResultMsg();
            apps = resultMsg.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (apps != null && apps.Length == 1)
            {
                apps = apps[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // A reply of just "null" sets apps to null, while an empty reply gives an empty array.
            if (apps != null && apps.Length == 1 && apps[0].Equals("null"))
            {
                apps = null;
            }
        }
    } // end of class ListAppsAPI
} // end of com.lanmeno.clientstub.client
