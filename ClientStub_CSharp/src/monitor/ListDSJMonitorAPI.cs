/*
 * Fetches the monitor list and parses it into DSMonitorInfo objects. The reply has the form
 * "<code>,<record>|<record>|…", and each record is ';'-separated text passed to
 * DSMonitorInfo.Parse.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.monitor.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.monitor
{
    public class ListDSJMonitorAPI : BaseAPI
    {
        public DSMonitorInfo[] infoAry;
        
        public ListDSJMonitorAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "ListDSJMonitor")
        {
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            // Only the first comma splits the code from the records, so commas inside the record
            // text are kept.
            int idx = result.IndexOf(',');
            if (idx == -1)
            {
                throw new Exception("Parse DLP Method(ListDSJMonitor) result error.");
            }
            int retCode = Convert.ToInt32(result.Substring(0, idx));
            // A missing comma or a negative code throws and leaves infoAry unchanged. A reply of
            // "0,a|b" passes this check and yields two records.
            if (retCode < 0)
            {
                throw new Exception("DLP method(ListDSJMonitor) return < 0.(retCode:" + retCode + ")");
            }
            // Empty entries are dropped, so an empty record list after the comma yields an empty array.
            String[] resultAry = result.Substring(idx + 1).Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            infoAry = new DSMonitorInfo[resultAry.Length];
            int i = 0;
            foreach (String r in resultAry)
            {
                infoAry[i] = new DSMonitorInfo();
                infoAry[i].Parse(r);
                i++;
            }
        }
    }
}
