/*
 * Fetches the decrypt-request file items for this client, sending clientInfo's text and turning
 * each reply line into a DecryptFileItemInfo through Parse_1010.
 */
using System;
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListReqDecryptFiles2API : BaseAPI
    {

        CClientInfo clientInfo;
        public DecryptFileItemInfo[] fileItems;

        /// <summary>
        ///  呼叫要求解碼檔案API
        /// </summary>
        public ListReqDecryptFiles2API(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "ListReqDecryptFiles2(1010)")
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

            // A lone "null" line returns early without touching fileItems. fileItems then stays
            // null on a new instance or keeps the previous result.
            if (ary != null && ary.Length == 1 && ary[0].Equals("null"))
            {
                return;
            }

            // Items go into a list first, because lines that fail are dropped and the final count
            // is not known in advance.
            List<DecryptFileItemInfo> tempItemList = new List<DecryptFileItemInfo>();
            for (int i = 0; i < ary.Length; i++)
            {
                DecryptFileItemInfo itemInfo = new DecryptFileItemInfo();
                try
                {
                    itemInfo.Parse_1010(ary[i]);
                    tempItemList.Add(itemInfo);
                }
                catch (Exception ex)
                {
                    // A line that fails to parse is logged with its text and the exception, then
                    // skipped. Three lines with the second one bad give two items.
                    ClientStub.log("[ListReqDecryptFiles2API] parse (" + ary[i] + ") 發生錯誤.");
                    ClientStub.log(ex);
                }
            }

            // An empty reply reaches here with no lines and yields an empty array, not null.
            this.fileItems = tempItemList.ToArray();
        }

    } // end of class ListReqDecryptFiles2API
} // end of com.lanmeno.clientstub.client
