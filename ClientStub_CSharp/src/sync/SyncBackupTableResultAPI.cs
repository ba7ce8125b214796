/*
 * Wraps the SyncBackupTableResult request for one table. It posts the table index and, when given,
 * a type, then reads the reply as either a bare return code or a return code followed by one trace
 * string. Results land in retCode and brTrace.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.sync.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncBackupTableResultAPI : BaseAPI
    {
        int tableIndex;
        String type;
        public int retCode;
        public BRTrace brTrace;

        public SyncBackupTableResultAPI(String ip_str, int port_int, String webPath_str, int tableIndex_int)
            : base(ip_str, port_int, webPath_str, "SyncBackupTableResult")
        {
            tableIndex = tableIndex_int;
        }

        public SyncBackupTableResultAPI(String ip_str, int port_int, String webPath_str, int tableIndex_int, String type_str)
            : base(ip_str, port_int, webPath_str, "SyncBackupTableResult")
        {
            tableIndex = tableIndex_int;
            type = type_str;
        }

        public SyncBackupTableResultAPI(CDlpServer server, int tableIndex_int, String type_str)
            : base(server, "SyncBackupTableResult")
        {
            tableIndex = tableIndex_int;
            type = type_str;
        }


        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // "" + tableIndex turns the number into its decimal text, e.g. 3 becomes "3". Every
            // constructor sets the index, so unlike type this item is posted on every request.
            httpClient.PostItems.Add("tableIndex", "" + tableIndex);
            if (type != null)
            {
                httpClient.PostItems.Add("type", type);
            }
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            String resultStr = resultPV.GetResultMsg();
            // Without a comma the whole reply is the return code, and brTrace keeps its previous
            // value.
            if (resultStr.IndexOf(',') == -1)
            {
                retCode = Convert.ToInt32(resultStr);
                return;

            }

            // With commas, element 0 is the return code and element 1 the trace; "0,xyz" gives
            // retCode 0 and a trace parsed from "xyz", and any further elements are ignored.
            String[] stringList = resultStr.Split(",".ToCharArray());
            retCode = Convert.ToInt32(stringList[0]);
            brTrace = new BRTrace();
            brTrace.praceResultStr(stringList[1]);
        }

    }
}
