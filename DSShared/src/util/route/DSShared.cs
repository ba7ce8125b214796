/*
 * Collects Windows networking and process-coordination helpers. RouteUtil reads the IPv4 address
 * and forwarding tables through iphlpapi P/Invoke into managed rows and picks a route for an
 * address or host name. It adds or deletes single-host routes by running the route command through
 * cmd. ThreadPoolCtrl and ThreadRunBase limit concurrent worker threads with a semaphore and keep
 * an interlocked count that joinThread polls. SessionFileMgr answers per-session process
 * questions, either from files named ProcessName_SessionID_PID or, in its ProcessList variant,
 * from the live process list, and it asks a Windows service to start programs by writing request
 * files. SessionMutexUtil names mutexes after an executable plus a pid or session id, so that
 * other processes can test for them or wait on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using DSShared.com.lanmeno.dsclient.util.route;
using DSShared.com.lanmeno.dsclient.threadpool;

namespace DSShared.com.lanmeno.dsclient.util.route
{
    public class RouteUtil
    {
        /// <summary>
        /// Shared cache for getInstance. It stays null until the first getInstance call, and the
        /// public constructor can still make separate instances.
        /// </summary>
        public static RouteUtil thisInstance = null;

        public static String IPLongToReadString(uint addr)
        {
            // LAN/intranet ip address -> Primitive ip address
            return string.Format("{0}.{1}.{2}.{3}",
                 (addr) & 0xFF,
                 (addr >> 8) & 0xFF,
                 (addr >> 16) & 0xFF,
                 (addr >> 24) & 0xFF);
        }

        public static uint IPStringToLong(string str)
        {
            // String ip address(ex:"1.2.3.4") -> unt ip address
            string[] ipArr = str.Split('.');
            uint mult = 1;
            uint result = 0;
            for (int i = 0; i < ipArr.Length; i++)
            {
                result += uint.Parse(ipArr[i]) * mult;
                mult *= 256;
            }
            return result;
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on later
        /// calls.
        /// </summary>
        public static RouteUtil getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new RouteUtil();
            }
            return thisInstance;
        }

        public RouteUtil()
        {

        }

        /// <summary>
        /// IpAddr table to list
        /// </summary>
        public List<IpAddressRow> listIpAddressTable()
        {
            List<IpAddressRow> list = new List<IpAddressRow>();
            IntPtr buffer = IntPtr.Zero;
            int iBytes = 0;
            // This first call passes no buffer and only learns the needed byte count in iBytes.
            // Its return code is not checked, because it reports the buffer as too small.
            Route_NativeMethods.GetIpAddrTable(IntPtr.Zero, ref iBytes, false);
            // The unmanaged buffer is freed in the finally block, also when the second call fails
            // and Win32Exception is thrown.
            buffer = Marshal.AllocHGlobal(iBytes);
            try
            {
                // Get the actual data for real
                int ret_val = Route_NativeMethods.GetIpAddrTable(buffer, ref iBytes, false);
                // A nonzero result is a Win32 error code, and Win32Exception raises it with its
                // system message.
                if (ret_val != 0)
                {
                    throw new System.ComponentModel.Win32Exception(ret_val);
                }

                // The native table is a 32-bit entry count followed by packed rows. Each
                // MIB_IPADDRROW is five ints plus two ushorts, so 24 bytes, and row n starts at
                // buffer + 4 + 24*n; row 2, for example, starts at offset 52.
                int structSize = Marshal.SizeOf(typeof(Route_NativeMethods.MIB_IPADDRROW));
                int size = Marshal.ReadInt32(buffer);
                IntPtr usPtr = new IntPtr(buffer.ToInt64() + 4);

                for (int nItem = 0; nItem < size; nItem++)
                {
                    // PtrToStructure copies each row into a managed struct, so the returned list
                    // stays valid after the buffer is freed.
                    Route_NativeMethods.MIB_IPADDRROW mibEntry = (Route_NativeMethods.MIB_IPADDRROW)Marshal.PtrToStructure((IntPtr)(usPtr + nItem * structSize), typeof(Route_NativeMethods.MIB_IPADDRROW));
                    list.Add(new IpAddressRow(mibEntry));
                }
                return list;
            }

            finally
            {
                // Cleanup the raw memory buffer
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Read Route Table
        /// </summary>
        protected Route_NativeMethods.IPForwardTable readIPForwardTable(IntPtr tablePtr)
        {
            // Copies the 4-byte count and only the first row, because Table is declared with
            // SizeConst 1. The loop below rebuilds Table with every row.
            Route_NativeMethods.IPForwardTable table = (Route_NativeMethods.IPForwardTable)Marshal.PtrToStructure(tablePtr, typeof(Route_NativeMethods.IPForwardTable));
            Route_NativeMethods.IPFORWARDROW[] rows = new Route_NativeMethods.IPFORWARDROW[(int)table.Size];

            // Rows begin right after the count, since Marshal.SizeOf of a uint is 4. Each
            // IPFORWARDROW is fourteen uints, 56 bytes, so row i sits at tablePtr + 4 + 56*i.
            IntPtr rowPtr = new IntPtr(tablePtr.ToInt64() + Marshal.SizeOf(table.Size));
            for (int i = 0; i < table.Size; i++)
            {
                rows[i] = (Route_NativeMethods.IPFORWARDROW)Marshal.PtrToStructure(rowPtr, typeof(Route_NativeMethods.IPFORWARDROW));
                rowPtr = new IntPtr(rowPtr.ToInt64() + Marshal.SizeOf(typeof(Route_NativeMethods.IPFORWARDROW)));
            }

            // Once Table is replaced, the returned struct holds only managed copies and no longer
            // depends on tablePtr.
            table.Table = rows;
            return table;
        }

        /// <summary>
        /// List routing information.
        /// </summary>
        /// <returns></returns>
        public List<RouteRow> listRouteTable(List<IpAddressRow> ipAddrList)
        {
            List<RouteRow> list = new List<RouteRow>();
            IntPtr pIpForwardTable = IntPtr.Zero;
            int iBytes = 0;
            // With a zero pointer this call only fills iBytes with the needed size. Passing true
            // for bOrder asks Windows for a sorted table.
            Route_NativeMethods.GetIpForwardTable(pIpForwardTable, ref iBytes, true);
            pIpForwardTable = Marshal.AllocHGlobal(iBytes);
            // The second call fills the buffer sized by the first one. readIPForwardTable copies
            // everything out, which lets the buffer be freed on the next line.
            Route_NativeMethods.GetIpForwardTable(pIpForwardTable, ref iBytes, true);
            Route_NativeMethods.IPForwardTable table = readIPForwardTable(pIpForwardTable);
            Marshal.FreeHGlobal(pIpForwardTable);

            for (int i = 0; i < table.Table.Length; i++)
            {
                // Each native row becomes one RouteRow, built together with the supplied address
                // list, such as the one listIpAddressTable returns.
                RouteRow rr = new RouteRow(table.Table[i], ipAddrList);
                list.Add(rr);
            }
            // Sorting uses RouteRow's own comparison. Both lookup methods below scan this order
            // from the end, so the sort decides which matching row they pick.
            list.Sort();
            return list;
        }

        /// <summary>
        /// 常用:判斷此IP應該從哪一個Gateway出去
        /// </summary>      
        public RouteRow getConnectToIpWithRoute(string ip, List<RouteRow> routeTable)
        {
            // Walks from the last row to the first and returns the first row whose IncludesHost
            // accepts ip. Among several matching rows, the one sorted latest wins. Returns null
            // when no row matches or the list is empty.
            for (int i = routeTable.Count - 1; i >= 0; i--)
            {
                if (routeTable[i].IncludesHost(ip))
                {
                    return routeTable[i];
                }
            }
            return null;
        }

        public RouteRow getConnectToHostWithRoute(string hostName, List<RouteRow> routeTable)
        {
            // Name resolution runs first and can throw for an unknown host. The addresses are
            // tried in the order they are returned.
            IPAddress[] ips = Dns.GetHostAddresses(hostName);
            foreach (IPAddress ip in ips)
            {
                // Only IPv4 addresses are compared, since the rows come from the IPv4 forwarding
                // table.
                if (ip.AddressFamily != AddressFamily.InterNetwork)
                {
                    continue;
                }
                // Same backward scan as getConnectToIpWithRoute. The first resolved IPv4 address
                // that matches any row decides the result, and later addresses are not tried.
                for (int i = routeTable.Count - 1; i >= 0; i--)
                {
                    if (routeTable[i].IncludesHost(ip))
                    {
                        return routeTable[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 增加路由的規則
        /// </summary>
        public void addRouteRule_SingleIP(String targetIP, String gatewayIP)
        {
            IPAddress targetAddr;
            IPAddress gatewayAddr;
            // Both strings must parse as IP addresses. If either does not, the call does nothing
            // and reports nothing.
            if (!IPAddress.TryParse(targetIP, out targetAddr) || !IPAddress.TryParse(gatewayIP, out gatewayAddr))
            {
                return;
            }
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "cmd.exe";
            psi.Arguments = "/c route add " + targetAddr + " mask 255.255.255.255 " + gatewayAddr;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            // Process.Start returns as soon as cmd starts. The outcome and exit code of the route
            // command are not read, and changing the routing table needs sufficient rights.
            Process.Start(psi);
        }
        /// <summary>
        /// 刪除路由的規則
        /// </summary>
        public void deleteRouteRule_SingleIP(String targetIP)
        {
            IPAddress targetAddr;
            if (!IPAddress.TryParse(targetIP, out targetAddr))
            {
                return;
            }
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "cmd.exe";
            // Deletes by destination only, with no mask or gateway given. As with adding, the
            // command runs hidden and its result is not read.
            psi.Arguments = "/c route delete " + targetAddr;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            Process.Start(psi);
        }
    }

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa366071(v=vs.85).aspx
    /// </summary>
    public class Route_NativeMethods
    {
        /// <summary>
        /// Sequential layout makes field order and sizes match the native row: five 4-byte fields,
        /// then two 2-byte fields, 24 bytes in total. That is the stride listIpAddressTable steps
        /// by.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MIB_IPADDRROW
        {
            public int _address;
            public int _index;
            public int _mask;
            public int _broadcastAddress;
            public int _reassemblySize;
            public ushort _unused1;
            public ushort _type;
        };

        /// <summary>
        /// A row of the IP forwarding table.
        /// http://msdn.microsoft.com/en-ca/library/windows/desktop/aa365928(v=vs.85).aspx
        /// Typedef struct _MIB_IPFORWARDROW {
        ///    DWORD dwForwardDest;
        ///    DWORD dwForwardMask;
        ///    DWORD dwForwardPolicy;
        ///    DWORD dwForwardNextHop;
        ///    DWORD dwForwardIfIndex;
        ///    DWORD dwForwardType;
        ///    DWORD dwForwardProto;
        ///    DWORD dwForwardAge;
        ///    DWORD dwForwardNextHopAS;
        ///    DWORD dwForwardMetric1;
        ///    DWORD dwForwardMetric2;
        ///    DWORD dwForwardMetric3;
        ///    DWORD dwForwardMetric4;
        ///    DWORD dwForwardMetric5;
        /// } MIB_IPFORWARDROW, *PMIB_IPFORWARDROW;
        /// </summary>
        [ComVisible(false)]
        public struct IPFORWARDROW
        {
            internal uint dwForwardDest;
            internal uint dwForwardMask;
            internal uint dwForwardPolicy;
            internal uint dwForwardNextHop;
            internal uint dwForwardIfIndex;
            internal uint dwForwardType;
            internal uint dwForwardProto;
            internal uint dwForwardAge;
            internal uint dwForwardNextHopAS;
            internal uint dwForwardMetric1;
            internal uint dwForwardMetric2;
            internal uint dwForwardMetric3;
            internal uint dwForwardMetric4;
            internal uint dwForwardMetric5;
        }

        /// <summary>
        /// The IP forwarding table.
        /// typedef struct _MIB_IPFORWARDTABLE {
        ///   DWORD dwNumEntries;
        ///   MIB_IPFORWARDROW table[ANY_SIZE];
        /// } MIB_IPFORWARDTABLE, *PMIB_IPFORWARDTABLE;
        /// </summary>
        [ComVisible(false)]
        public struct IPForwardTable
        {
            /// <summary>
            /// Holds the native entry count. readIPForwardTable uses it as the row count, and its
            /// 4-byte size as the offset to the first row.
            /// </summary>
            public uint Size;

            /// <summary>
            /// SizeConst 1 gives the marshaller a fixed size for a native array of any length.
            /// readIPForwardTable replaces this one-row array with all rows.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public IPFORWARDROW[] Table;
        }

        /// <summary>
        /// 
        /// http://msdn.microsoft.com/en-ca/library/windows/desktop/aa365928(v=vs.85).aspx
        /// 
        /// </summary>
        /// <returns></returns>
        [DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int GetIpForwardTable(IntPtr pIpForwardTable, ref int pdwSize, bool bOrder);

        /// <summary>
        /// http://msdn.microsoft.com/en-ca/library/windows/desktop/aa365919(v=vs.85).aspx
        /// </summary>
        [DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int CreateIpForwardEntry(IntPtr pRoute);

        /// <summary>
        ///  http://msdn.microsoft.com/en-ca/library/windows/desktop/aa366071(v=vs.85).aspx
        /// </summary>
        /// <param name="pIpAddrTable"></param>
        /// <param name="pdwSize"></param>
        /// <param name="bOrder"></param>
        /// <returns></returns>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        public static extern int GetIpAddrTable(IntPtr pIpAddrTable, ref int pdwSize, bool bOrder);   
    }
}

namespace DSShared.com.lanmeno.dsclient.threadpool
{
    /// <summary>
    /// Limits how many threads made through it run at once by using a semaphore. It also counts
    /// them in workThread, so joinThread can wait until all of them are released.
    /// </summary>
    public class ThreadPoolCtrl
    {
        private Semaphore _pool;
        /// <summary>
        /// Number of threads taken by createThread and not yet released. It is changed only through
        /// Interlocked and is read by joinThread.
        /// </summary>
        public int workThread;

        public ThreadPoolCtrl()
        {
            // Ten slots, all of them free at the start.
            _pool = new Semaphore(10, 10);
            this.workThread = 0;
        }

        public ThreadPoolCtrl(int poolSize)
        {
            // Free slots at the start are capped at ten, while the maximum is poolSize. Example:
            // poolSize 4 gives 4 free of 4, and poolSize 20 gives 10 free of 20, so at most 10
            // threads run together. A poolSize of 0 or less makes the Semaphore constructor throw.
            int i = Math.Min(10, poolSize);
            _pool = new Semaphore(i, poolSize);
            this.workThread = 0;
        }

        public Thread createThread(ThreadStart ts)
        {
            // Blocks the calling thread until a slot is free. The returned thread is not started:
            // the caller must start it and later call releaseThread exactly once for it.
            _pool.WaitOne();
            // workThread is changed atomically, so concurrent creators and releasers keep the
            // count exact.
            Interlocked.Increment(ref this.workThread);
            return (new Thread(ts));
        }

        public void releaseThread()
        {
            // Gives back a slot, then lowers the count. A release beyond the semaphore's maximum
            // throws SemaphoreFullException before the count changes.
            _pool.Release();
            Interlocked.Decrement(ref this.workThread);
        }

        public void joinThread()
        {
            // Polls every 100 ms until every created thread has been released. It does not return
            // while any slot is held, and it does not stop new threads from being created in the
            // meantime.
            while (this.workThread>0)
                Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Pairs a unit of work with a ThreadPoolCtrl. start takes a slot and runs run() on a new
    /// thread, and pool_run gives the slot back after run() returns.
    /// </summary>
    public abstract class ThreadRunBase
    {
        ThreadPoolCtrl poolCtrl;
        public abstract void run();

        public ThreadRunBase(ThreadPoolCtrl p)
        {
            poolCtrl = p;
        }

        public void start()
        {
            // The slot is taken on the caller's thread, so start itself blocks while the pool is
            // full.
            poolCtrl.createThread(new ThreadStart(pool_run)).Start();
        }

        public void pool_run()
        {
            // releaseThread follows run() without a finally, so run() should handle its own
            // exceptions. One that escapes leaves the slot and the workThread count held, and
            // joinThread keeps waiting.
            run();
            poolCtrl.releaseThread();
        }
    }
}

namespace DSShared.com.lanmeno.dsclient.session
{
    /// <summary>
    /// Plain serializable field holders. [Serializable] lets the runtime serializers save and
    /// restore their public fields as they are.
    /// </summary>
    [Serializable]
    public class DSSessionObj
    {
        public String ui_language;
        public int ui_mode;
    }

    /// <summary>
    /// Connection settings held as public fields: server address and port, a status value, a web
    /// path and a slave-server flag.
    /// </summary>
    [Serializable]
    public class NetCtrl_SO
    {
        public String serverIP;
        public int serverPort;
        public int connectStat;
        public String webPath;
        public bool isSlaveServer;
    }

    /// <summary>
    /// Sign-in values, plus two flags that record whether the name and the password are saved.
    /// </summary>
    [Serializable]
    public class OnlineAccountMC_SO
    {
        public String username;
        public String userpassword;
        public bool isSaveName;
        public bool isSavePassword;
    }

    [Serializable]
    public class OnlineHostMC_SO
    {
        public String hostName;
        public String macAddress;
    }
}

namespace DSShared.com.lanmeno.dsclient.sessionfile
{
    /**
     * Agent File Name Format
     *  ProcessName_SessionID_PID
     *  
     * Example
     *  NOTIFYICON_0_4903                                               
     */

    public class ProcessFile
    {
        /// <summary>
        /// The name as given or as built. It is kept even when parsing fails.
        /// </summary>
        public string filename = null;
        public string processName = null;
        /// <summary>
        /// The values -1 and null mark parts that were not parsed. The list methods below drop
        /// entries whose sid is still -1.
        /// </summary>
        public int sid = -1;
        public int pid = -1;

        public ProcessFile(string name)
        {
            filename = name;
            try
            {
                // Parses from the right, so the process name itself may contain underscores. Trace
                // for "NOTIFYICON_0_4903": the last '_' is at 12, giving pid 4903; searching left
                // from 11 finds '_' at 10, giving sid "0" and processName "NOTIFYICON".
                // "MY_APP_1_22" parses to MY_APP, 1 and 22.
                int pos = filename.LastIndexOf('_', filename.Length - 1);
                if (pos == -1)
                {
                    // With no underscore, all three parts stay unset.
                    return;
                }
                pid = Convert.ToInt32(filename.Substring(pos + 1, filename.Length - (pos + 1)));
                // Steps to the left of the underscore just found, so the next search finds the one
                // before it.
                pos--;
                int pos2 = filename.LastIndexOf('_', pos);
                if (pos2 == -1)
                {
                    // With only one underscore, pid is set but sid and processName stay unset, so
                    // the list methods skip the entry.
                    return;
                }
                sid = Convert.ToInt32(filename.Substring(pos2 + 1, (pos + 1) - (pos2 + 1)));
                processName = filename.Substring(0, pos2);
            }
            catch (Exception ex)
            {
                // Any parse failure, such as "APP_x_12" or a name ending in '_', is logged and
                // resets every parsed part, so a half-parsed entry is never kept.
                util.Logger.getInstance().logException(ex);
                processName = null;
                sid = -1;
                pid = -1;
            }
        }

        public ProcessFile(Process p)
        {
            // Builds the same ProcessName_SessionID_PID form that the string constructor parses,
            // using the name that getProcessNameExe returns.
            processName = util.GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
            sid = p.SessionId;
            pid = p.Id;
            filename = processName + "_" + sid + "_" + pid;
        }
    }

    /// <summary>
    /// Variant that answers every query from Process.GetProcesses instead of session files. It
    /// starts programs directly rather than through request files.
    /// </summary>
    public class SessionFileMgr_ProcessList : SessionFileMgr
    {
        public SessionFileMgr_ProcessList(int mode)
            : base(mode)
        {
        }

        /// <summary>
        /// The base constructor's virtual initMgr call lands here, so this variant skips
        /// util.Global.createSelfProcessNameToSession.
        /// </summary>
        public override void initMgr()
        {
            
        }

        public override bool checkHasProcessBySession(String processName)
        {
            return util.GUtilCtrl.getInstance().checkHasOtherProcessBySession(processName);
        }

        public override bool checkHasCysatoProcessBySession(String processName, bool isX64)
        {
            // Looks for processes in the caller's session, other than the caller itself, whose
            // name equals processName when both are upper-cased. With isX64 true any such process
            // counts; otherwise it must also pass util.Global.checkCysatoFileVersionInfo. Returns
            // false when none qualifies.
            int sid = Process.GetCurrentProcess().SessionId;
            int mypid = Process.GetCurrentProcess().Id;
            Process[] procArry = Process.GetProcesses();
            for (int i = 0; i < procArry.Length; i++)
            {
                Process proc = procArry[i];
                String procName = util.GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);
                if (sid == proc.SessionId && proc.Id != mypid && procName.ToUpper() == processName.ToUpper())
                {
                    if (isX64)
                    {
                        return true;
                    }
                    else
                    {
                        if (util.Global.checkCysatoFileVersionInfo(proc))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override string getProcessNameByPID(int pid)
        {
            // GetProcessById throws for a missing pid; that case returns null.
            Process proc = null;
            try
            {
                proc = System.Diagnostics.Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                return null;
            }
            if (proc == null)
            {
                return null;
            }
            return util.GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);
        }

        public override List<ProcessFile> listSessionFile(int sessionID)
        {
            List<ProcessFile> list = new List<ProcessFile>();
            // Any exception while walking the processes is logged, and the entries gathered so far
            // are returned, so the list may be partial.
            try
            {
                Process[] procArry = Process.GetProcesses();
                for (int i = 0; i < procArry.Length; i++)
                {
                    Process proc = procArry[i];
                    if (proc.SessionId == sessionID)
                    {
                        ProcessFile procFile = new ProcessFile(proc);
                        list.Add(procFile);
                    }
                }
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
            return list;
        }

        public override List<ProcessFile> listSessionFile()
        {
            var list = new List<ProcessFile>();
            // Same rule for partial results on error as the session overload, but without the
            // session filter.
            try
            {
                Process[] procArry = Process.GetProcesses();
                for (int i = 0; i < procArry.Length; i++)
                {
                    Process proc = procArry[i];
                    ProcessFile procFile = new ProcessFile(proc);
                    list.Add(procFile);
                }
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
            return list;
        }

        public override void startProcess(string processName, String arguments)
        {
            // Starts the program directly in the caller's own session and user context, with
            // processName given as the file to run. Nothing is written for the service.
            ProcessStartInfo start = new ProcessStartInfo(processName);
            start.Arguments = arguments;   //參數
            Process.Start(start);
        }

        public override void startProcess(string processName, string exe_fullPath, String arguments)
        {
            // processName is not used here; only the full path and the arguments are.
            ProcessStartInfo start = new ProcessStartInfo(exe_fullPath);
            start.Arguments = arguments;   //參數
            Process.Start(start);
        }
    }

    /// <summary>
    /// 讀取filemapping中的Session Info.
    /// 該mapping存放了目前這個session中所包含的processname/pid與session id
    /// </summary>
    public class SessionFileMgr
    {
        /// <summary>
        /// Cached instance returned by getInstance. It is replaced whenever a call asks for a
        /// different ui_mode.
        /// </summary>
        public static SessionFileMgr thisInstance = null;
        public int ui_mode;

        /// <summary>
        /// Reuses the cached manager only while ui_mode matches. A different mode builds a new
        /// manager through the factory and replaces the cache, so switching modes back and forth
        /// rebuilds it each time and runs initMgr again.
        /// </summary>
        public static SessionFileMgr getInstance(int ui_mode)
        {
            if (thisInstance == null)
            {
                thisInstance = factorySessionFileMgr(ui_mode);
            }
            else
            {
                if (thisInstance.ui_mode != ui_mode)
                {
                    thisInstance = factorySessionFileMgr(ui_mode);
                }
            }
            return thisInstance;
        }

        private static SessionFileMgr factorySessionFileMgr(int ui_mode)
        {
            // UIMode_Current and UIMode_Adp get the process-list variant. Every other mode gets
            // this file-based class.
            if (ui_mode == util.Global.UIMode_Current || ui_mode == util.Global.UIMode_Adp)
            {
                return new SessionFileMgr_ProcessList(ui_mode);
            }
            else
            {
                return new SessionFileMgr(ui_mode);
            }
        }

        public SessionFileMgr(int mode)
        {
            this.ui_mode = mode;
            // A virtual call from the constructor: for SessionFileMgr_ProcessList its override
            // runs here, before the subclass constructor body.
            initMgr();
        }

        #region virtual 可由子類別做差異化...

        public virtual void initMgr()
        {
            // The file-based queries below read the directory that
            // util.Global.getWorkingSessionFile("") returns.
            util.Global.createSelfProcessNameToSession();
        }
        /// <summary>
        /// 檢查是否存在相同指定的Process Name於同一個Session
        /// </summary>
        public virtual bool checkHasProcessBySession(string processName)
        {
            try
            {
                int sid = Process.GetCurrentProcess().SessionId;
                // Looks for files named ProcessName_SessionID_PID. For example, NOTIFYICON in
                // session 1 gives the pattern "NOTIFYICON_1_*". One match is enough for true, and
                // any exception, such as a missing directory, gives false.
                string[] dirs = Directory.GetFiles(util.Global.getWorkingSessionFile(""), processName + "_" + sid + "_*");
                if (dirs == null)
                {
                    return false;
                }
                if (dirs.Length == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 檢查是否存在相同指定的Wnj Process Name於同一個Session
        /// </summary>
        public virtual bool checkHasCysatoProcessBySession(String processName, bool isX64)
        {
            try
            {
                int sid = Process.GetCurrentProcess().SessionId;
                string[] files = Directory.GetFiles(util.Global.getWorkingSessionFile(""), processName + "_" + sid + "_*");
                if (files == null)
                {
                    return false;
                }
                if (files.Length == 0)
                {
                    return false;
                }

                foreach (String f in files)
                {
                    // Splits the full path on '_' and takes the last piece as the pid, so
                    // underscores earlier in the path or the name do not matter. A non-numeric
                    // last piece throws to the outer catch, and the whole check returns false.
                    string[] fp = f.Split("_".ToCharArray());
                    int pid = Convert.ToInt32(fp[fp.Length - 1]);
                    // When a pid no longer runs, GetProcessById throws. The empty catch moves on
                    // to the next file, so files for ended processes are skipped.
                    try
                    {
                        Process procInf = Process.GetProcessById(pid);
                        if (procInf != null)
                        {
                            if (util.Global.checkCysatoFileVersionInfo(procInf))
                            {
                                return true;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 檢查pid是否存在於session
        /// </summary>
        public virtual string getProcessNameByPID(int pid)
        {
            try
            {
                int sid = Process.GetCurrentProcess().SessionId;
                // For session 0 and pid 4903 the pattern is "*_0_4903", which finds
                // NOTIFYICON_0_4903. Exactly one match is required; zero or several matches give
                // null.
                string[] dirs = Directory.GetFiles(util.Global.getWorkingSessionFile(""), "*" + "_" + sid + "_" + pid);
                if (dirs == null)
                {
                    return null;
                }
                if (dirs.Length == 0)
                {
                    return null;
                }
                if (dirs.Length != 1)
                {
                    return null;
                }
                FileInfo file = new FileInfo(dirs[0]);
                // FileInfo.Name drops the directory, so ProcessFile parses only the file name. If
                // that name fails to parse, processName is null and so is the result.
                ProcessFile procFile = new ProcessFile(file.Name);
                return procFile.processName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 讀取該session中所存在的process的所有資訊
        /// </summary>
        public virtual List<ProcessFile> listSessionFile(int sessionID)
        {
            List<ProcessFile> list = new List<ProcessFile>();
            try
            {
                // Reads only the names that contain _sessionID_ and drops any whose session id
                // does not parse. An exception is logged, and the entries read so far are
                // returned.
                string[] dirs = Directory.GetFiles(util.Global.getWorkingSessionFile(""), "*" + "_" + sessionID + "_*");
                foreach (string f in dirs)
                {
                    FileInfo file = new FileInfo(f);
                    ProcessFile procFile = new ProcessFile(file.Name);
                    if (procFile.sid != -1)
                        list.Add(procFile);
                }
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
            return list;
        }
        /// <summary>
        /// 讀取該session中所存在的process的所有資訊
        /// </summary>
        public virtual List<ProcessFile> listSessionFile()
        {
            var list = new List<ProcessFile>();
            try
            {
                // Reads every file in the directory, across all sessions, and keeps only the names
                // that parse with a session id.
                string[] dirs = Directory.GetFiles(util.Global.getWorkingSessionFile(""));
                foreach (string f in dirs)
                {
                    FileInfo file = new FileInfo(f);
                    ProcessFile procFile = new ProcessFile(file.Name);
                    if (procFile.sid != -1)
                        list.Add(procFile);
                }
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
            return list;
        }

        /// <summary>
        /// 啟動指定程式
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="arguments"></param>
        public virtual void startProcess(String processName, String arguments)
        {
            // The executable path comes from util.Global.getWorkingDirFile(processName), and the
            // request then goes through the three-argument overload.
            startProcess(processName, util.Global.getWorkingDirFile(processName), arguments);
        }

        /// <summary>
        /// 啟動指定程式
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="arguments"></param>
        public virtual void startProcess(String processName, String exe_fullPath, String arguments)
        {
            Process currentProcess = Process.GetCurrentProcess();
            // The request name is processName plus the caller's session id, for example
            // NOTIFYICON_1. All three start methods share this name, so a process name and session
            // have at most one request file at a time.
            String tmpName = util.Global.getWorkingAgentFile(processName + "_" + currentProcess.SessionId);

            // If a .create request already exists, it is left as it is and only the service
            // notification is repeated.
            if (File.Exists(tmpName + ".create"))
            {
                this.notifyDSUpdateService_CreateProcess();
                return;
            }

            String initName = tmpName + ".init";

            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(initName, FileMode.Create);
                sw = new StreamWriter(fs);
                sw.WriteLine(exe_fullPath);
                sw.WriteLine(arguments);
                sw.Flush();
            }
            catch (Exception ex)
            {
                // On a write error the request is dropped: the error is logged, the .init file is
                // deleted and the service is not notified.
                util.Logger.getInstance().logException(ex);
                File.Delete(initName);
                return;
            }
            finally
            {
                // Each close has its own try, because sw or fs is still null when its constructor
                // failed.
                try
                {
                    sw.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    fs.Close();
                }
                catch (Exception)
                {
                }
            }
            // Content is written and closed under the .init name before the rename, so a .create
            // file never exists with partial content. The service is notified only after the
            // rename.
            File.Move(initName, tmpName + ".create");
            this.notifyDSUpdateService_CreateProcess();
        }

        /// <summary>
        /// 啟動指定程式
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="arguments"></param>
        public virtual void startProcessWithProcToken(String procToken, String processName, String exe_fullPath, String arguments)
        {
            Process currentProcess = Process.GetCurrentProcess();
            String tmpName = util.Global.getWorkingAgentFile(processName + "_" + currentProcess.SessionId);

            if (File.Exists(tmpName + ".create"))
            {
                this.notifyDSUpdateService_CreateProcess();
                return;
            }

            String initName = tmpName + ".init";

            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(initName, FileMode.Create);
                sw = new StreamWriter(fs);
                sw.WriteLine(exe_fullPath);
                sw.WriteLine(arguments);
                sw.WriteLine("CreateWithProcess");
                sw.WriteLine(procToken);
                sw.Flush();
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
                File.Delete(initName);
                return;
            }
            finally
            {
                try
                {
                    sw.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    fs.Close();
                }
                catch (Exception)
                {
                }
            }
            File.Move(initName, tmpName + ".create");
            this.notifyDSUpdateService_CreateProcess();
        }

        /// <summary>
        /// 啟動指定程式
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="arguments"></param>
        public virtual void startProcessWithPID(int pid, String processName, String exe_fullPath, String arguments)
        {
            Process currentProcess = Process.GetCurrentProcess();
            String tmpName = util.Global.getWorkingAgentFile(processName + "_" + currentProcess.SessionId);

            if (File.Exists(tmpName + ".create"))
            {
                this.notifyDSUpdateService_CreateProcess();
                return;
            }

            String initName = tmpName + ".init";

            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(initName, FileMode.Create);
                sw = new StreamWriter(fs);
                sw.WriteLine(exe_fullPath);
                sw.WriteLine(arguments);
                sw.WriteLine("CreateWithPID");
                sw.WriteLine("" + pid);
                
                sw.Flush();
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
                File.Delete(initName);
                return;
            }
            finally
            {
                try
                {
                    sw.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    fs.Close();
                }
                catch (Exception)
                {
                }
            }
            File.Move(initName, tmpName + ".create");
            this.notifyDSUpdateService_CreateProcess();
        }

        /// <summary>
        /// 啟動 Request Create Session Agent 服務
        /// </summary>

        protected void notifyDSUpdateService_CreateProcess()
        {
            try
            {
                // Sends custom control code 150 to the service named here through
                // ServiceController. Failures, such as a missing service or lacking rights, are
                // only logged, and any request file stays in place.
                System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("DS Update Service 1.0");
                sc.ExecuteCommand(150);
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
        }

        #endregion
    }

    /// <summary>
    ///  Session Mutex(使用該Session號碼建立Mutex作極簡單的Session管理)
    /// </summary>
    public class SessionMutexUtil
    {
        /// <summary>
        /// Set once by the static constructor from the current process: its id, session and names.
        /// </summary>
        public static int pid = -1;
        public static int sid = -1;
        public static String processName = null;
        public static String processNameExe = null;
        private static SessionMutexUtil thisInstance = null;
        private const String Global_BelroVio_DSUI_MutexName = "Global\\BelroVio_DSUI";
        private static Mutex Global_BelroVio_DSUI_Mutex = null;
        public static Mutex Global_Self_Mutex = null;
        public static Mutex Global_Self_Session_Mutex = null;

        public static SessionMutexUtil getInstance()
        {
            return thisInstance;
        }

        static SessionMutexUtil()
        {
            // Runs once before the class is first used. processNameExe comes from
            // GUtilCtrl.getProcessNameExe.
            thisInstance = new SessionMutexUtil();
            Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            pid = currentProcess.Id;
            sid = currentProcess.SessionId;
            processName = currentProcess.ProcessName;
            processNameExe = util.GUtilCtrl.getInstance().getProcessNameExe(processName);
        }
        /// <summary>
        /// create mutex.
        /// </summary>
        /// <param name="mutexName"></param>
        public Mutex createGlobalMutex(String mutexName)
        {
            try
            {
                bool createNew = false;
                // The ACL grants the world SID (Everyone) full control, so processes under other
                // accounts and in other sessions can open the mutex.
                MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity mSec = new MutexSecurity();
                // add the rule
                mSec.AddAccessRule(rule);
                // initiallyOwned is true, so a mutex created here is owned by the calling thread.
                // If the name already existed, createNew is false and null is returned, so only
                // the first creator gets a Mutex. Any exception, such as access denied, is logged
                // and also gives null.
                Mutex result = new Mutex(true, mutexName, out createNew, mSec);
                if (createNew == false)
                {
                    return null;
                }
                return result;
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps and results as createGlobalMutex. The namespace comes only from the name
        /// passed in, and the callers below pass Global\ names.
        /// </summary>
        public Mutex createLocalMutex(String mutexName)
        {
            try
            {
                bool createNew = false;
                MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity mSec = new MutexSecurity();
                // add the rule
                mSec.AddAccessRule(rule);
                Mutex result = new Mutex(true, mutexName, out createNew, mSec);
                if (createNew == false)
                {
                    return null;
                }
                return result;
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
                return null;
            }
        }

        public bool check_Global_DSUI_Mutex()
        {
            // This succeeds only for the first process machine-wide to create
            // "Global\BelroVio_DSUI". Later callers get false, which makes it a single-instance
            // check across all sessions.
            Global_BelroVio_DSUI_Mutex = createGlobalMutex(Global_BelroVio_DSUI_MutexName);
            // The static field keeps the Mutex handle open for as long as the process runs. A null
            // means the name already existed or creation failed, and both read as false.
            if (Global_BelroVio_DSUI_Mutex == null)
            {
                return false;
            }
            return true;
        }

        public void createGlobalSelfMutex()
        {
            Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            String pname = util.GUtilCtrl.getInstance().getProcessNameExe(currentProcess.ProcessName);
            // Per-process name: executable NOTIFYICON with pid 4903 gives
            // Global\DS_NOTIFYICON_4903. checkProcessMutex rebuilds this name to test for it, and
            // the static field keeps the handle open.
            String MutexName = "Global\\DS_" + pname.ToUpper() + "_" + currentProcess.Id;
            Global_Self_Mutex = createLocalMutex(MutexName);
            // Under Mono the name is also registered with MonoSessionMutex, and the check and wait
            // methods below go through MonoSessionMutex instead of named mutexes.
            if (MonoSessionMutex.IsMono)
                MonoSessionMutex.hold(MutexName);
        }

        public void createGlobalSelfSessionMutex()
        {
            Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            String pname = util.GUtilCtrl.getInstance().getProcessNameExe(currentProcess.ProcessName);
            // Per-session name: Global\DS_NOTIFYICON_S1 for session 1. A second process of the
            // same executable in that session gets null, because the name already exists.
            String MutexName = "Global\\DS_" + pname.ToUpper() + "_S" + currentProcess.SessionId;
            Global_Self_Session_Mutex = createLocalMutex(MutexName);
            if (MonoSessionMutex.IsMono)
                MonoSessionMutex.hold(MutexName);
        }

        public bool checkProcessMutex(string processNameExe, int pid)
        {
            DateTime st = DateTime.Now;
            try
            {
                if (MonoSessionMutex.IsMono)
                    return MonoSessionMutex.isHeld("Global\\DS_" + processNameExe.ToUpper() + "_" + pid);
                // OpenExisting throws when no mutex has the name or when access is refused, and
                // the catch turns both into false. A mutex that is found is closed at once, so
                // only its existence is tested.
                Mutex mt = Mutex.OpenExisting("Global\\DS_" + processNameExe.ToUpper() + "_" + pid);
                if (mt == null)
                {
                    return false;
                }
                mt.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The finally block runs on every return path and logs any check that took more
                // than 1000 ms.
                TimeSpan span = DateTime.Now - st;
                if (span.TotalMilliseconds > 1000)
                {
                    util.Logger.getInstance().logMsg("[注意] Check Process Mutex 大於 1000 ms.(" + processNameExe + "/" + pid + ")(cost:" + span.TotalMilliseconds + " ms)");
                }
            }
        }

        public bool checkProcessMutex(Process proc)
        {
            String processNameExe = util.GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);
            int pid = proc.Id;
            return this.checkProcessMutex(processNameExe, pid);
        }

        public bool checkProcessSessionMutex(string processNameExe, int sid)
        {
            DateTime st = DateTime.Now;
            try
            {
                if (MonoSessionMutex.IsMono)
                    return MonoSessionMutex.isHeld("Global\\DS_" + processNameExe.ToUpper() + "_S" + sid);
                // Same existence test as checkProcessMutex, but on the _S session-id name.
                Mutex mt = Mutex.OpenExisting("Global\\DS_" + processNameExe.ToUpper() + "_S" + sid);
                if (mt == null)
                {
                    return false;
                }
                mt.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                TimeSpan span = DateTime.Now - st;
                if (span.TotalMilliseconds > 1000)
                {
                    util.Logger.getInstance().logMsg("[注意] Check Process Session Mutex 大於 1000 ms.(" + processNameExe + "/" + sid + ")(cost:" + span.TotalMilliseconds + " ms)");
                }
            }
        }

        public int waitforProcessSessionMutex(string processNameExe, int sid, int dwMilliseconds)
        {
            if (MonoSessionMutex.IsMono)
                return MonoSessionMutex.waitFor("Global\\DS_" + processNameExe.ToUpper() + "_S" + sid, dwMilliseconds);
            // OpenExisting throws when no such mutex exists; a missing session mutex returns 0.
            Mutex mt = null;
            try
            {
                mt = Mutex.OpenExisting("Global\\DS_" + processNameExe.ToUpper() + "_S" + sid);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return 0;
            }
            if (mt == null)
            {
                return 0;
            }
            try
            {
                bool isGetMt = false;
                try
                {
                    // Waits up to dwMilliseconds; Timeout.Infinite (-1) waits without limit. The
                    // result is 0 when the mutex is absent or was acquired in time, and 1 when the
                    // wait timed out or threw. An abandoned mutex raises AbandonedMutexException
                    // and so also gives 1.
                    isGetMt = mt.WaitOne(dwMilliseconds);
                }
                catch (Exception)
                {
                    isGetMt = false;
                }
                if (isGetMt)
                {
                    return 0;
                }
                return 1;
            }
            finally
            {
                try
                {
                    // Releases the mutex in case the wait acquired it. When it was not acquired,
                    // ReleaseMutex throws and the empty catch ignores it. The handle is closed in
                    // either case.
                    mt.ReleaseMutex();
                }
                catch (Exception)
                {
                }
                try
                {
                    mt.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public bool checkProcessSessionMutex(Process proc)
        {
            String processNameExe = util.GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);
            int sid = proc.SessionId;
            return this.checkProcessSessionMutex(processNameExe, sid);
        }
    }
}


namespace DSShared.com.lanmeno.dsclient.remote
{
    /// <summary>
    /// Serializable set of on/off switches stored as public fields. They are all false by default
    /// and carry no behavior of their own.
    /// </summary>
    [Serializable]
    public class DSAgentTSFlag
    {
        public bool load_DSLoader;
        public bool load_DSCore;
        public bool load_DSHook;
        public bool flag_EnableGlobalHook;
        public bool flag_AutoSyncPolicy;
        public bool hook_SocketDebug;
        public bool hook_DebugTrigger;
        public bool hook_DebugClipboard;
        public bool hook_DebugNotify;
        public bool hook_DisableMenuCheck;
        public bool watermark_AgentEnableSW;
        public bool monitor_Enable;
        public bool log_Enable;
        public bool log_Debug;
        public bool socket_Debug;
    }
}
