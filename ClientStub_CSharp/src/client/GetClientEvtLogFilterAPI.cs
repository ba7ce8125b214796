/*
 * Reads an event-log filter setting, then judges file names through isFilterLog. handleResult must
 * run first: before it, isLogFilter is false and filterAry is null, so every name returns false.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetClientEvtLogFilterAPI : BaseAPI
    {

        public bool isLogFilter;
        public string logFilterStr = "";
        string[] filterAry;

        public GetClientEvtLogFilterAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetClientEvtLogFilter")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The expected reply is a flag, then an optional "|" list of name endings, such as
            // "1,.log|.txt". Empty fields are dropped, so an empty reply leaves ary empty and
            // ary[0] throws.
            string[] ary = resultPV.GetResultMsg().Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            int filterSize = Int32.Parse(ary[0]);
            if (filterSize == -1)
            {
                throw new Exception("GetClientEvtLogFilter throw Exception in D-Security Server.");
            }
            // Any flag other than 1 or -1 turns filtering off.
            this.isLogFilter = (filterSize == 1);
            if (ary.Length > 1)
            {
                logFilterStr = ary[1];
                // Entries are lowercased here so the later EndsWith compare ignores case.
                filterAry = logFilterStr.Split("|".ToCharArray());
                if (filterAry != null && filterAry.Length != 0)
                {
                    for (int i = 0; i < filterAry.Length; i++)
                    {
                        filterAry[i] = filterAry[i].ToLower();
                    }
                }
            }
        }

        /// <summary>
        /// 確認是否為要Filter的檔名
        /// Returns:
        ///   回傳false代表不需要Filter，回傳true代表需要Filter
        /// </summary>
        public bool isFilterLog(String filename)
        {
            if (isLogFilter == false)
            {
                return false;
            }
            if (filterAry == null || filterAry.Length == 0)
            {
                return false;
            }
            if (filename == null || filename.Length == 0)
            {
                return false;
            }
            String filename_lower = filename.ToLower();
            // 此處要比較含副檔名
            foreach (String curFilterAry in filterAry)
            {
                // With ".log|.txt", "A.LOG" matches and returns false, while "a.doc" falls through
                // to true. An empty entry, as from "a||b", matches every name.
                if (filename_lower.EndsWith(curFilterAry) == true)
                {
                    return false;
                }
            }
            return true;
        }
    } // end of class GetClientEvtLogFilterAPI
} // end of com.lanmeno.clientstub.client
