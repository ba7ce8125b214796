/*
 * Loads host rewrite rules of the form "source=destination" from the DNS mapping config file.
 * Either side may carry ":port". readIni checks the version line, then parses each line that is
 * not a comment into a DMRow. mappingDns looks up rules that have no source port. mappingDnsPort
 * looks up "host:port" keys against rules that have one. All comparisons use lowercase text, and
 * the first matching rule in file order wins.
 */
using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /** 
     * 程式修改 第一行的註解、版本不能修改
     * 第二行為修改有無改變的判斷
     */
    public class DnsMappingCtrl : ConfigCtrl
    {
        /// <summary>
        /// Rebuilt from scratch by each readIni that opens the file.
        /// </summary>
        private List<DMRow> mappingList = new List<DMRow>();


        public DnsMappingCtrl()
        {
            iniFileName = Global.DnsMapping_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            // Returns -1 without touching mappingList when the file cannot be opened.
            if (fileCtrl.initForRead(iniFileName) != 0) return -1;

            fileType = fileCtrl.fileType; 
            mappingList = new List<DMRow>();
            String line = fileCtrl.readLineSource();    // 第二列為原始碼
            if (line == null) { fileCtrl.close(); return -1; }

            // The version line is read raw. A mismatch returns -1 and leaves the list empty.
            if(line != Global.DnsMapping_Version) { fileCtrl.close(); return -1; }

            line = fileCtrl.readLine();
            while (line != null)
            {
                if (line.Length != 0 && line.Length != 1 && !line.StartsWith("\\\\") && !line.StartsWith("//"))
                {
                    try
                    {
                        // The line is not trimmed here. A line without "=" throws inside DMRow,
                        // and the catch logs it and skips that line.
                        DMRow row = new DMRow(line);
                        mappingList.Add(row);
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().logException(e);
                    }
                }
                line = fileCtrl.readLine();
            }
            fileCtrl.close();
            return 0;
        }

        public bool mappingDns(String target, ref String fake)
        {

            // The target is lowercased once here. Both sides of each rule were already lowercased
            // when parsed.
            String target_lower = target.ToLower();

            foreach (DMRow row in mappingList)
            {
                // fake is left unchanged when no rule matches.
                if (row.IsMappingDns(target_lower, ref fake))
                {
                    return true;
                }
            }
            return false;
        }

        public bool mappingDnsPort(String targetPort, ref String fakePort)
        {

            // Expects "host:port" text. For example, "Example.com:80" becomes "example.com:80",
            // which is then compared with each rule's rebuilt key.
            String target_lower = targetPort.ToLower();

            foreach (DMRow row in mappingList)
            {
                if (row.IsMappingDnsPort(target_lower, ref fakePort))
                {
                    return true;
                }
            }
            return false;
        }

    }

    
    /** Map row */

    public class DMRow
    {
        public String row;
        public String src;
        public String dst;
        /// <summary>
        /// -1 means the rule text gave no port. The two lookup methods use this value to decide
        /// which kind of query a row answers.
        /// </summary>
        public int srcPort = -1;
        public int dstPort = -1;

        public DMRow(String str)
        {
            row = str;
            String key = "=";
            // Only the first two pieces are used. For example, "a=b=c" maps "a" to "b".
            String[] arr = str.Split(key.ToCharArray());
            String src_str = arr[0];
            String dst_str = arr[1];

            parseDnsStr(src_str, ref src, ref srcPort);
            parseDnsStr(dst_str, ref dst, ref dstPort);
        }

        protected void parseDnsStr(String str, ref String ip, ref int port)
        {
            String key = ":";
            // For example, "Host:8080" gives ip "host" and port 8080. A port that is not numeric
            // makes Convert.ToInt32 throw, and readIni's catch handles it.
            String[] arr = str.Split(key.ToCharArray());
            ip = arr[0].ToLower();
            if (arr.Length > 1)
            {
                port = Convert.ToInt32(arr[1]);
            }
        }

        public bool IsMappingDns(String target_lower, ref String fake)
        {
            // Rows that have a source port never answer a plain host lookup.
            if (srcPort != -1) return false;
            if (src.Equals(target_lower))
            {
                fake = dst;
                return true;
            }
            return false;
        }

        public bool IsMappingDnsPort(String targetPort_lower, ref String fakePort)
        {
            if (srcPort == -1) return false;
            // The key is rebuilt as src:srcPort, so it only matches targets that use the same
            // lowercase "host:port" form.
            if (src + ":" + srcPort == targetPort_lower)
            {
                fakePort = dst + ":" + dstPort;
                return true;
            }
            return false;
        }
    }
}
