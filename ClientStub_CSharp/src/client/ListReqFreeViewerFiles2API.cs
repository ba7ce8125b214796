/*
 * Fetches the free-viewer file items for this client, sending clientInfo's text and turning each
 * reply line into a FreeViewerFileItemInfo through Parse_1015.
 */
using System;
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListReqFreeViewerFiles2API : BaseAPI
    {

        CClientInfo clientInfo;
        public FreeViewerFileItemInfo[] fileItems;

        /// <summary>
        ///  呼叫要求免解檔API
        /// </summary>
        public ListReqFreeViewerFiles2API(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "ListReqFreeViewerFiles2(1015)")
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
            string[] ary = resultPV.GetResultMsg().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (ary != null && ary.Length == 1)
            {
                ary = ary[0].Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            // A lone "null" line returns early and leaves fileItems untouched. fileItems stays
            // null on a new instance or keeps the last result.
            if (ary != null && ary.Length == 1 && ary[0].Equals("null"))
            {
                return;
            }

            // A list gathers the items, because lines that fail are left out and the final size is
            // only known after the loop.
            List<FreeViewerFileItemInfo> tempItemList = new List<FreeViewerFileItemInfo>();
            for (int i = 0; i < ary.Length; i++)
            {
                FreeViewerFileItemInfo itemInfo = new FreeViewerFileItemInfo();
                try
                {
                    itemInfo.Parse_1015(ary[i]);
                    tempItemList.Add(itemInfo);
                }
                catch (Exception ex)
                {
                    // A line that fails to parse is logged with its text and the exception, then
                    // skipped. Four lines with one bad give three items.
                    ClientStub.log("[ListReqFreeViewerFiles2API] parse (" + ary[i] + ") 發生錯誤.");
                    ClientStub.log(ex);
                }
            }

            // An empty reply leaves the loop with nothing to do and gives an empty array, not
            // null.
            this.fileItems = tempItemList.ToArray();
        }

    } // end of class ListReqFreeViewerFiles2API
} // end of com.lanmeno.clientstub.client
