/*
 * Parses a two-part server reply into the current time and the expiry time, in seconds.
 */
using System;

namespace ClientStub_CSharp
{
    public class DSMonitorEndTime
    {
        public Int64 CurrentTime = 0L;
        public Int64 EndTime = 0L;

        //hl\chkInDayTime函数传过来的，以";"分割，第一个是当前时间，第二个是到期时间，单位为秒
        public void Parse(string data) 
        {
            //如果是云端，没有到期时间为-1
            //data: "1420599363;-1"
            string[] results = data.Split(';');
            // Any other part count is ignored without error, and earlier values are kept. If the
            // second number fails to parse, Int64.Parse throws after CurrentTime has already been
            // updated.
            if (results != null && results.Length == 2)
            {
                CurrentTime = Int64.Parse(results[0]);
                EndTime = Int64.Parse(results[1]);
            }
        }
    }
}
