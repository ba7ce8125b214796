/*
 * Loads the client's settings from an ini file and writes chosen values back to it. The file lives
 * either in the global current directory or in a directory passed in. Each constructor builds the
 * file path and calls loadIni at once, so every init_ field holds the file's value or its fallback
 * before the object is used. The policy server list is read from numbered IPn/PORTn keys until the
 * first empty IP key, and both writeIni and update_Info_By_ProbeInfo blank the key after the last
 * entry so that a later load stops there. The host identity methods choose a strategy from a
 * config singleton flag or from init_HostGUIDType, store the result under HostGUID, and for all
 * but the GUID strategy keep it in a per-instance cache.
 */
using System;
using System.Collections;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSShared.com.lanmeno.dsclient.property
{
	public class DSSettingCtrl
	{
        /// <summary>
        /// Full path of the ini file, set by either constructor as directory + backslash +
        /// Global.DSSettingIniFile; every read and write in this class uses it.
        /// </summary>
        public string iniFilename;

		public string init_AgentVersion = "5.0.0.0001";
		public string init_ProductName = "D-Security";
		public string init_CopyRight = "Copyright(C) 2008 ElsaTo Inc. All Rights Reserved.";

		public string init_HostGUID = "";
		public int init_HostGUIDType = 0;	// 0: GUID, 1:NetbiosName 2: NetBiosName_MAC

		public int init_AgentPort = 8345;
		public string init_RemotePortStr = "23451";
		public string init_UIRemotePortStr = "19527";
		public int init_showLogo = 1;
		public int init_showLogoTime = 1000;
        public int init_AutoLogin = 1;
        public int init_UI_Mode = 0;  // 0: normal  , 1:Exchane only, 2: IMM , 3: Safe Desktop , 4: FTP 
        public int init_Turn_Off_DragFullWindows = 0;
        public int init_Debug = 0;
        public int init_DebugConsole = 0;
        public int init_PingTimeOut = 1000;

        public string init_DefaultLanguage = "zh-TW"; 
		public int init_UseIconForm = 0;

        /// <summary>
        /// Holds ServerIP entries in file order, and index 0 is treated as the master by
        /// isMasterDLPServer and getMasterDLPServer; loadIni rebuilds the list and
        /// update_Info_By_ProbeInfo replaces it.
        /// </summary>
        public ArrayList servers = new ArrayList();

        public int init_ExchangeAutoExitTime = 0;
        public int init_ProtectDecSource = 0; // 1: protect by NXDAgent , 2: NXDAgent not support
        public int init_IsFlashWindow = 1;

        public int init_DSLoader_Debug = 0;
        public int init_DSTroubleShooting_Debug = 0;

        public int init_SessionType = 0;

        public int init_DSC = 0;
        public bool init_BatchTestMode = false;

        // Mimic flag.
        public int init_Mimic = 0;
        public const int MimicFlag_Set = 33172;

        public int init_DeployPort = 16480;

        public int init_SupportSSL = 1;
        public string init_WebRoot = "DLP";
        public string init_WebPath = "/servlet/SecurityFSSafeServlet";
        public string init_WebUpload = "/servlet/UploadFileServlet";

        // DSCloudID & Probe
        public string init_DSCloudID = "";
        public string init_ProbeIP = "";
        public int init_ProbePort = 80;
        public string init_ProbeWebRoot = "Probe";
        public string init_ProbeWebPath = "/servlet/ProbeServiceServlet";

        public string init_Protocol = "http";

        public int elven_OsrSupport = 0;
        public int elven_OsrExcludeMode = 0;
        public int elven_EnableLog = 0;

        // DSClientProxy
        public int init_DSClientProxy_Port = 8877;
        public bool init_DSClientProxy_FakeDNS = true;  // true : support DNS redirect
        public bool init_DSClientProxy_Debug = false;
        public bool init_DSClientProxy_StandAlone = false;
        public bool init_DSClientProxy_IsAlive = false;
        public int init_DSClientProxy_MaxRequestBufferSize = 10;  // Mb
        public int init_DSClientProxy_MaxResponseBufferSize = 10;  // Mb

        /// <summary>
        /// Reads only UI_Mode, without building an instance or loading the rest of the file; its
        /// fallback is -1 rather than the 0 used by loadIni, so a caller can tell a missing key
        /// from an explicit 0.
        /// </summary>
        static public int static_UI_Mode(String currentDir) 
		{
            String iniFilename = currentDir + "\\" + Global.DSSettingIniFile;
            return NativeMethods.getPrivateProfileInt("UISetting", "UI_Mode", -1, iniFilename);
		}
        /// <summary>
        /// An identifier from WMI that equals this all-F value is handled like a missing one and
        /// triggers the hostname_MAC fallback in getHostGUIDByWMI.
        /// </summary>
        private string NA_HostGUID = "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF";

        /// <summary>
        /// Both constructors load the file immediately, so a boolean key holding text other than
        /// True or False raises its exception here, during construction.
        /// </summary>
        public DSSettingCtrl()
        {
            iniFilename = Global.CurrentDirectory + "\\" + Global.DSSettingIniFile;
            this.loadIni();
        }

        public DSSettingCtrl(String currentDir)
        {
            iniFilename = currentDir + "\\" + Global.DSSettingIniFile;
            this.loadIni();
        }

        public int getUIMode()
        {
            return init_UI_Mode;
        }
        public bool supportSSL()
        {
            return init_SupportSSL == 1;
        }
        public String getWebPath()
        {
            // Joins a slash, the root and the path; with the defaults, "/" + "DLP" +
            // "/servlet/SecurityFSSafeServlet" gives "/DLP/servlet/SecurityFSSafeServlet", so
            // WebPath must carry its own leading slash or the segments run together.
            return "/" + init_WebRoot + init_WebPath;
        }
        public String getUploadWebPath()
        {
            // Same joining rule as getWebPath, giving "/DLP/servlet/UploadFileServlet" with the
            // defaults.
            return "/" + init_WebRoot + init_WebUpload;
        }
        // probe
        public String getProbeWebPath()
        {
            // With the defaults this yields "/Probe/servlet/ProbeServiceServlet".
            return "/" + init_ProbeWebRoot + init_ProbeWebPath;
        }
        public bool isMasterDLPServer(string ip, int port)
        {
            // With no servers configured, no address counts as the master; otherwise the
            // comparison is left to ServerIP.isSame on the first entry.
            if (servers.Count == 0)
            {
                return false;
            } 
            return ((ServerIP)servers[0]).isSame(ip, port);
        }
        public ServerIP getMasterDLPServer()
        {
            // Returns null on an empty list, so callers must check before using the result.
            if (servers.Count == 0)
            {
                return null;
            } 
            return (ServerIP)servers[0];
        }

        /// <summary>
        /// Each read supplies a fallback that is used when the key is absent; calling this again
        /// reloads every field and rebuilds the server list from scratch.
        /// </summary>
        public void loadIni()
        {
            init_DeployPort = NativeMethods.getPrivateProfileInt("Deploy", "DeployPort", init_DeployPort, iniFilename);
            // A missing UI_Mode becomes 0 here, unlike the -1 used by static_UI_Mode.
            init_UI_Mode = NativeMethods.getPrivateProfileInt("UISetting", "UI_Mode", 0, iniFilename);
            init_SessionType = NativeMethods.getPrivateProfileInt("UISetting", "SessionType", 0, iniFilename);
            init_Turn_Off_DragFullWindows = NativeMethods.getPrivateProfileInt("UISetting", "TurnOff_DragFullWindows", 0, iniFilename);
            init_AutoLogin = NativeMethods.getPrivateProfileInt("UISetting", "AutoLogin", 1, iniFilename);
            init_ExchangeAutoExitTime = NativeMethods.getPrivateProfileInt("UISetting", "ExchangeAutoExitTime", 0, iniFilename);
            init_ProtectDecSource = NativeMethods.getPrivateProfileInt("UISetting", "ProtectDecSource", 0, iniFilename);
            init_IsFlashWindow = NativeMethods.getPrivateProfileInt("UISetting", "IsFlashWindow", 1, iniFilename);

            init_AgentVersion = NativeMethods.getPrivateProfileString("DSSetting", "AgentVersion", "5.0.0.0001", iniFilename);
            init_ProductName = NativeMethods.getPrivateProfileString("DSSetting", "ProductName", "D-Security", iniFilename);
            init_CopyRight = NativeMethods.getPrivateProfileString("DSSetting", "CopyRight", init_CopyRight, iniFilename);

            init_HostGUID = NativeMethods.getPrivateProfileString("DSSetting", "HostGUID", "", iniFilename);
            init_HostGUIDType = NativeMethods.getPrivateProfileInt("DSSetting", "HostGUIDType", 0, iniFilename);

            init_AgentPort = NativeMethods.getPrivateProfileInt("DSSetting", "AgentPort", 8345, iniFilename);

            init_RemotePortStr = NativeMethods.getPrivateProfileString("DSSetting", "RemotePort", "23451", iniFilename);
            init_UIRemotePortStr = NativeMethods.getPrivateProfileString("DSSetting", "UIRemotePort", "19527", iniFilename);
            
            init_showLogo = NativeMethods.getPrivateProfileInt("DSSetting", "ShowLogo", 1, iniFilename);
            init_showLogoTime = NativeMethods.getPrivateProfileInt("DSSetting", "ShowLogoTime", 1000, iniFilename);
            init_UseIconForm = NativeMethods.getPrivateProfileInt("DSSetting", "UseIconForm", 0, iniFilename);
            init_Debug = NativeMethods.getPrivateProfileInt("DSSetting", "Debug", 0, iniFilename);
            init_DebugConsole = NativeMethods.getPrivateProfileInt("DSSetting", "DebugConsole", 0, iniFilename);
            init_PingTimeOut = NativeMethods.getPrivateProfileInt("DSSetting", "PingTimeOut", 1000, iniFilename);
 
            // The empty fallback lets the block below detect that no language was configured.
            init_DefaultLanguage = NativeMethods.getPrivateProfileString("UISetting", "DefaultLanguage", "", iniFilename);
            if (init_DefaultLanguage == "") {
                try
                {
                    init_DefaultLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
                    // Only these four culture names are kept; any other name, for example "de-DE",
                    // becomes "en-US", and so does any exception from reading the culture.
                    if (init_DefaultLanguage != "zh-TW" && init_DefaultLanguage != "zh-CN" && init_DefaultLanguage != "ja-JP" && init_DefaultLanguage != "fa-IR")
                    {
                        init_DefaultLanguage = "en-US";
                    }
                }
                catch (Exception) {
                    init_DefaultLanguage = "en-US";
                }
            }

            init_DSLoader_Debug = NativeMethods.getPrivateProfileInt("DSSetting", "DSLoaderDebug", 0, iniFilename);
            init_DSTroubleShooting_Debug = NativeMethods.getPrivateProfileInt("DSSetting", "DSTroubleShootingDebug", 0, iniFilename);

            init_DSC = NativeMethods.getPrivateProfileInt("DSSetting", "DSC", 0, iniFilename);

            elven_EnableLog = NativeMethods.getPrivateProfileInt("DSSetting", "EnableLog", 0, iniFilename);
            elven_OsrSupport = NativeMethods.getPrivateProfileInt("DSSetting", "OsrSupport", 0, iniFilename);
            elven_OsrExcludeMode =  NativeMethods.getPrivateProfileInt("DSSetting", "OsrExcludeMode", 0, iniFilename);

            // Convert.ToBoolean accepts "True" or "False" in any letter case, and the fallback is
            // the field's own ToString ("False"); any other text throws FormatException, which
            // this method does not catch.
            init_BatchTestMode = Convert.ToBoolean(NativeMethods.getPrivateProfileString("DSSetting", "BatchTestMode", this.init_BatchTestMode.ToString(), iniFilename));

            init_Mimic = NativeMethods.getPrivateProfileInt("DSSetting", "Mimic", 0, iniFilename);
            
            init_SupportSSL = NativeMethods.getPrivateProfileInt("DSSetting", "SupportSSL", this.init_SupportSSL, iniFilename);
            init_WebRoot = NativeMethods.getPrivateProfileString("PolicyServer", "WebRoot", init_WebRoot, iniFilename);
            init_WebPath = NativeMethods.getPrivateProfileString("PolicyServer", "WebPath", init_WebPath, iniFilename);
            init_WebUpload = NativeMethods.getPrivateProfileString("PolicyServer", "WebUpload", init_WebUpload, iniFilename);

            // probe
            init_DSCloudID = NativeMethods.getPrivateProfileString("Probe", "DSCloudID", init_DSCloudID, iniFilename);
            init_ProbeIP = NativeMethods.getPrivateProfileString("Probe", "ProbeIP", init_ProbeIP, iniFilename);
            init_ProbePort = NativeMethods.getPrivateProfileInt("Probe", "ProbePort", init_ProbePort, iniFilename);
            init_ProbeWebRoot = NativeMethods.getPrivateProfileString("Probe", "ProbeWebRoot", init_ProbeWebRoot, iniFilename);
            init_ProbeWebPath = NativeMethods.getPrivateProfileString("Probe", "ProbeWebPath", init_ProbeWebPath, iniFilename);

            // Clearing first keeps a reload from appending duplicate entries.
            servers.Clear();
            int index = 0;
            // Example: with IP0 and IP1 set and IP2 absent, the loop adds two entries named
            // ServerIP0 and ServerIP1 and stops when IP2 reads as empty.
            string tempIP = NativeMethods.getPrivateProfileString("PolicyServer", "IP" + index, "", iniFilename);
            while (tempIP != "")
            {
                // Only the IP key decides whether an entry exists; a missing PORTn defaults to 80.
                int tempPort = NativeMethods.getPrivateProfileInt("PolicyServer", "PORT" + index, 80, iniFilename);
                ServerIP server = new ServerIP();
                server.name = "ServerIP" + index;
                server.ip = tempIP;
                server.port = tempPort;
                servers.Add(server);

                index++;
                tempIP = NativeMethods.getPrivateProfileString("PolicyServer", "IP" + index, "", iniFilename);
            }

            init_Protocol = NativeMethods.getPrivateProfileString("PolicyServer", "PROTOCOL", init_Protocol, iniFilename);

            init_DSClientProxy_Port = NativeMethods.getPrivateProfileInt("DSClientProxy", "Port", init_DSClientProxy_Port, iniFilename);
            // These proxy flags follow the same True/False parsing rule as BatchTestMode, with the
            // current field value as the fallback.
            init_DSClientProxy_FakeDNS = Convert.ToBoolean(NativeMethods.getPrivateProfileString("DSClientProxy", "FakeDNS", init_DSClientProxy_FakeDNS.ToString(), iniFilename));
            init_DSClientProxy_Debug = Convert.ToBoolean(NativeMethods.getPrivateProfileString("DSClientProxy", "Debug", init_DSClientProxy_Debug.ToString(), iniFilename));
            init_DSClientProxy_StandAlone = Convert.ToBoolean(NativeMethods.getPrivateProfileString("DSClientProxy", "StandAlone", init_DSClientProxy_StandAlone.ToString(), iniFilename));
            init_DSClientProxy_IsAlive = Convert.ToBoolean(NativeMethods.getPrivateProfileString("DSClientProxy", "IsAlive", init_DSClientProxy_IsAlive.ToString(), iniFilename));
            init_DSClientProxy_MaxRequestBufferSize = NativeMethods.getPrivateProfileInt("DSClientProxy", "MaxRequestBufferSize", init_DSClientProxy_MaxRequestBufferSize, iniFilename);
            init_DSClientProxy_MaxResponseBufferSize = NativeMethods.getPrivateProfileInt("DSClientProxy", "MaxResponseBufferSize", init_DSClientProxy_MaxResponseBufferSize, iniFilename);
        }
        /// <summary>
        /// Persists only the keys listed here; other settings such as HostGUIDType, SupportSSL,
        /// WebRoot, Mimic and the proxy keys are not written by this method, and some of them have
        /// their own write_ methods.
        /// </summary>
        public void writeIni()
        {
            NativeMethods.writePrivateProfileString("Deploy", "DeployPort", "" + init_DeployPort, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "UI_Mode", "" + init_UI_Mode, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "SessionType", "" + init_SessionType, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "TurnOff_DragFullWindows", "" + init_Turn_Off_DragFullWindows, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "AutoLogin", "" + init_AutoLogin, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "ExchangeAutoExitTime", "" + init_ExchangeAutoExitTime, iniFilename);
            NativeMethods.writePrivateProfileString("UISetting", "ProtectDecSource", "" + init_ProtectDecSource, iniFilename);
            // A language derived from the culture in loadIni is written back here, so after the
            // first writeIni the file holds it explicitly.
            NativeMethods.writePrivateProfileString("UISetting", "DefaultLanguage", init_DefaultLanguage, iniFilename);

            NativeMethods.writePrivateProfileString("DSSetting", "AgentPort", "" + init_AgentPort, iniFilename);

            NativeMethods.writePrivateProfileString("DSSetting", "RemotePort", init_RemotePortStr, iniFilename);
            NativeMethods.writePrivateProfileString("DSSetting", "UIRemotePort", init_UIRemotePortStr, iniFilename);
          
            NativeMethods.writePrivateProfileString("DSSetting", "Debug", "" + init_Debug, iniFilename);
            NativeMethods.writePrivateProfileString("DSSetting", "DebugConsole", "" + init_DebugConsole, iniFilename);

            NativeMethods.writePrivateProfileString("DSSetting", "PingTimeOut", "" + init_PingTimeOut, iniFilename);

            NativeMethods.writePrivateProfileString("DSSetting", "ShowLogo", "" + init_showLogo, iniFilename);
            NativeMethods.writePrivateProfileString("DSSetting", "ShowLogoTime", "" + init_showLogoTime, iniFilename);
            
            NativeMethods.writePrivateProfileString("DSSetting", "EnableLog", "" + this.elven_EnableLog, iniFilename);

            NativeMethods.writePrivateProfileString("DSSetting", "UseIconForm", "" + init_UseIconForm, iniFilename);

            // Entries are renumbered from IP0/PORT0 in list order, so the file keys always match
            // list positions.
            int index = 0;
            foreach (ServerIP server in servers)
            {
                NativeMethods.writePrivateProfileString("PolicyServer", "IP" + index, server.ip, iniFilename);
                NativeMethods.writePrivateProfileString("PolicyServer", "PORT" + index, "" + server.port, iniFilename);
                index++;
            }
            // Blanking the key after the last entry stops loadIni's loop there; if the list shrank
            // from three entries to two, IP2 is blanked and any old entry at that index is no
            // longer loaded.
            NativeMethods.writePrivateProfileString("PolicyServer", "IP" + index, "", iniFilename);
            NativeMethods.writePrivateProfileString("PolicyServer", "PROTOCOL", init_Protocol, iniFilename);
            
        }

        /// <summary>
        /// Keeps the field and the file in step; true writes "True", which loadIni parses back,
        /// while false passes null instead of a value.
        /// </summary>
        public void write_DSClientProxy_IsAlive(bool isAlive)
        {
            init_DSClientProxy_IsAlive = isAlive;
            if (isAlive)
            {
                NativeMethods.writePrivateProfileString("DSClientProxy", "IsAlive", isAlive.ToString() , iniFilename);
            }
            else
            {
                // remove isAlive
                NativeMethods.writePrivateProfileString("DSClientProxy", "IsAlive", null, iniFilename);
            }
        }
        /// <summary>
        /// Writes only to the file, 1 for true and null otherwise; the in-memory
        /// init_DSLoader_Debug keeps its loaded value until the next loadIni.
        /// </summary>
        public void write_DSLoaderDebug(bool isDebug)
        {
            if (isDebug)
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSLoaderDebug", "" + 1, iniFilename);
            }
            else
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSLoaderDebug", null, iniFilename);
            }
        }
        /// <summary>
        /// Same pattern as write_DSLoaderDebug, applied to the DSC key; init_DSC is left unchanged
        /// in memory.
        /// </summary>
        public void write_DSC(bool isOpenConsole)
        {
            if (isOpenConsole)
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSC", "" + 1, iniFilename);
            }
            else
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSC", null, iniFilename);
            }
        }
        /// <summary>
        /// Targets the DSSysHook section, which loadIni does not read; true writes 1 and false
        /// passes null.
        /// </summary>
        public void write_DisableDSSysHook(bool disable)
        {
            if (disable)
            {
                NativeMethods.writePrivateProfileString("DSSysHook", "DisableDSSysHook", "" + 1, iniFilename);
            }
            else
            {
                NativeMethods.writePrivateProfileString("DSSysHook", "DisableDSSysHook", null, iniFilename);
            }
        }
        
        /// <summary>
        /// Positive levels are stored as they are, so 3 becomes "3", while zero or a negative level
        /// passes null.
        /// </summary>
        public void write_DSTroubleShootingDebug(int msgLevel)
        {
            if (msgLevel > 0)
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSTroubleShootingDebug", "" + msgLevel, iniFilename);
            }
            else
            {
                NativeMethods.writePrivateProfileString("DSSetting", "DSTroubleShootingDebug", null, iniFilename);
            }
        }
        /// <summary>
        /// Unlike the other write_ methods, this one also updates the field, after writing the
        /// file.
        /// </summary>
        public void write_Mimic(int mimic)
        {
            NativeMethods.writePrivateProfileString("DSSetting", "Mimic", "" + mimic, iniFilename);
            this.init_Mimic = mimic;
        }
        /// <summary>
        /// Encodes the UTF-8 bytes as Base64, for example "A" becomes "QQ=="; a null argument makes
        /// GetBytes throw ArgumentNullException.
        /// </summary>
        static public String Base64Encode(String plainText)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }
        /// <summary>
        /// Stores the value Base64-encoded under the given key in the ALMP section, a section that
        /// loadIni does not read.
        /// </summary>
        public void write_ALMP(String key, String value)
        {
            NativeMethods.writePrivateProfileString("ALMP", key, Base64Encode(value), iniFilename);
        }
        public string getAgentVersion()
        {
            return this.init_AgentVersion;
        }

        #region Host GUID
        /// <summary>
        /// The WMI, hostname and hostname_MAC strategies share this cache, so once one of them
        /// fills it, all three return that value for the life of the instance, even if the mode
        /// changes.
        /// </summary>
        String cache_HostGUID = null;
        // call by WMI
        protected String getHostGUIDByWMI()
        {
            if (cache_HostGUID != null)
            {
                return cache_HostGUID;
            }
            // The WMI identifier comes from the GUtilCtrl singleton; a null, empty or all-F result
            // is replaced by hostname + "_" + MAC.
            init_HostGUID = GUtilCtrl.getInstance().getUUID_WMI();
            if (init_HostGUID == null || init_HostGUID == "" || init_HostGUID.Equals( NA_HostGUID))
            {
                init_HostGUID = GUtilCtrl.getInstance().getWindowsHostName() + "_" + GUtilCtrl.getInstance().getMACAddress();
            }
            // write into ini()
            NativeMethods.writePrivateProfileString("DSSetting", "HostGUID", init_HostGUID, iniFilename);
            // The value is cached after being written, so later calls skip both the WMI query and
            // the file write.
            cache_HostGUID = init_HostGUID;
            return init_HostGUID;
        }
        // mode 0 : call by DS GUID
        protected String getHostGUIDByGUID()
        {
            // Only a 36-character value is kept; format "D" produces 32 hex digits plus four
            // hyphens, which is 36, so a generated GUID passes this check on later calls. This
            // mode does not use the cache and checks the field on every call.
            if (init_HostGUID == "" || init_HostGUID.Length != 36)
            {
                init_HostGUID = System.Guid.NewGuid().ToString("D");
                NativeMethods.writePrivateProfileString("DSSetting", "HostGUID", init_HostGUID, iniFilename);
            }
            return init_HostGUID;

        }
        // mode 1 : call by Hostname
        protected String getHostGUIDByHostName()
        {
            if (cache_HostGUID != null)
            {
                return cache_HostGUID;
            }
            // Uses the bare Windows host name as the identifier and writes it to the file before
            // caching it.
            init_HostGUID = GUtilCtrl.getInstance().getWindowsHostName();
            NativeMethods.writePrivateProfileString("DSSetting", "HostGUID", init_HostGUID, iniFilename);
            cache_HostGUID = init_HostGUID;
            return init_HostGUID;
        }
        // mode 2 : call by Hostname, MAC
        protected String getHostGUIDByHostName_Mac()
        {
            if (cache_HostGUID != null)
            {
                return cache_HostGUID;
            }
            // Joins the host name and MAC address with an underscore, the same form the WMI
            // strategy falls back to.
            init_HostGUID = GUtilCtrl.getInstance().getWindowsHostName() + "_" + GUtilCtrl.getInstance().getMACAddress();
            NativeMethods.writePrivateProfileString("DSSetting", "HostGUID", init_HostGUID, iniFilename);
            cache_HostGUID = init_HostGUID;
            return init_HostGUID;
        }
        public String getHostGUID()
        {
            // The singleton's WMI flag takes priority over init_HostGUIDType; any type other than
            // 1 or 2, including unknown values, falls through to GUID mode.
            if (ConfigListCtrl.getInstance().isUseWMIUUID())
            {
                return this.getHostGUIDByWMI();
            }
            switch (init_HostGUIDType)
            {
                case 1:
                    return this.getHostGUIDByHostName();
                case 2:
                    return this.getHostGUIDByHostName_Mac();
                default:
                    return this.getHostGUIDByGUID();
            }
        }
        /// <summary>
        /// Only GUID mode gets a new value: clearing init_HostGUID forces a fresh GUID to be
        /// generated and written, while the other modes still return their cached value when one
        /// exists.
        /// </summary>
        public String resetHostGUID()
        {
            if (ConfigListCtrl.getInstance().isUseWMIUUID())
            {
                return this.getHostGUIDByWMI();
            }
            switch (init_HostGUIDType)
            {
                case 1:
                    return this.getHostGUIDByHostName();
                case 2:
                    return this.getHostGUIDByHostName_Mac();
                default:
                    this.init_HostGUID = "";
                    return this.getHostGUIDByGUID();
            }
        }
        #endregion
        #region DeployControl

        /// <summary>
        /// Consults no setting and always returns true, as does isCheckSystemConfigInLoginProcess
        /// below.
        /// </summary>
        public bool isShowWorkingDialog()
        {
            return true;
        }
        public bool isCheckSystemConfigInLoginProcess()
        {
            return true;
        }
        #endregion 

        public bool isTurn_Off_DragFullWindows()
        {
            // Only the value 1 counts as on; any other number, including 2, reads as off, and the
            // same rule holds for AutoLogin, ProtectDecSource, OsrSupport and IsFlashWindow.
            if (this.init_Turn_Off_DragFullWindows == 1)
            {
                return true;
            }
            return false;
        }
        public bool isAutoLogin()
        {
            if (this.init_AutoLogin  == 1)
            {
                return true;
            }
            return false;
        }
        public bool isDebug()
        {
            // True only when the Debug value is exactly 1024; any other value, including 1, gives
            // false.
            if (this.init_Debug == 1024)
            {
                return true;
            }
            return false;
        }
        public bool isProtectDecSource()
        {
            if (this.init_ProtectDecSource == 1)
            {
                return true;
            }
            return false;
        }
        public bool isOsrSupport()
        {
            if (this.elven_OsrSupport  == 1)
            {
                return true;
            }
            return false;
        }
        public bool isSupportMultiSession()
        {
            // Multi-session support depends on SessionType matching Global.SessionType_Multi.
            if (this.init_SessionType  == Global.SessionType_Multi)
            {
                return true;
            }
            return false;
        }
        public bool isFlashWindow()
        {
            if (this.init_IsFlashWindow == 1)
            {
                return true;
            }
            return false;
        }
        public bool isBatchTestMode() 
        {
            // Reflects the value parsed by loadIni, which is False when the key is absent.
            return this.init_BatchTestMode;
        }
        /// <summary>
        /// Replaces the whole server list with a single entry and writes IP0/PORT0; blanking IP1
        /// makes a later loadIni stop after that one entry.
        /// </summary>
        public void update_Info_By_ProbeInfo(string dlpIP, int dlpPort , string dlpWebRoot)
        {
            this.servers.Clear();
            ServerIP server = new ServerIP();
            server.ip = dlpIP;
            server.port = dlpPort;
            server.name = "ServerIP0";
            this.servers.Add(server);
            NativeMethods.writePrivateProfileString("PolicyServer", "IP0", server.ip, iniFilename);
            NativeMethods.writePrivateProfileString("PolicyServer", "PORT0", "" + server.port, iniFilename);
            NativeMethods.writePrivateProfileString("PolicyServer", "IP1", "", iniFilename);
            NativeMethods.writePrivateProfileString("PolicyServer", "PORT1", "", iniFilename);

            // Updating the field as well as the file lets getWebPath and getUploadWebPath use the
            // new root at once, without a reload.
            this.init_WebRoot = dlpWebRoot;
            NativeMethods.writePrivateProfileString("PolicyServer", "WebRoot", this.init_WebRoot, iniFilename);
        }
	}
}
