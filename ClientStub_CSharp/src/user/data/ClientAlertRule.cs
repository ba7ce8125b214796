/*
 * Holds one alert rule read from comma-separated text (type, time unit, duration, over-time count)
 * and writes it back in the same order.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user.data
{
    public class ClientAlertRule
    {
        public int type;
        public string durationTimeUnit = "M";
        public int duration;
        public int overTime;
        public ClientAlertRule(String parseStr)
        {
            // Only the first four fields are used: "1,M,10,3" gives type 1, unit "M", duration 10
            // and overTime 3. Fewer fields throw IndexOutOfRangeException, and the "M" default is
            // always overwritten here.
            String[] strList = parseStr.Split(",".ToCharArray());
            type = Convert.ToInt32(strList[0]);
            durationTimeUnit = strList[1];
            duration = Convert.ToInt32(strList[2]);
            overTime = Convert.ToInt32(strList[3]);
        }

        public override string ToString()
        {
            return "" + type + "," + durationTimeUnit + "," + duration + "," + overTime;
        }
    }
}
