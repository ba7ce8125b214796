/*
 * Defines watermark placeholder handlers. Each subclass names a %TAG% and computes the text that
 * replaces it, and the shared replacePattern substitutes every occurrence in a string. Values come
 * from the machine (IP, MAC, host name, Windows user), from constants (a newline, a fixed account
 * text), or from the local clock. Parser groups these handlers into two passes.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using LorviTo.Tools;

namespace LorviTo.ContextMenu.watermark
{
    public class ElementParser
    {
        /// <summary>
        /// These base values apply only to a subclass that does not override them.
        /// </summary>
        public virtual String getPatternTag()
        {
            return "%test%";
        }

        public virtual String getPatternValue()
        {
            return "test";
        }

        /// <summary>
        /// The value is computed once per call, before the search, so every occurrence gets the
        /// same value. For lookup handlers, the DNS or interface query runs even when the tag is
        /// absent. Replace already covers all occurrences; the loop repeats only if the inserted
        /// value itself contains the tag. Returns true when at least one replacement happened.
        /// </summary>
        public bool replacePattern(ref String str)
        {
            bool res = false;
            String tag = getPatternTag();
            String value = getPatternValue();
            while (str.IndexOf(tag) != -1)
            {
                res = true;
                str = str.Replace(tag, value);
            }

            return res;
        }   

    }

    public class EP_N : ElementParser
    {
        public override String getPatternTag()
        {
            return "%N%";
        }
  
        public override String getPatternValue()
        {
            return "\n";
        }   
    }

    public class EP_IP : ElementParser
    {
        public override String getPatternTag()
        {
            return "%IP%";
        }

        public override String getPatternValue()
        {
            return getFirstIPAddress();
        }

        public String getFirstIPAddress()
        {
            // Get host name.
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress[] ipArrAddress = ipHostInfo.AddressList;
            // If there is an IP address found, return it.
            if (ipArrAddress != null && ipArrAddress.Length > 0)
            {
                foreach (IPAddress ip in ipArrAddress)
                {
                    String ipStr = ip.ToString();
                    if ( ipStr.Length < 16)
                    {
                        return ipStr;
                    }
                }
                
            }
            // Return the zero one.
            return "0.0.0.0";
        }
    }

    public class EP_MA : ElementParser
    {
        public override String getPatternTag()
        {
            return "%MA%";
        }

        public override String getPatternValue()
        {
            return getMACAddress();
        }

        /// <summary>
        /// Interfaces are taken in the order the OS lists them, and the first one with a 6-byte
        /// address is formatted. For example, bytes 00 1A 2B 3C 4D 5E become "00-1A-2B-3C-4D-5E".
        /// If no interface qualifies, the result is an empty string.
        /// </summary>
        public String getMACAddress()
        {
            // Get network device info.
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in interfaces)
            {
                // Get physical address.
                byte[] bytes = ni.GetPhysicalAddress().GetAddressBytes();
                if (bytes != null && bytes.Length == 6)
                {
                    String physicalAddress = "";
                    for (int i = 0; i < bytes.Length; ++i)
                    {
                        physicalAddress += bytes[i].ToString("X2"); // Standard valid.
                        // The dash goes between bytes only, so no dash trails the last pair.
                        if ((i + 1) < bytes.Length)         // Not the last one.
                        {
                            physicalAddress += "-";
                        }
                    }
                    return physicalAddress;
                }
            }
            return "";
        }
    }

    public class EP_HN : ElementParser
    {
        public override String getPatternTag()
        {
            return "%HN%";
        }

        public override String getPatternValue()
        {
            return getComputerName();
        }

        public String getComputerName()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            // Reads the host name from the IP global properties, not from DNS.
            return properties.HostName;
        }
    }

    public class EP_WN : ElementParser
    {
        public override String getPatternTag()
        {
            return "%WN%";
        }

        public override String getPatternValue()
        {
            return getWindowsUserName();
        }

        public String getWindowsUserName()
        {
            return System.Environment.UserName;
        }   
    }

    public class EP_UN : ElementParser
    {
        public override String getPatternTag()
        {
            return "%UN%";
        }

        public override String getPatternValue()
        {
            // Returns the fixed text "DSAccount" rather than looking up an account name.
            return "DSAccount";
        }
    }

    public class EP_YYYY : ElementParser
    {
        public override String getPatternTag()
        {
            return "%YYYY%";
        }

        public override String getPatternValue()
        {
            // Values are the plain decimal number with no padding; this pattern holds for every
            // clock handler below.
            return "" + System.DateTime.Now.Year;
        }
    }

    public class EP_YY : ElementParser
    {
        public override String getPatternTag()
        {
            return "%YY%";
        }

        public override String getPatternValue()
        {
            // The last two digits, without padding: a year ending in 07 gives "7".
            return "" + (System.DateTime.Now.Year % 100);
        }
    }

    public class EP_yy : ElementParser
    {
        public override String getPatternTag()
        {
            return "%yy%";
        }

        public override String getPatternValue()
        {
            // Takes the year minus 1911, then its last two digits; a difference of 113 gives "13".
            return "" + ((System.DateTime.Now.Year - 1911) % 100);
        }
    }

    public class EP_yyy : ElementParser
    {
        public override String getPatternTag()
        {
            return "%yyy%";
        }

        public override String getPatternValue()
        {
            // Same difference, last three digits: 113 gives "113".
            return "" + ((System.DateTime.Now.Year - 1911) % 1000);
        }
    }

    public class EP_MM : ElementParser
    {
        public override String getPatternTag()
        {
            return "%MM%";
        }

        public override String getPatternValue()
        {
            // Month 1 to 12, so March gives "3", not "03".
            return "" + System.DateTime.Now.Month;
        }
    }

    public class EP_DD : ElementParser
    {
        public override String getPatternTag()
        {
            return "%DD%";
        }

        public override String getPatternValue()
        {
            return "" + System.DateTime.Now.Day;
        }
    }

    public class EP_HH : ElementParser
    {
        public override String getPatternTag()
        {
            return "%HH%";
        }

        public override String getPatternValue()
        {
            // Hour on the 24-hour clock, from 0 to 23.
            return "" + System.DateTime.Now.Hour;
        }   
    }

    public class EP_mm : ElementParser
    {
        public override String getPatternTag()
        {
            return "%mm%";
        }

        public override String getPatternValue()
        {
            return "" + System.DateTime.Now.Minute;
        }   

    }

    public class EP_SS : ElementParser
    {
        public override String getPatternTag()
        {
            return "%SS%";
        }

        public override String getPatternValue()
        {
            return "" + System.DateTime.Now.Second;
        }   
    }
}
