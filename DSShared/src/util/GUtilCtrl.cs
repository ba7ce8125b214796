using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// The client's general helpers: the program and per-user folders, the host's names and
    /// addresses, wildcard and regular-expression matching, file hashes and the C and Java time
    /// values that the server and the licence files use.
    /// </summary>
    public class GUtilCtrl
    {
        public static GUtilCtrl thisInstance = null;
        public static GUtilCtrl getInstance()
        {
            if (thisInstance == null)
                thisInstance = new GUtilCtrl();
            return thisInstance;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        private const uint SPI_SETDRAGFULLWINDOWS = 0x0025;
        private const uint SPIF_SENDCHANGE = 0x0002;

        private static readonly DateTime CTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public GUtilCtrl()
        {
        }

        #region folders
        /// <summary>
        /// The program folder: where DSShared.dll and the client's programs are installed.
        /// </summary>
        protected String getInstallPath()
        {
            return Path.GetDirectoryName(Assembly.GetAssembly(typeof(GUtilCtrl)).Location);
        }

        public String getBelroVioPath(String filename)
        {
            return Path.Combine(getInstallPath(), filename);
        }

        public String getProgramPath(String filename)
        {
            return Path.Combine(getInstallPath(), filename);
        }

        /// <summary>
        /// The company folder that holds the product folders (ds, adp\bin): the parent of the
        /// program folder.
        /// </summary>
        public String getLanmenoPath(String filename)
        {
            return Path.Combine(Path.GetDirectoryName(getInstallPath()), filename);
        }

        /// <summary>
        /// The machine's client settings, kept in the program folder's .config folder.
        /// </summary>
        public String getConfigPath(String filename)
        {
            return Path.Combine(Path.Combine(getInstallPath(), ".config"), filename);
        }

        /// <summary>
        /// The current user's client folder, under the user's application data.
        /// </summary>
        public String getUserPath(String filename)
        {
            String dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lanmeno"), "DS");
            return Path.Combine(dir, filename);
        }

        public String getUserSettingPath(String filename)
        {
            return Path.Combine(getUserPath("Setting"), filename);
        }

        public String getUserLogPath(String filename)
        {
            return Path.Combine(getUserPath("Log"), filename);
        }

        public String getUserCmdPath(String filename)
        {
            return Path.Combine(getUserPath("Cmd"), filename);
        }

        public String getUserTmpPath(String filename)
        {
            return Path.Combine(getUserPath("Tmp"), filename);
        }

        /// <summary>
        /// Gives Everyone full control of the folder, inherited by its files and sub-folders.
        /// </summary>
        public void addEveryOneFullControlToDir(String path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            DirectorySecurity security = dirInfo.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            dirInfo.SetAccessControl(security);
        }
        #endregion

        #region process
        /// <summary>
        /// Process.ProcessName has no extension: "DSUI" gives "DSUI.exe".
        /// </summary>
        public String getProcessNameExe(String processName)
        {
            if (processName.ToLower().EndsWith(".exe"))
                return processName;
            return processName + ".exe";
        }

        /// <summary>
        /// True when another process of that name (with ".exe") runs in the caller's session.
        /// </summary>
        public bool checkHasOtherProcessBySession(String processName)
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process proc in Process.GetProcesses())
            {
                try
                {
                    if (proc.Id != current.Id && proc.SessionId == current.SessionId
                        && getProcessNameExe(proc.ProcessName).ToUpper() == processName.ToUpper())
                        return true;
                }
                catch (Exception)
                { }
            }
            return false;
        }

        public bool isX64System()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Turns "show window contents while dragging" on or off for the desktop.
        /// </summary>
        public void switchDragFullWindows(bool isOn)
        {
            SystemParametersInfo(SPI_SETDRAGFULLWINDOWS, isOn ? 1u : 0u, IntPtr.Zero, SPIF_SENDCHANGE);
        }
        #endregion

        #region host
        /// <summary>
        /// The machine's hardware UUID from WMI, or "" when WMI can't give it.
        /// </summary>
        public String getUUID_WMI()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        Object uuid = mo["UUID"];
                        if (uuid != null)
                            return uuid.ToString();
                    }
                }
            }
            catch (Exception)
            { }
            return "";
        }

        protected List<NetworkInterface> listNetworkInterfaces()
        {
            List<NetworkInterface> list = new List<NetworkInterface>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    list.Add(ni);
            }
            return list;
        }

        /// <summary>
        /// The hardware address of the first network card that is up (else the first card), as
        /// twelve hex digits, or "" when the machine has none.
        /// </summary>
        public String getMACAddress()
        {
            List<NetworkInterface> list = listNetworkInterfaces();
            foreach (NetworkInterface ni in list)
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                    return ni.GetPhysicalAddress().ToString();
            }
            if (list.Count > 0)
                return list[0].GetPhysicalAddress().ToString();
            return "";
        }

        /// <summary>
        /// True when one of this machine's network cards has that hardware address.
        /// </summary>
        public bool checkMACAddress(String mac)
        {
            if (mac == null)
                return false;
            String want = mac.Replace("-", "").Replace(":", "").ToUpper();
            foreach (NetworkInterface ni in listNetworkInterfaces())
            {
                if (ni.GetPhysicalAddress().ToString().ToUpper() == want)
                    return true;
            }
            return false;
        }

        public String getWindowsHostName()
        {
            return Dns.GetHostName();
        }

        public String getComputerName()
        {
            return Environment.MachineName;
        }

        public String getWindowsUserName()
        {
            return Environment.UserName;
        }

        public String getUserDomainName()
        {
            return Environment.UserDomainName;
        }

        /// <summary>
        /// The IPv4 addresses of the machine's network cards that are up, loopback left out.
        /// </summary>
        public List<String> listIpAddress()
        {
            List<String> list = new List<String>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation addr in ni.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        list.Add(addr.Address.ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// The first address of listIpAddress, or "127.0.0.1" when the machine has none.
        /// </summary>
        public String getFirstIPAddress()
        {
            List<String> list = listIpAddress();
            if (list.Count == 0)
                return "127.0.0.1";
            return list[0];
        }
        #endregion

        #region matching
        /// <summary>
        /// Wildcard match of the whole value: '*' stands for any run of characters, '?' for one.
        /// </summary>
        public bool wildcmp(String pattern, String value)
        {
            return Regex.IsMatch(value, convertToRegString(pattern), RegexOptions.Singleline);
        }

        /// <summary>
        /// wildcmp, ignoring case.
        /// </summary>
        public bool wildicmp(String pattern, String value)
        {
            return Regex.IsMatch(value, convertToRegString(pattern), RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Turns a wildcard pattern into the regular expression of the whole value: "*.doc" gives
        /// "^.*\.doc$".
        /// </summary>
        public String convertToRegString(String pattern)
        {
            return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        public bool regxCmp(String pattern, String value, RegexOptions options)
        {
            return Regex.IsMatch(value, pattern, options);
        }

        /// <summary>
        /// Replaces each %NAME% by the value of that environment variable; unknown names stay.
        /// </summary>
        public static String expandEnvironmentStrings(String str)
        {
            return Environment.ExpandEnvironmentVariables(str);
        }
        #endregion

        #region hash
        protected static String toHex(byte[] hash)
        {
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        protected String hashFile(HashAlgorithm algorithm, String filename)
        {
            using (algorithm)
            using (FileStream fs = File.OpenRead(filename))
            {
                return toHex(algorithm.ComputeHash(fs));
            }
        }

        /// <summary>
        /// The MD5 of the file's bytes as upper-case hex (DSAgent's expire list compares it with
        /// the server's MD5 upper-cased).
        /// </summary>
        public String getMD5FromFile(String filename)
        {
            return hashFile(MD5.Create(), filename).ToUpper();
        }

        /// <summary>
        /// The HMACs of the file's bytes with the client's HMAC key, as lower-case hex.
        /// </summary>
        public String generateHMACMD5(String filename)
        {
            return hashFile(new HMACMD5(Encoding.UTF8.GetBytes(Global.HMAC_HashKey)), filename);
        }

        public String generateHMACSHA1(String filename)
        {
            return hashFile(new HMACSHA1(Encoding.UTF8.GetBytes(Global.HMAC_HashKey)), filename);
        }

        public String generateHMACSHA256(String filename)
        {
            return hashFile(new HMACSHA256(Encoding.UTF8.GetBytes(Global.HMAC_HashKey)), filename);
        }

        public String generateHMACSHA512(String filename)
        {
            return hashFile(new HMACSHA512(Encoding.UTF8.GetBytes(Global.HMAC_HashKey)), filename);
        }
        #endregion

        #region time
        /// <summary>
        /// C time (seconds since 1970-01-01 UTC) to local time.
        /// </summary>
        public DateTime convertCToDateTime(long cTime)
        {
            return CTimeStart.AddSeconds(cTime).ToLocalTime();
        }

        public long convertToCLongTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - CTimeStart).TotalSeconds;
        }

        /// <summary>
        /// Java time (milliseconds since 1970-01-01 UTC) to local time.
        /// </summary>
        public DateTime convertJavaMiliSecondToDateTime(long javaMS)
        {
            return CTimeStart.Add(new TimeSpan(javaMS * TimeSpan.TicksPerMillisecond)).ToLocalTime();
        }

        public long converDateTimeToJavaMilliSecond(DateTime time)
        {
            return (long)(time.ToUniversalTime() - CTimeStart).TotalMilliseconds;
        }
        #endregion
    }
}
