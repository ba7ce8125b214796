/*
 * Sends the ListReqOfflineAgentLicFiles2 request with the serialized client info and turns the
 * reply into an array of offline agent license file entries, one per line. handleResult splits the
 * result message into lines, treats a lone "null" as no data, and keeps only the lines that parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListReqOfflineAgentLicFiles2API : BaseAPI
    {
        private CClientInfo clientInfo;
        public OfflineAgentLicFileInfo[] fileItems;

        public ListReqOfflineAgentLicFiles2API(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "ListReqOfflineAgentLicFiles2(1011)")
        {
            clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            // method
            base.addParameter(httpClient);
            // client info
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String[] retStrs = resultPV.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // A reply with bare line feeds comes out of the CR LF split as one piece, so it is
            // split again; for example "a\nb" gives ["a\nb"] and then ["a","b"].
            if (retStrs != null && retStrs.Length == 1)
            {
                retStrs = retStrs[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            // A lone "null" leaves fileItems unchanged, which is null on a fresh instance, while
            // an empty reply gives an empty array.
            if (retStrs != null && retStrs.Length == 1 && retStrs[0].Equals("null"))
            {
                // 沒有資料
                return;
            }

            List<OfflineAgentLicFileInfo> tmp_fileItemList = new List<OfflineAgentLicFileInfo>();

            for (int i = 0; i < retStrs.Length; i++)
            {
                OfflineAgentLicFileInfo info = new OfflineAgentLicFileInfo();
                try
                {
                    info.Parse_1011(retStrs[i]);
                    tmp_fileItemList.Add(info);
                }
                catch (Exception e)
                {
                    // A line that fails to parse is logged and dropped, and the remaining lines
                    // are still kept.
                    ClientStub.log("[ListReqOfflineAgentLicFiles2API] parse (" + retStrs[i] + ") 發生錯誤.");
                    ClientStub.log(e);
                    continue;
                }
            }

            // 轉成Array，丟給fileItems
            fileItems = tmp_fileItemList.ToArray();
        }
    }
}
