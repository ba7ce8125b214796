using System;
using System.Collections.Generic;
using System.Net;

namespace DSShared.com.lanmeno.dsclient.util.route
{
    /// <summary>
    /// One row of the IP address table: an address of this machine and its interface.
    /// </summary>
    public class IpAddressRow
    {
        public uint address;
        public uint mask;
        public int index;

        public IpAddressRow(Route_NativeMethods.MIB_IPADDRROW row)
        {
            this.address = (uint)row._address;
            this.mask = (uint)row._mask;
            this.index = row._index;
        }
    }

    /// <summary>
    /// One row of the IP forwarding table, with the address of the interface it leaves by.
    /// Sorted, the broader routes come first and the more specific (then cheaper) ones last.
    /// </summary>
    public class RouteRow : IComparable
    {
        public uint destination;
        public uint mask;
        public uint gateway;
        public uint interfaceIndex;
        public uint metric;
        public IpAddressRow interfaceAddress;

        public RouteRow(Route_NativeMethods.IPFORWARDROW row, List<IpAddressRow> ipAddrList)
        {
            this.destination = row.dwForwardDest;
            this.mask = row.dwForwardMask;
            this.gateway = row.dwForwardNextHop;
            this.interfaceIndex = row.dwForwardIfIndex;
            this.metric = row.dwForwardMetric1;
            if (ipAddrList != null)
            {
                foreach (IpAddressRow addr in ipAddrList)
                {
                    if ((uint)addr.index == this.interfaceIndex)
                    {
                        this.interfaceAddress = addr;
                        break;
                    }
                }
            }
        }

        protected static int maskBits(uint mask)
        {
            int bits = 0;
            for (; mask != 0; mask >>= 1)
                bits += (int)(mask & 1);
            return bits;
        }

        public int CompareTo(object obj)
        {
            RouteRow other = (RouteRow)obj;
            int c = maskBits(this.mask).CompareTo(maskBits(other.mask));
            if (c != 0)
                return c;
            // the lower metric is preferred, so it sorts later
            return other.metric.CompareTo(this.metric);
        }

        public bool IncludesHost(string host)
        {
            return IncludesHost(IPAddress.Parse(host));
        }

        public bool IncludesHost(IPAddress host)
        {
            // the table's addresses are in network byte order, read as a little-endian uint
            uint addr = BitConverter.ToUInt32(host.GetAddressBytes(), 0);
            return (addr & this.mask) == (this.destination & this.mask);
        }
    }
}
