/*
 * Wraps the SyncBackupFullResult request. It optionally posts a type value and parses the reply as
 * either a bare return code or a count followed by per-entry trace strings. addParameter fills the
 * POST items, and handleResult fills the public fields from the reply text.
 */
using System;
using System.Collections.Generic;
using ClientStub_CSharp.com.lanmeno.clientstub.sync.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
    public class SyncBackupFullResultAPI : BaseAPI
    {
        String type;
        public int retCode;
        public int count;
        public List<BRTrace> result = new List<BRTrace>();

        public SyncBackupFullResultAPI(String ip_str, int port_int, String webPath_str)
            : base(ip_str, port_int, webPath_str, "SyncBackupFullResult")
        {
            
        }

        public SyncBackupFullResultAPI(String ip_str, int port_int, String webPath_str,String type_str)
            : base(ip_str, port_int, webPath_str, "SyncBackupFullResult")
        {
            type = type_str;
        }

        public SyncBackupFullResultAPI(CDlpServer server,String type_str)
            : base(server,  "SyncBackupFullResult")
        {
            type = type_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The type item is posted only when a type was given; the three-argument constructor
            // leaves it null, so no type item is sent.
            if (type != null)
            {
                httpClient.PostItems.Add("type", type);
            }
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            String resultStr = resultPV.GetResultMsg();
            // A reply with no comma is a bare return code, e.g. "-3" gives retCode -3 and leaves
            // count and result untouched.
            if (resultStr.IndexOf(',') == -1)
            {
                retCode = Convert.ToInt32(resultStr);
                return;
            }
            retCode = 0;
            // Otherwise element 0 is the count and each later element is one trace, so "2,a,b"
            // gives count 2 and two BRTrace entries. Entries are appended to the list created with
            // the instance, which is not cleared here.
            String[] stringList = resultStr.Split(",".ToCharArray());
            count = Convert.ToInt32(stringList[0]);
            for (int i = 1; i < stringList.Length; i++)
            {
                BRTrace brTrace = new BRTrace();
                brTrace.praceResultStr(stringList[i]);
                result.Add(brTrace);
            }
        }
    }
}
