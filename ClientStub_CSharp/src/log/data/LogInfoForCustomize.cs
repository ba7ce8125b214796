/*
 * Holds one customized log record and flattens it into a '|'-delimited line for LogCustomizeAPI.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForCustomize
    {
        public CClientInfo clientInfo;
        public int category;
        public String filename = "";
        public String description = "";
        public int type;
        public long time;

        public LogInfoForCustomize(CClientInfo info, int category, int type, String filename, long time, String desc)
        {
            clientInfo = info;
            this.category = category;
            this.type = type;
            this.filename = filename;
            this.time = time;
            this.description = desc;
        }
        /// <summary>
        /// Not an override, so it runs only through this static type. Category 3, type 1, file
        /// "a.doc", time 42 and description "d" give "&lt;client&gt;|3|1|a.doc|42|d".
        /// </summary>
        public String ToString()
        {
            return clientInfo.ToStringWithSplit("|") + "|" + category + "|" + type + "|" + filename + "|" + time + "|" + description;
        }
    }
}
