/*
 * Stores an offline license on disk as an encrypted, line-based text file and loads it back into
 * public fields. The file is a sequence of records. Each record is three text lines: the plaintext
 * byte count, the encrypted length, and the encrypted text. The records come in a fixed order:
 * version, file header, client info, user setting, user tokens, the policy lines, the app-hash
 * table, then optional session sections, each framed by the same marker record before and after
 * its body. readFromFile and writeToFile drive the shared fpLog, fpReader and fpWriter streams
 * through readDESString and writeDESString, so only one read or write may run on an instance at a
 * time. The update and save methods fill the fields from server data and then write the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using ClientStub_CSharp.com.lanmeno.clientstub.user;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using ClientStub_CSharp.com.lanmeno.clientstub.offline;

namespace DSShared.com.lanmeno.dsclient.policy
{
	/// <summary>
	/// Holds every value of one license file as public fields. The parse and write methods must
	/// stay mirror images of each other, record for record.
	/// </summary>
	public class PolicyLicenseFile
	{
		/// <summary>
		/// readFromFile compares the first decrypted record with this string exactly, and returns
		/// -1 on any difference.
		/// </summary>
		private const string PolicyFileVersion = "lanmeno 2.2";
		/// <summary>
		/// readFromFile hands any record that starts with this prefix to parseSession. Every
		/// section marker below therefore shares it.
		/// </summary>
		private const string PolicyFileSession_Session = "[Session]";
		/// <summary>
		/// Each marker is written twice, once before and once after its section body. parseSession
		/// relies on finding the identical closing record.
		/// </summary>
		private const string PolicyFileSession_Package = "[Session][Package]";
		private const string PolicyFileSession_RoleTokenList = "[Session][RoleTokenList]";
		private const string PolicyFileSession_ScreenWatermark = "[Session][ScreenWatermark]";
		private const string PolicyFileSession_DSSetting = "[Session][DSSetting]";
		private const string PolicyFileSession_Expire = "[Session][Expire]";
		private const string PolicyFileSession_AutoSyncLicense = "[Session][AutoSyncLicense]";
		private const string PolicyFileSession_DSMonitor = "[Session][DSMonitor]";
		private const string PolicyFileSession_WebPath = "[Session][WebPath]";
		private const string PolicyFileSession_LicenseInfo = "[Session][LicenseInfo]";
		private const string PolicyFileSession_SessionData = "[Session][SessionData]";
		private const string PolicyFileSession_AlertRule = "[Session][AlertRule]";

		/// <summary>
		/// This key is passed as UTF-8 bytes to both encryptString and decryptString. Changing it
		/// makes files written earlier decode to text that fails the version check.
		/// </summary>
		private const string PolicyFileKey = "PLF_DES_KEY_PLACEHOLDER";

		/// <summary>
		/// The file name is resolved to the user setting folder through GUtilCtrl. Collections
		/// start empty, and the role list starts null with a count of 0.
		/// </summary>
		public PolicyLicenseFile()
		{
			licenseFilename = "PolicyLicenseFile.plf";
			// This replaces the bare file name with the full path returned for it.
			licenseFilename = GUtilCtrl.getInstance().getUserSettingPath(licenseFilename);
			clientInfo = new CClientInfo("", "", "", "", "");
			userSetting = new UserSetting();
			_userTokens = new UserTokens();
			policys = new List<SecurityPolicy>();
			appHashTable = new Hashtable();
			packageSetting = new List<PackageString>();
			_roleTokenListCount = 0;
			_roleTokenList = null;
			enableScreenWatermark = false;
			screenWMInfo = null;
			enableCheckExpireFile = true;
            alert_DecryptRules = new List<ClientAlertRule>();
            alert_DeleteRules = new List<ClientAlertRule>();
            alert_CopyRules = new List<ClientAlertRule>();
		}

		/// <summary>
		/// Uses the given path as is, with no folder resolution. All other fields get the same
		/// defaults as the parameterless constructor.
		/// </summary>
		public PolicyLicenseFile(string filename)
		{
			this.licenseFilename = filename;
			clientInfo = new CClientInfo("", "", "", "", "");
			userSetting = new UserSetting();
			_userTokens = new UserTokens();
			policys = new List<SecurityPolicy>();
			appHashTable = new Hashtable();
			packageSetting = new List<PackageString>();
			_roleTokenListCount = 0;
			_roleTokenList = null;
			enableScreenWatermark = false;
			screenWMInfo = null;
			enableCheckExpireFile = true;
            alert_DecryptRules = new List<ClientAlertRule>();
            alert_DeleteRules = new List<ClientAlertRule>();
            alert_CopyRules = new List<ClientAlertRule>();
		}

		/// <summary>
		/// The result joins a slash, the root and the path. With the defaults, "DLP" and
		/// "/servlet/SecurityFSSafeServlet" give "/DLP/servlet/SecurityFSSafeServlet".
		/// </summary>
		public string getWebPath()
		{
			return "/" + this.webRoot + this.webPath;
		}
		/// <summary>
		/// Same joining as getWebPath, but with webUpload. The defaults give
		/// "/DLP/servlet/UploadFileServlet".
		/// </summary>
		public string getUploadWebPath()
		{
			return "/" + this.webRoot + this.webUpload;
		}

		#region property
		/// <summary>
		/// returnPLF records a return only when this is non-empty. It is filled from the
		/// LicenseInfo section or by saveOfflineAgentLicenseFromDLP.
		/// </summary>
		public string licenseID = "";
		/// <summary>
		/// These stream fields are shared by readDESString and writeDESString. Each read or write
		/// method opens them first and closes them at the end.
		/// </summary>
		public System.IO.FileStream fpLog;
		public System.IO.StreamReader fpReader;
		public System.IO.StreamWriter fpWriter;
		/// <summary>
		/// 離線 license 檔案路徑名稱
		/// </summary>
		public string licenseFilename;
		/// <summary>
		/// Policy 的 Host ID
		/// </summary>
		public string hostID;

		/// <summary>
		/// When empty, writeFileHeader writes only the five-field header. The server address, port,
		/// protocol and SSL port are then not stored in the file.
		/// </summary>
		public string dlpIP = "";

		public string dlpProtocol = "http";
		/// <summary>
		/// startTime and endTime come from header fields 2 and 3 and are parsed as 64-bit integers.
		/// </summary>
		public long startTime;
		public long endTime;
		/// <summary>
		/// During parsing, a positive dlpSSLPort replaces this value.
		/// </summary>
		public int dlpPort;
		public int dlpSSLPort;
		public string privateKey;
		/// <summary>
		/// These defaults stay in use until a WebPath section is read or one of the update methods
		/// sets them.
		/// </summary>
		public string webRoot = "DLP";
		public string webPath = "/servlet/SecurityFSSafeServlet";
		public string webUpload = "/servlet/UploadFileServlet";

		/// <summary>
		/// Client 端的資訊
		/// </summary>
		public CClientInfo clientInfo;
		/// <summary>
		/// Client 端的權限設定
		/// </summary>
		public UserSetting userSetting;
		/// <summary>
		/// Client 端的Token
		/// </summary>
		public UserTokens _userTokens;
		/// <summary>
		/// Policy 的列表
		/// </summary>
		public List<SecurityPolicy> policys;

		/// <summary>
		/// app 和 HashCode的關系表
		/// </summary>
		public Hashtable appHashTable;

		/// <summary>
		/// 列印套件設定的列表
		/// </summary>
		public List<PackageString> packageSetting;

		/// <summary>
		/// RoleToken 的數量
		/// </summary>
		public int _roleTokenListCount;
		/// <summary>
		/// RoleToken 的列表
		/// </summary>
		public int[] _roleTokenList;

		/// <summary>
		/// 是否開啟螢幕浮水印
		/// </summary>
		public bool enableScreenWatermark;
		/// <summary>
		/// 螢幕浮水印的參數設定
		/// </summary>
		public WatermarkInfo screenWMInfo;

		/// <summary>
		/// Stays -1 unless a DSSetting section is read. writeToFile always writes that section.
		/// </summary>
		public int uiMode = -1;

		/// <summary>
		/// 解密後檔案，是否強制被保護.
		/// </summary>
		public bool enableCheckExpireFile = true;

		/// <summary>
		/// Set from the first record of the AutoSyncLicense section. A value of 1 means true.
		/// </summary>
		public bool isAutoSyncLicense;

		/// <summary>
		/// Set from the second record of the AutoSyncLicense section.
		/// </summary>
		public bool isAutoSyncConfig;

		/// <summary>
		/// Stays 8888 until a DSMonitor section supplies a port.
		/// </summary>
		public int dsMonitor_Port = 8888;
		
		/// <summary>
		/// Second record of the DSMonitor section. It is stored and written as a plain integer.
		/// </summary>
		public int dsMonitor_License_State;

		/// <summary>
		/// licenseType and idleTimeOut are the two records of the SessionData section. idleTimeOut
		/// is parsed as a long.
		/// </summary>
		public int licenseType = 1;
		public long idleTimeOut = -1;

        /// <summary>
        /// The three alert lists are filled in place by stringToRules when reading. The update and
        /// save methods replace them with the caller's list objects.
        /// </summary>
        public List<ClientAlertRule> alert_DecryptRules;

        public List<ClientAlertRule> alert_DeleteRules;

        public List<ClientAlertRule> alert_CopyRules;
		#endregion

		#region Special Method
		/// <summary>
		/// get
		/// </summary>
		public virtual UserTokens userTokens
		{
			get
			{
				// Returns the same object that is stored, not a copy.
				return _userTokens;
			}
			set
			{
				_userTokens = value;
			}
		}
		
		/// <summary>
		/// Returns 0 when no tokens are loaded. Otherwise TokenInfoUtil extracts the write-token
		/// value from WriteToken.
		/// </summary>
		public virtual int getWriteToken()
		{
			if ( _userTokens == null ) 
				return 0;

			return TokenInfoUtil.getInstance().getWriteToken(_userTokens.WriteToken);
		}

		/// <summary>
		/// Reads the same WriteToken field as getWriteToken, but asks TokenInfoUtil for the
		/// security level instead. It also returns 0 when no tokens are loaded.
		/// </summary>
		public virtual int getSecurityLevel()
		{
			if ( _userTokens == null ) 
				return 0;

			return TokenInfoUtil.getInstance().getSecureLevel(_userTokens.WriteToken);
		}
		/// <summary>
		/// get
		/// </summary>
		public virtual int roleTokenListCount
		{
			get
			{
				// Nothing keeps this count equal to the length of roleTokenList. writeToFile
				// trusts the count when it indexes the array.
				return _roleTokenListCount;
			}
			set
			{
				_roleTokenListCount = value;
			}
		}

		/// <summary>
		/// get
		/// </summary>
		public virtual int[] roleTokenList
		{
			get
			{
				return _roleTokenList;
			}
			set
			{
				_roleTokenList = value;
			}
		}

		/// <summary>
		/// Stores the key and the given client info object itself. A later writeToFile or server
		/// request then uses these values.
		/// </summary>
		public void makeCanUpdatePLF(string pKey, CClientInfo ci)
		{
			this.privateKey = pKey;
			this.clientInfo = ci;
		}

		/// <summary>
		/// 是否匹配硬體ID
		/// </summary>
		public bool checkPLF(string hostID, string hostName)
		{
			// When the stored HostID equals the given one, the check passes without looking at MAC
			// or host name. Otherwise the stored MAC must be found by checkMACAddress, and the
			// host names must match without regard to case. For example, a different HostID with
			// MAC found and "PC01" against "pc01" returns true.
			if( clientInfo.HostID != hostID )
			{
				if(!GUtilCtrl.getInstance().checkMACAddress(clientInfo.ClientMac))
				{
					Logger.getInstance().logMsg("[失敗] PolicyLicenseFile 驗証錯誤.(MAC:" + clientInfo.ClientMac + ")");
					return false;
				}
				else if( clientInfo.WindowHostName.ToLower() != hostName.ToLower() )
				{
					Logger.getInstance().logMsg("[失敗] PolicyLicenseFile 驗証錯誤.(HostName:" + 
						clientInfo.WindowHostName + ", clientHostName:" + hostName + ")");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Does not consult HostID. The login name must equal "ExecutiveOfficer" exactly, including
		/// case, and then the MAC and host-name checks from checkPLF apply. Each failure is logged
		/// before returning false.
		/// </summary>
		public bool checkPLF_CEO( string hostName )
		{
			if ( this.clientInfo.WindowLoginName != "ExecutiveOfficer" )
			{
				Logger.getInstance().logMsg("[失敗] PolicyLicenseFile 驗証錯誤.(WindowLoginName:" + clientInfo.WindowLoginName + ")");
				return false;
			}
			else if(!GUtilCtrl.getInstance().checkMACAddress(this.clientInfo.ClientMac))
			{
				Logger.getInstance().logMsg("[失敗] PolicyLicenseFile 驗証錯誤.(MAC:" + clientInfo.ClientMac + ")");
				return false;
			}
			else if ( this.clientInfo.WindowHostName.ToLower() != hostName.ToLower() )
			{
				Logger.getInstance().logMsg("[失敗] PolicyLicenseFile 驗証錯誤.(HostName:" + clientInfo.WindowHostName + ", clientHostName:" + hostName + ")");
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Checks only the stored MAC and a case-insensitive host-name match, and logs nothing on
		/// failure.
		/// </summary>
		public bool checkPLF_SDK( string hostName )
		{
			if(!GUtilCtrl.getInstance().checkMACAddress(this.clientInfo.ClientMac))
			{
				return false;
			}
			else if ( this.clientInfo.WindowHostName.ToLower() != hostName.ToLower() )
			{
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// update後，刪除舊的plf
		/// </summary>
		public bool deletePLF()
		{
			// Returns false only when the file is missing. The file is read first so that
			// licenseID is known and returnPLF can record it. Errors from reading or returning are
			// logged and ignored, and the file is deleted either way.
			if (!File.Exists(this.licenseFilename))
			{
				return false;
			}
			try
			{
				// Loading the file here overwrites this instance's fields and appends to its
				// lists.
				this.readFromFile();
				this.returnPLF();
			}
			catch (Exception ex)
			{
				Logger.getInstance().logException(ex);
			}
			File.Delete(this.licenseFilename);
			return true;
		}

		/// <summary>
		/// 退回離線授權，記錄至退回列表
		/// </summary>
		public void returnPLF()
		{
			// Does nothing when licenseID is null or empty.
			if (this.licenseID != null && this.licenseID.Length > 0)
			{
				try
				{
					ReturnListCtrl ctrl = new ReturnListCtrl();

					// saveIni runs only when addLicenseID reports true. An exception in this block
					// is logged and does not stop the registry write below.
					if (ctrl.addLicenseID(this.licenseID))
					{
						ctrl.saveIni();
					}
				}
				catch (Exception ex)
				{
					Logger.getInstance().logException(ex);
				}

				//put return information to registry.
				RegCtrl ctrl2 = new RegCtrl();
				// Runs even if the return-list step failed, so the registry always receives the
				// last returned ID.
				ctrl2.setLastReturnID(this.licenseID);

			}
		}

		/// <summary>
		/// Builds the copy from the parameterless constructor. Any field not assigned below keeps
		/// that constructor's default in the copy. The file name is recomputed and then overwritten
		/// with this instance's path.
		/// </summary>
		public PolicyLicenseFile clonePLF()
		{
			PolicyLicenseFile pf = new PolicyLicenseFile();
			pf.licenseFilename = this.licenseFilename;
			pf.licenseID = this.licenseID;
			pf.hostID = this.hostID;
			pf.startTime = this.startTime;
			pf.endTime = this.endTime;
			pf.privateKey = this.privateKey;
			pf.dlpIP = this.dlpIP;
			pf.dlpPort = this.dlpPort;
			pf.dlpProtocol = this.dlpProtocol;
			pf.dlpSSLPort = this.dlpSSLPort;
			pf.webRoot = this.webRoot;
			pf.webPath = this.webPath;
			pf.webUpload = this.webUpload;

			// The nested objects are duplicated through their own clone methods, so editing the
			// copy leaves them unchanged here.
			pf.clientInfo = this.clientInfo.cloneClientInfo();
			pf.userSetting = this.userSetting.cloneUserSetting();
			pf._userTokens = this._userTokens.cloneUserTokens();

			//policys
			if ( this.policys != null )
			{
				pf.policys = new List<SecurityPolicy>();
				foreach(SecurityPolicy p in this.policys)
					pf.policys.Add(p.cloneSecurityPolicy());
			}

			//appHashTable
			if ( this.appHashTable != null )
			{
				pf.appHashTable = new Hashtable();
				// Only the table is new. Each value, the list of hash strings, is the same object
				// in both instances.
				foreach( DictionaryEntry de in this.appHashTable )
					pf.appHashTable[de.Key] = de.Value;
			}

			//packageSetting
			if ( this.packageSetting != null )
			{
				pf.packageSetting = new List<PackageString>();
				foreach(PackageString p in this.packageSetting)
					pf.packageSetting.Add(p.clonePackageString());
			}

			//_roleTokenListCount
			//_roleTokenList
			pf._roleTokenListCount = this._roleTokenListCount;
			if ( this._roleTokenList != null )
			{
				// Copied element by element, so the two instances do not share the array.
				pf._roleTokenList = new int[this._roleTokenList.Length];
				for( int i = 0;i<this._roleTokenList.Length; i++ )
					pf._roleTokenList[i] = this._roleTokenList[i];
			}

			pf.enableScreenWatermark = this.enableScreenWatermark;
			if ( this.screenWMInfo != null )
			{
				pf.screenWMInfo = this.screenWMInfo.cloneWMInfo();
			}

			pf.uiMode = this.uiMode;

			pf.enableCheckExpireFile = this.enableCheckExpireFile;

			pf.isAutoSyncLicense = this.isAutoSyncLicense;
			pf.isAutoSyncConfig = this.isAutoSyncConfig;
			pf.dsMonitor_Port = this.dsMonitor_Port;
			pf.dsMonitor_License_State = this.dsMonitor_License_State;

			return pf;
		}

		/// <summary>
		/// debug 印出檔案內容.
		/// </summary>
		public void debug_dumpToConsole()
		{
			// Reuses the shared stream fields. Decrypted records are printed numbered from 0 until
			// readDESString returns null, at end of file or on an invalid count line. Exceptions
			// are printed and not rethrown.
			try
			{
				fpLog = File.OpenRead(this.licenseFilename);
				fpReader = new System.IO.StreamReader(fpLog);
				int i=0;
				for( string outStr = this.readDESString() ; outStr != null ; outStr = this.readDESString())
				{
					Console.WriteLine(i++ + ".[" + outStr + "]");
				}
				fpReader.Close();
				fpLog.Close();
			}
			catch ( Exception ex )
			{
				Console.WriteLine(ex.ToString());
			}

		}

		/// <summary>
		/// Decrypts each record and encrypts it again into "license.test" in the current working
		/// directory. When no fault occurs, this writes a file with the same records as the source.
		/// </summary>
		public void debug_dumpFile()
		{
			try
			{
				fpWriter = new System.IO.StreamWriter("license.test", false);
				fpLog = File.OpenRead(this.licenseFilename);
				fpReader = new System.IO.StreamReader(fpLog);
				for( string outStr = this.readDESString() ; outStr != null ; outStr = this.readDESString())
				{
					Debug.getInstance().debug(outStr);
					writeDESString(outStr);
				}
				fpReader.Close();
				fpLog.Close();
				fpWriter.Flush();
				fpWriter.Close();
			}
			catch ( Exception ex )
			{
				Debug.getInstance().debug(ex.ToString());
			}
		}
		#endregion

		#region protected method
		protected bool isDebug()
		{
			// Always returns true. The parse methods check Debug.getInstance().isDebug() instead
			// of this.
			return true;
		}

		/// <summary>
		/// Reads the array as pairs, low byte first. For example, {0x41, 0x00, 0x42, 0x00} gives
		/// "AB". The array length should be even, because each step reads index i+1.
		/// </summary>
		public string changeByteToChar(byte[] ary)
		{
			char[] strStr = new char[ary.Length/2];
			for( int i=0; i<ary.Length; i+=2)
			{
				strStr[i/2] = (char)ary[i+1];
				strStr[i/2] = (char)(strStr[i/2] << 8);
				strStr[i/2] = (char)(strStr[i/2] + ary[i]);
			}
			return new System.String(strStr);
		}

		/// <summary>
		/// Inverse of changeByteToChar. Each char becomes its low byte followed by its high byte,
		/// so 'A' becomes 0x41, 0x00.
		/// </summary>
		public byte[] changeCharToByte(string str)
		{
			char[] strStr = str.ToCharArray();
			byte[] aryStr = new byte[strStr.Length * 2];
			int j=0;
			foreach(char c in strStr)
			{
				aryStr[j*2] = (byte)(c & 0xff);
				aryStr[j*2+1] = (byte)((c & 0xff00)>>8);
				j++;
			}
			return aryStr;
		}

		/// <summary>
		/// 讀出一行加密過的字串(會解密)(以換行來區分)
		/// </summary>
		protected string readDESString()
		{
			// Returns null when no reader is open, at end of file, on an empty first line, on a
			// negative byte count or on a non-positive second line. A non-numeric count line
			// throws FormatException, which readFromFile catches. Callers treat null as "no more
			// records".
			if (fpReader == null)
			{
				return null;
			}

			string numStr = fpReader.ReadLine();
			if (numStr == null || numStr.Length == 0)
			{
				return null;
			}

			// This plaintext byte count is passed to decryptString as the length of the result.
			int numBytes = System.Convert.ToInt32(numStr);
			if (numBytes<0)
			{
				return null;
			}

			numStr = fpReader.ReadLine();
			if (numStr == null)
			{
				return null;
			}
			// The encrypted length on the second line is only checked to be positive. It is not
			// otherwise used.
			if (System.Convert.ToInt32(numStr)<=0)
			{
				return null;
			}

			numStr = fpReader.ReadLine();
			if (numStr == null)
			{
				return null;
			}

			ZenraraDES des = new ZenraraDES();
			// The third line is taken as UTF-8 bytes and decrypted with the class key.
			byte[] result = des.decryptString( System.Text.Encoding.UTF8.GetBytes(PolicyFileKey), 
				System.Text.Encoding.UTF8.GetBytes(numStr), numBytes );

			return System.Text.Encoding.UTF8.GetString(result);

		}

		/// <summary>
		/// 寫出一行要加密的字串(會加密)(以換行來區分)
		/// </summary>
		/// <param name="str">要加密寫出的字串</param>
		protected void writeDESString(string str)
		{
			// Nothing is written when there is no writer or the string is null. A null value
			// therefore produces no record at all, and every later record shifts by one position
			// for the reader.
			if (fpWriter == null || str == null)
			{
				return;
			}
			byte[] inputData = System.Text.Encoding.UTF8.GetBytes(str);

			// The record header holds the UTF-8 byte count, not the character count. For example,
			// "abc" writes 3.
			fpWriter.WriteLine(""+inputData.Length); //numBytes

			ZenraraDES des = new ZenraraDES();
			byte[] encryptStr = des.encryptString( System.Text.Encoding.UTF8.GetBytes(PolicyFileKey), inputData, inputData.Length );

			fpWriter.WriteLine(encryptStr.Length);

			// The encrypted bytes are written as UTF-8 text on one line, followed by a line break,
			// which readDESString then reads with ReadLine.
			fpWriter.WriteLine(System.Text.Encoding.UTF8.GetString(encryptStr));

		}

		/// <summary>
		/// 解析 FileHeader 部分
		/// </summary>
		protected int parseFileHeader(string outStr)
		{
			string[] OneLine_FileHeader = outStr.Split(";".ToCharArray());
			this.hostID = OneLine_FileHeader[0];
			this.privateKey = OneLine_FileHeader[1];			
			this.startTime = Convert.ToInt64(OneLine_FileHeader[2]);
			this.endTime = Convert.ToInt64(OneLine_FileHeader[3]);
			int policyCount = Convert.ToInt32(OneLine_FileHeader[4]);

			if (OneLine_FileHeader.Length >= 6)
			{
				this.dlpIP = OneLine_FileHeader[5];
			}

			if (OneLine_FileHeader.Length >= 7)
			{
				this.dlpPort = Convert.ToInt32(OneLine_FileHeader[6]);
			}
			if (OneLine_FileHeader.Length >= 8)
			{
				this.dlpProtocol = (OneLine_FileHeader[7]);
			}
			if (OneLine_FileHeader.Length >= 9)
			{
				this.dlpSSLPort = Convert.ToInt32(OneLine_FileHeader[8]);
				// A positive SSL port wins over the plain port. A value of 0 keeps the port from
				// field 7.
				if (this.dlpSSLPort>0)
				{
					this.dlpPort = this.dlpSSLPort;
				}
			}
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "FileHeader:: HostID:" + this.hostID + ", startTime:" + this.startTime + ", endTime:" + this.endTime + ", dlpIP:" + this.dlpIP + ", dlpPort:" + this.dlpPort + ", dlpProtocol:" + this.dlpProtocol );

			// readFromFile uses this count to know how many policy records follow the user tokens.
			return policyCount;
		}
		/// <summary>
		/// 解析 ClientInfo 部分
		/// </summary>
		protected int parseClientInfo(string outStr)
		{
			// Needs exactly the five fields in the order writeClientInfo emits them. Missing
			// fields throw, and extra fields are ignored.
			string[] OneLine_ClientInfo 		= outStr.Split(";".ToCharArray());
			this.clientInfo.WindowLoginName 	= OneLine_ClientInfo[0];
			this.clientInfo.WindowHostName	= OneLine_ClientInfo[1];
			this.clientInfo.ClientIP			= OneLine_ClientInfo[2];
			this.clientInfo.ClientMac		= OneLine_ClientInfo[3];
			this.clientInfo.HostID			= OneLine_ClientInfo[4];
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "ClientInfo:: WindowLoginName:" + this.clientInfo.WindowLoginName + ", WindowHostName:" + this.clientInfo.WindowHostName + ", ClientIP:" + this.clientInfo.ClientIP + ", ClientMAC:" + this.clientInfo.ClientMac + ", HostID:" + this.clientInfo.HostID );

			return 0;
		}
		/// <summary>
		/// 解析 UserSetting 部分
		/// </summary>
		protected int parseUserSetting(string outStr)
		{
			// The first comma divides the permission flags from the watermark fields. A record
			// without a comma gives -1 here, and Substring then throws. At least five flags are
			// required. Flags 6 to 9 keep their earlier values when absent, which lets shorter
			// records from older writers still load.
			int comma = outStr.IndexOf(',');
			string[] OneLine_UserSetting = outStr.Substring(0, comma).Split(";".ToCharArray());
			// Only the value 1 counts as true. Any other integer gives false.
			this.userSetting.CanLogout 			= Convert.ToInt32(OneLine_UserSetting[0])==1;
			this.userSetting.CanFreeViewer		= Convert.ToInt32(OneLine_UserSetting[1])==1;
			this.userSetting.CanDecryptFiles 	= Convert.ToInt32(OneLine_UserSetting[2])==1;
			this.userSetting.LogoutProtection	= Convert.ToInt32(OneLine_UserSetting[3])==1;
			this.userSetting.AutoUpdate			= Convert.ToInt32(OneLine_UserSetting[4])==1;
			if ( OneLine_UserSetting.Length > 5)
				this.userSetting.CanAuthorizeFiles 	= Convert.ToInt32(OneLine_UserSetting[5])==1;
			if ( OneLine_UserSetting.Length > 6)
				this.userSetting.isDCCMember 		= Convert.ToInt32(OneLine_UserSetting[6])==1;
			if ( OneLine_UserSetting.Length > 7)
				this.userSetting.CanOutofDecrypt 	= Convert.ToInt32(OneLine_UserSetting[7])==1;
			if ( OneLine_UserSetting.Length > 8)
				this.userSetting.CanOutofEncrypt 	= Convert.ToInt32(OneLine_UserSetting[8])==1;

			OneLine_UserSetting = outStr.Substring(comma+1).Split(";".ToCharArray());
			// A new watermark object is made on every parse, so no values carry over from an
			// earlier read. The ten fields must all be present.
			this.userSetting.WMInfo = new WatermarkInfo("", 0, 0,0,0,0,0,0,0, "");
			this.userSetting.WMInfo.FontName		= OneLine_UserSetting[0];
			this.userSetting.WMInfo.FontSize		= Convert.ToInt32(OneLine_UserSetting[1]);
			this.userSetting.WMInfo.ColorR		= Convert.ToInt32(OneLine_UserSetting[2]);
			this.userSetting.WMInfo.ColorG		= Convert.ToInt32(OneLine_UserSetting[3]);
			this.userSetting.WMInfo.ColorB		= Convert.ToInt32(OneLine_UserSetting[4]);
			this.userSetting.WMInfo.HAlign		= Convert.ToInt32(OneLine_UserSetting[5]);
			this.userSetting.WMInfo.VAlign		= Convert.ToInt32(OneLine_UserSetting[6]);
			this.userSetting.WMInfo.Angle		= Convert.ToInt32(OneLine_UserSetting[7]);
			this.userSetting.WMInfo.Opacity		= Convert.ToInt32(OneLine_UserSetting[8]);
			this.userSetting.WMInfo.Text			= OneLine_UserSetting[9];
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "UserSetting:: CanLogout:" + this.userSetting.CanLogout.ToString()  + ", CanFreeViewer:" + this.userSetting.CanFreeViewer.ToString() + ", CandDecryptFiles:" + this.userSetting.CanDecryptFiles.ToString() + ", LogoutProtect:" + this.userSetting.LogoutProtection.ToString() + ", AutoUpdate:" + this.userSetting.AutoUpdate.ToString() );
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "Watermark:: FontName:" + this.userSetting.WMInfo.FontName + ", FontText:" + this.userSetting.WMInfo.Text );

			return 0;
		}
		/// <summary>
		/// 解析 UserToken 部分
		/// </summary>
		protected int parseUserToken(string outStr)
		{
			// Format is write token, read-token count, then that many values. For example,
			// "7;2;11;12" gives WriteToken 7 and ReadTokens [11, 12]. A count larger than the
			// number of remaining fields throws.
			string[] OneLine_UserToken = outStr.Split(";".ToCharArray());
			this._userTokens.WriteToken	= Convert.ToInt32(OneLine_UserToken[0]);
			
			Int32 readSize = Convert.ToInt32(OneLine_UserToken[1]);
			this._userTokens.ReadTokens = new int[readSize];
			for( int i=0; i<readSize; i++ )
			{
				this._userTokens.ReadTokens[i] = Convert.ToInt32(OneLine_UserToken[2+i]);
			}

			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "UserToken:: WriteToken:" + this._userTokens.WriteToken + ", ReadTokenSize:" + readSize );

			return 0;
		}
		/// <summary>
		/// 解析 Policy 的部分
		/// </summary>
		protected SecurityPolicy parseSecurityPolicy(string outStr)
		{
			// Uses the first three fields: application, extension and the access flags as a long.
			// Any further fields are ignored.
			string[] OneLine_Policys 		= outStr.Split(";".ToCharArray());
			
			SecurityPolicy sp = new SecurityPolicy();

			sp.ApplicationName 	= OneLine_Policys[0];
			sp.ExtensionName	= OneLine_Policys[1];
			sp.AccessFlags		= Convert.ToInt64(OneLine_Policys[2]);
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "SecurityPolicy:: Application:" + sp.ApplicationName + ", Ext:" + sp.ExtensionName + ", AccessFlags:" + sp.AccessFlags );

			return sp;
		}
		#endregion
		
		#region 檢查 license 檔案是否為最新的

		/*
		 * 檢查離線license並讀檔(上層負責移除失效檔的動作)
		 * return : 
		 * 0 : 存在, 且為該機器的目前版本
		 * 其他: 錯誤(檔案不存在, 此機器沒有 license, 版本不吻合, 讀取失敗)
		 */
		public int readFromFile(string hostID, string hostName)
		{
			// The fields are already loaded from the file when the host check runs, so a failed
			// check returns -1 with the instance still filled.
			int retCode = readFromFile();

			if ( 0 != retCode )
				return retCode;

			if( ! checkPLF(hostID, hostName) )
				return -1; 

			return 0;
		}

		//==========================================================
		// 解析 Session.
		//==========================================================
		public int parseSession(string outStr, bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Called with the opening marker record already read. A matching section reader
			// consumes the body, and then the loop below skips to the identical closing marker. An
			// unknown marker gets no reader, and its whole body is skipped up to its closing
			// record. For example, "[Session][DSSetting]", "2", "[Session][DSSetting]": the reader
			// takes "2" and the loop finds the closing marker.
			if ( isDebug )
				srcStr = srcStr + outStr + "\n";

			// The markers are compared exactly, so each one can match at most one branch. A
			// failing reader's code is returned at once.
			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_RoleTokenList)==0)
			{
				int retCode = this.session_readRoleTokenList(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_Package)==0)
			{
				int retCode = this.session_readPackage(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_ScreenWatermark)==0)
			{
				int retCode = this.session_readScreenWMInfo(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_DSSetting)==0)
			{
				int retCode = this.session_readDSSetting(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_Expire)==0)
			{
				int retCode = this.session_readExpire(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_AutoSyncLicense)==0)
			{
				int retCode = this.session_readAutoSyncLicense(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_DSMonitor)==0)
			{
				int retCode = this.session_readDSMonitor(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_WebPath)==0)
			{
				int retCode = this.session_readWebPath(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_LicenseInfo)==0)
			{
				int retCode = this.session_readLicenseInfo(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}

			if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_SessionData)==0)
			{
				int retCode = this.session_readSessionData(isDebug, ref srcStr, ref debugStr);
				if ( retCode != 0 )
				{
					return retCode;
				}
			}
            if (outStr.CompareTo(PolicyLicenseFile.PolicyFileSession_AlertRule) == 0)
            {
                int retCode = this.session_readAlertRules(isDebug, ref srcStr, ref debugStr);
                if (retCode != 0)
                {
                    return retCode;
                }
            }

			// Records left over by a reader are skipped here. Reaching end of file before an
			// identical marker record returns -1, which fails the whole read.
			for (
				string nextStr = readDESString() ;
				null!=nextStr ;
				nextStr = readDESString() )
			{
					if (nextStr.CompareTo(outStr)==0)
					{
						return 0;
					}
			}
			return -1;
		}

		//==========================================================
		// Session::RoleTokenList of *.plf file
		//==========================================================
		/// <summary>
		/// Server Token設定的讀取
		/// </summary>
		public int session_readRoleTokenList(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Format is a count record and then one role ID per record. The array is sized from
			// the count before any ID is read, so a short file leaves it partly filled and the
			// method returns -1.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][RoleTokenList] - roleToken-Count.";
				}
				return -1;
			}

			this._roleTokenListCount = Convert.ToInt32(outStr);
			this._roleTokenList = new int[this._roleTokenListCount];
			
			if ( isDebug )
				srcStr = srcStr + "  [RoleTokenList] Count:" + this._roleTokenListCount + "\n";
			
			for( int i=0 ; i < _roleTokenListCount ; i++ )
			{
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [Session][RoleTokenList] - [" + i + "] roleID";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "  [RoleTokenList] RoleID:" + outStr + "\n";

				this._roleTokenList[i] = Convert.ToInt32(outStr);
			}
			return 0;
		}
		//==========================================================
		// Session::Package of *.plf file
		//==========================================================
		/// <summary>
		/// 列印套件設定的讀取
		/// </summary>
		public int session_readPackage(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Format is a count record and then one package name per record. Names are appended to
			// packageSetting without clearing it first, and each one is marked as checked.
			string outStrPackage = readDESString();
			if ( outStrPackage == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][Package] - Setting-Count.";
				}
				return -1;
			}

			int pkgCount = Convert.ToInt32(outStrPackage);
			
			if ( isDebug )
				srcStr = srcStr + "  [RoleTokenList] Setting Count:" + pkgCount + "\n";
			
			for( int i=0 ; i < pkgCount ; i++ )
			{
				outStrPackage = readDESString();
				if ( outStrPackage == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [Session][Package] - [" + i + "] PackageString";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr +"  [" + i + "] PackageString:" + outStrPackage + "\n";

				PackageString ps = new PackageString();
				ps.packageName = outStrPackage;
				ps.isCheck = true;
				this.packageSetting.Add(ps);
			}
	
			return 0;
		}

		//==========================================================
		// Session::ScreenWatermark of *.plf file
		//==========================================================
		public int session_readScreenWMInfo(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// One record of ten ';' fields, in the same order as the user watermark in
			// parseUserSetting.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][ScreenWatermark] - ScreenWatermark Info.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [ScreenWatermark] " + outStr + "\n";

			string[] OneLine_ScreenWMInfo = outStr.Split(";".ToCharArray());

			this.screenWMInfo = new WatermarkInfo("", 0, 0,0,0,0,0,0,0, "");
			this.screenWMInfo.FontName		= OneLine_ScreenWMInfo[0];
			this.screenWMInfo.FontSize		= Convert.ToInt32(OneLine_ScreenWMInfo[1]);
			this.screenWMInfo.ColorR		= Convert.ToInt32(OneLine_ScreenWMInfo[2]);
			this.screenWMInfo.ColorG		= Convert.ToInt32(OneLine_ScreenWMInfo[3]);
			this.screenWMInfo.ColorB		= Convert.ToInt32(OneLine_ScreenWMInfo[4]);
			this.screenWMInfo.HAlign		= Convert.ToInt32(OneLine_ScreenWMInfo[5]);
			this.screenWMInfo.VAlign		= Convert.ToInt32(OneLine_ScreenWMInfo[6]);
			this.screenWMInfo.Angle		= Convert.ToInt32(OneLine_ScreenWMInfo[7]);
			this.screenWMInfo.Opacity		= Convert.ToInt32(OneLine_ScreenWMInfo[8]);
			this.screenWMInfo.Text			= OneLine_ScreenWMInfo[9];

			// Having this section is what turns the flag on. writeToFile writes the section only
			// while the flag is true, so the flag survives a write and read cycle.
			this.enableScreenWatermark = true;

			return 0;
		}

		//==========================================================
		// Session::DSSetting of *.plf file
		//==========================================================
		/// <summary>
		/// UIMode設定的讀取
		/// </summary>
		public int session_readDSSetting(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// A single integer record. Non-numeric text throws, and readFromFile turns that into
			// -1.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][DSSetting] - uiMode.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [DSSetting] UIMode:" + outStr + "\n";

			this.uiMode = Convert.ToInt32( outStr );
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "DSSetting:: uiMode:" + uiMode );

			return 0;
		}

		//==========================================================
		// Session::Expire of *.plf file
		//==========================================================
		/// <summary>
		/// Expire設定的讀取
		/// </summary>
		public int session_readExpire(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// One integer record. Only the value 1 enables the check, so "0" or "2" both give
			// false.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][Expire] - enable check expire file.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [Expire] EnableCheckExpireFile:" + outStr + "\n";

			this.enableCheckExpireFile = (Convert.ToInt32( outStr ) == 1);
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "Expire:: enableCheckExpireFile:" + this.enableCheckExpireFile );

			return 0;
		}


		//==========================================================
		// Session::AutoSyncLicense of *.plf file
		//==========================================================
		/// <summary>
		/// AutoSyncLicense設定的讀取
		/// </summary>
		public int session_readAutoSyncLicense(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Two integer records in a fixed order: the license flag, then the config flag, each
			// true only for 1. writeAutoSyncLicense writes them in the same order.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][AutoSyncLicense] - isAutoSyncLicense.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [AutoSyncLicense] isAutoSyncLicense:" + outStr + "\n";

			this.isAutoSyncLicense = (Convert.ToInt32( outStr ) == 1);
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "AutoSyncLicense:: isAutoSyncLicense:" + this.isAutoSyncLicense );

			outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][AutoSyncLicense] - isAutoSyncConfig.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [AutoSyncLicense] isAutoSyncConfig:" + outStr + "\n";

			this.isAutoSyncConfig = (Convert.ToInt32( outStr ) == 1);
			
			if ( Debug.getInstance().isDebug() )
				Debug.getInstance().debug( "AutoSyncLicense:: isAutoSyncConfig:" + this.isAutoSyncConfig );

			return 0;
		}

		//==========================================================
		// Session::DSMonitor of *.plf file
		//==========================================================
		/// <summary>
		/// DSMonitor設定的讀取
		/// </summary>
		public int session_readDSMonitor(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Two integer records: the monitor port, then the license state. The order matches
			// writeDSMonitor.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][DSMonitor] - dsMonitor_Port.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [DSMonitor] Port:" + outStr + "\n";

			this.dsMonitor_Port = Convert.ToInt32( outStr );
			
			outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][DSMonitor] - dsMonitor_License_State.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [DSMonitor] License_State:" + outStr + "\n";

			this.dsMonitor_License_State = Convert.ToInt32( outStr );
			
			return 0;
		}

		//==========================================================
		// Session::WebPath of *.plf file
		//==========================================================
		/// <summary>
		/// WebPath設定的讀取
		/// </summary>
		public int session_readWebPath(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// Three text records, stored as read: the root, the servlet path and the upload path.
			// getWebPath and getUploadWebPath build their results from these.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][WebPath] - webRoot.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [WebPath] WebRoot:" + outStr + "\n";

			this.webRoot = outStr;

			outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][WebPath] - webPath.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [WebPath] WebPath:" + outStr + "\n";

			this.webPath = outStr;

			outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][WebPath] - webUpload.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [WebPath] WebUpload:" + outStr + "\n";

			this.webUpload = outStr;

			return 0;
		}

		//==========================================================
		// Session:: for offline agent
		//==========================================================
		public int session_readLicenseInfo(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// A single record that becomes licenseID. returnPLF and deletePLF use it to record the
			// returned license.
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [LicenseInfo](LicenseID).";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [LicenseInfo] LicenseID:" + outStr + "\n";

			this.licenseID = outStr;

			return 0;
		}


		/// <summary>
		/// Two records in a fixed order. The license type is parsed as an int, and the idle timeout
		/// as a long.
		/// </summary>
		public int session_readSessionData(bool isDebug, ref string srcStr, ref string debugStr)
		{
			string outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][SessionData](LicenseType).";
				}
				return -1;
			}
			if ( isDebug )
				srcStr = srcStr + "  [Session][SessionData] licenseTypw:" + outStr + "\n";

			this.licenseType = Convert.ToInt32(outStr);

			outStr = readDESString();
			if ( outStr == null )
			{
				if ( isDebug )
				{
					debugStr = "Can not read [Session][SessionData] - idleTimeOut.";
				}
				return -1;
			}

			if ( isDebug )
				srcStr = srcStr + "  [SessionData] idleTimeOut:" + outStr + "\n";

			this.idleTimeOut = Convert.ToInt64(outStr);

			return 0;
		}

        /// <summary>
        /// Clears the given list in place and refills it. The first ';' field is a count. When it
        /// is positive, every remaining field becomes one ClientAlertRule, without comparing their
        /// number to the count. "2;a;b" gives two rules, and "0" or "0;x" leaves the list empty.
        /// </summary>
        private void stringToRules(List<ClientAlertRule> list, string outStr)
        {
            list.Clear();
            string[] strArr = outStr.Split(";".ToCharArray());
            if (Convert.ToInt32(strArr[0]) > 0)
            {
                for (int i = 1; i < strArr.Length; i++)
                {
                    list.Add(new ClientAlertRule(strArr[i]));
                }
            }
        }

        /// <summary>
        /// for offline use, include alert rules setting - read
        /// </summary>
        public int session_readAlertRules(bool isDebug, ref string srcStr, ref string debugStr)
        {
            // Three records, in the order decrypt, delete, copy, matching writeAlertRules. Each is
            // parsed by stringToRules into its list. A missing record returns -1, and any lists
            // already filled keep their new contents.
            string outStr = readDESString();
            if (outStr == null)
            {
                if (isDebug)
                {
                    debugStr = "Can not read [Session][AlertRule](alert_DecryptRules).";
                }
                return -1;
            }
            if (isDebug)
                srcStr = srcStr + "  [Session][AlertRule] alert_DecryptRules:" + outStr + "\n";

            stringToRules(alert_DecryptRules, outStr);
            outStr = readDESString();
            if (outStr == null)
            {
                if (isDebug)
                {
                    debugStr = "Can not read [Session][AlertRule](alert_DeleteRules).";
                }
                return -1;
            }
            if (isDebug)
                srcStr = srcStr + "  [Session][AlertRule] alert_DeleteRules:" + outStr + "\n";

            stringToRules(alert_DeleteRules, outStr);
            outStr = readDESString();
            if (outStr == null)
            {
                if (isDebug)
                {
                    debugStr = "Can not read [Session][AlertRule](alert_CopyRules).";
                }
                return -1;
            }
            if (isDebug)
                srcStr = srcStr + "  [Session][AlertRule] alert_CopyRules:" + outStr + "\n";

            stringToRules(alert_CopyRules, outStr);
            return 0;
        }

		/// <summary>
		/// Convenience overload that keeps no debug text. It returns 0 on success and -1 on any
		/// failure.
		/// </summary>
		public int readFromFile()
		{
			string srcStr = "";
			string debugStr = "";
			return readFromFile(false, ref srcStr, ref debugStr);
		}

		/// <summary>
		/// 讀出一個離線 license的檔案
		/// return 0 : 成功
		/// 其他: [負值]失敗.
		/// </summary>
		public int readFromFile(bool isDebug, ref string srcStr, ref string debugStr)
		{
			// With isDebug set, srcStr collects the decrypted records as readable text. debugStr
			// holds the reason for the first failure that was detected.
			srcStr = "";

			// The only failure checked before any stream is opened.
			if (!File.Exists(licenseFilename))
			{
				if ( isDebug )
				{
					debugStr = "Can not find the policy file.(" + this.licenseFilename + ")";
				}
				return -1;
			}

			// From here on, the finally block closes the reader and the stream on every return
			// path, including the early -1 returns.
			fpLog = File.OpenRead(this.licenseFilename);

			fpReader = new System.IO.StreamReader(fpLog);
			try
			{
				string outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [PolicyFileVersion].";
					}
					return -1;
				}

				if ( isDebug )
					srcStr = srcStr + "[PolicyFileVersion] " + outStr + "\n";
				//檢查檔案內容
				if (outStr != PolicyLicenseFile.PolicyFileVersion)
				{
					Logger.getInstance().logMsg("[離線 license 檔]離線 license 檔分析錯誤, 自動刪除該檔案.[暫不刪除檔案.](" + outStr + ")");
					return -1;
				}
				
				//==========================================================
				// 解析 FileHeader
				//==========================================================
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [FileHeader].";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "[FileHeader] " + outStr + "\n";

				// The count is kept until the user tokens are read, because the policy records
				// come right after them.
				int policyCount = this.parseFileHeader(outStr);
				
				//==========================================================
				// 解析 ClientInfo
				//==========================================================
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [ClientInfo].";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "[ClientInfo] " + outStr + "\n";

				this.parseClientInfo(outStr);
				//==========================================================
				// 解析 UserSetting
				//==========================================================
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [UserSetting].";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "[UserSetting] " + outStr + "\n";			
				
				// The parse results are not checked. Parse errors come back as exceptions, which
				// the catch below turns into -1.
				this.parseUserSetting(outStr);
				//==========================================================
				// 解析 UserToken
				//==========================================================
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [UserTokens].";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "[UserToken] " + outStr + "\n";

				this.parseUserToken(outStr);
				//==========================================================
				// 解析 Policy
				//==========================================================
				if ( isDebug )
					srcStr = srcStr + "[Policy] Count:" + policyCount + "\n";

				// Reads exactly policyCount records. Policies are appended to policys without
				// clearing it, so reading twice into one instance gives duplicates.
				for( int i=0;i < policyCount; i++ )
				{
					outStr = readDESString();
					if ( outStr == null )
					{
						if ( isDebug )
						{
							debugStr = "Can not read [Policy].";
						}
						return -1;
					}
					if ( isDebug )
						srcStr = srcStr + "  [" + i + "] " + outStr + "\n";

					policys.Add(this.parseSecurityPolicy(outStr));
				}
				//==========================================================
				// 解析 App Hash Code
				//==========================================================
				outStr = readDESString();
				if ( outStr == null )
				{
					if ( isDebug )
					{
						debugStr = "Can not read [App Hash Code Count].";
					}
					return -1;
				}
				if ( isDebug )
					srcStr = srcStr + "[App] Count:" + outStr + "\n";

				// Format is the key count, then for each key the key record, a hash count and that
				// many hash records. Each key maps to a List<string>, which is what writeToFile
				// casts the values back to.
				int countApp = Convert.ToInt32(outStr);
				for( int j=0; j < countApp; j++ )
				{
					string keyTemp = readDESString(); //key
					if ( keyTemp == null )
					{
						if ( isDebug )
						{
							debugStr = "Can not read [App Hash KeyTemp].";
						}
						return -1;
					}
					if ( isDebug )
						srcStr = srcStr + "  [" + j + "][KeyTemp] " + keyTemp + "\n";

					outStr = readDESString();
					if ( outStr == null )
					{
						if ( isDebug )
						{
							debugStr = "Can not read [App Count].";
						}
						return -1;
					}
					if ( isDebug )
						srcStr = srcStr + "  [" + j + "][HashCode] Count:" + outStr + "\n";

					int countAppHash = Convert.ToInt32(outStr);
					List<string> vecAppHash = new List<string>();
					for( int k=0; k < countAppHash; k++ )
					{
						outStr = readDESString();
						if ( outStr == null )
						{
							if ( isDebug )
							{
								debugStr = "Can not read [App Hash].";
							}
							return -1;
						}
						if ( isDebug )
							srcStr = srcStr + "    [" + k + "][HashCode] " + outStr + "\n";

						vecAppHash.Add(outStr);
					}
					// Hashtable.Add throws on a duplicate key or on a key already loaded, and the
					// catch below turns that into -1.
					this.appHashTable.Add(keyTemp, vecAppHash);
				}

				
				//==========================================================
				// 解析  Session
				//==========================================================
				for (
					string nextStr = readDESString() ;
					null!=nextStr ;
					nextStr = readDESString() )
				{
					// Records that start with the section prefix go to parseSession. Any other
					// record is read as a bare package count for files without a Package marker.
					// That many names are read, and the loop then stops, so any records after them
					// are not parsed.
					if (nextStr.StartsWith(PolicyLicenseFile.PolicyFileSession_Session))
					{
						int retCode1 = parseSession( nextStr, isDebug, ref srcStr, ref debugStr );
						if ( retCode1 != 0 )
						{
							return retCode1;
						}
					}
					else if ( nextStr != null )
					{	/* for backward compatible (package 不會為null,除非下列block/[outStr]都取不到值) */
						// A record that is neither a marker nor a number throws FormatException
						// here, and the read ends with -1.
						int papSessionCount = Convert.ToInt32( nextStr );
						for( int i=0; i<papSessionCount; i++ )
						{
							outStr = readDESString();
							if ( outStr == null ) 
							{
								return -1;
							}

							PackageString ps = new PackageString();
							ps.packageName = outStr;
							ps.isCheck = true;
							if(Debug.getInstance().isDebug())
								Debug.getInstance().debug("PackageSetting:: PackageString:" + ps.packageName);
							this.packageSetting.Add(ps);
						}
						break;
					}
				}
				//==========================================================

			}
			catch ( Exception ex)
			{
				// Any exception from parsing, such as bad numbers, missing fields or duplicate
				// keys, is logged and reported as -1.
				if ( isDebug )
				{
					debugStr = ex.Message + System.Environment.NewLine + ex.StackTrace;
				}
				Logger.getInstance().logException(ex);
				return -1;
			}
			finally
			{
				fpReader.Close();
				fpLog.Close();
			}
			return 0;
		}
		#endregion

		#region 寫入 license 檔案
		/// <summary>
		/// 寫出 FileHeader 部分
		/// </summary>
		protected int writeFileHeader()
		{
			// Writes nine fields when dlpIP is set and five otherwise, matching the optional
			// fields in parseFileHeader. The policy count comes from policys.Count, so writeToFile
			// must then emit exactly that many policy records.
			string outStr = "";
			if ( this.dlpIP != null && dlpIP.Length > 0)
			{
				outStr = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}",
										hostID, 
										privateKey, 
										startTime, 
										endTime, 
										policys.Count,
										dlpIP,
										dlpPort,
										dlpProtocol,
										dlpSSLPort);
			}
			else
			{
				outStr = string.Format("{0};{1};{2};{3};{4}",
										hostID, 
										privateKey, 
										startTime, 
										endTime, 
										policys.Count);
			}
			this.writeDESString(outStr);

			return 0;
		}
		/// <summary>
		/// 寫出 ClientInfo 部分
		/// </summary>
		protected int writeClientInfo()
		{
			// Returns -1 without writing when clientInfo is null. writeToFile stops on that
			// result.
			if ( clientInfo==null )
				return -1;

			string outStr = string.Format("{0};{1};{2};{3};{4}",
											this.clientInfo.WindowLoginName, 
											this.clientInfo.WindowHostName, 
											this.clientInfo.ClientIP, 
											this.clientInfo.ClientMac, 
											this.clientInfo.HostID);
			this.writeDESString(outStr);

			return 0;
		}
		/// <summary>
		/// 寫出 UserSetting 部分
		/// </summary>
		protected int writeUserSetting()
		{
			// Always writes all nine flags as 1 or 0, then a comma, then the ten watermark fields.
			// parseUserSetting divides the two parts at that comma. WMInfo must be set, or the
			// NullReferenceException is caught by writeToFile and the call returns -1.
			if ( userSetting==null )
				return -1;

			string outStr = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}",
				this.userSetting.CanLogout?1:0, 
				this.userSetting.CanFreeViewer?1:0, 
				this.userSetting.CanDecryptFiles?1:0, 
				this.userSetting.LogoutProtection?1:0, 
				this.userSetting.AutoUpdate?1:0,
				this.userSetting.CanAuthorizeFiles?1:0, 
				this.userSetting.isDCCMember?1:0,
				this.userSetting.CanOutofDecrypt?1:0,
				this.userSetting.CanOutofEncrypt?1:0);

			string outStr2 = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}",
				this.userSetting.WMInfo.FontName, 
				this.userSetting.WMInfo.FontSize, 
				this.userSetting.WMInfo.ColorR, 
				this.userSetting.WMInfo.ColorG, 
				this.userSetting.WMInfo.ColorB, 
				this.userSetting.WMInfo.HAlign, 
				this.userSetting.WMInfo.VAlign, 
				this.userSetting.WMInfo.Angle,
				this.userSetting.WMInfo.Opacity, 
				this.userSetting.WMInfo.Text);

			string outStrAll = outStr + "," + outStr2;

			this.writeDESString(outStrAll);

			return 0;
		}
		/// <summary>
		/// 寫出 UserToken 部分
		/// </summary>
		protected int writeUserToken()
		{
			// Produces write token, count, then each read token. For example, WriteToken 7 with
			// ReadTokens [11, 12] gives "7;2;11;12", the format that parseUserToken expects.
			if ( _userTokens==null )		return -1;

			string outStr = _userTokens.WriteToken + ";" + _userTokens.ReadTokens.Length;
			foreach( Int32 tempInt in _userTokens.ReadTokens )
			{
				outStr = outStr + ";" + tempInt;
			}

			this.writeDESString(outStr);

			return 0;
		}
		/// <summary>
		/// 寫出 ScreenWatermark 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeScreenWMInfo()
		{
			// The opening marker, one body record and the identical closing marker. The reader's
			// skip loop depends on the two markers being equal. screenWMInfo must not be null
			// here.
			writeDESString(PolicyLicenseFile.PolicyFileSession_ScreenWatermark);

			string outStr = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}",
				this.screenWMInfo.FontName, 
				this.screenWMInfo.FontSize, 
				this.screenWMInfo.ColorR, 
				this.screenWMInfo.ColorG, 
				this.screenWMInfo.ColorB, 
				this.screenWMInfo.HAlign, 
				this.screenWMInfo.VAlign, 
				this.screenWMInfo.Angle,
				this.screenWMInfo.Opacity, 
				this.screenWMInfo.Text);

			this.writeDESString(outStr);

			writeDESString(PolicyLicenseFile.PolicyFileSession_ScreenWatermark);

			return 0;
		}

		/// <summary>
		/// 寫出 DSSetting 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeDSSetting()
		{
			// Always written by writeToFile, so uiMode, even -1, is kept between reads.
			writeDESString(PolicyLicenseFile.PolicyFileSession_DSSetting);

			string outStr = ""+ this.uiMode;
			this.writeDESString(outStr);

			writeDESString(PolicyLicenseFile.PolicyFileSession_DSSetting);

			return 0;
		}

		/// <summary>
		/// 寫出 Expire 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeExpire()
		{
			// Encodes the flag as 1 or 0. Reading back gives true only for 1.
			writeDESString(PolicyLicenseFile.PolicyFileSession_Expire);

			string outStr = ""+ (this.enableCheckExpireFile?1:0);
			this.writeDESString(outStr);

			writeDESString(PolicyLicenseFile.PolicyFileSession_Expire);

			return 0;
		}

		/// <summary>
		/// 寫出 AutoSyncLicense 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeAutoSyncLicense()
		{
			// Writes two body records, license flag then config flag, between identical markers.
			writeDESString(PolicyLicenseFile.PolicyFileSession_AutoSyncLicense);

			string outStr = ""+ (this.isAutoSyncLicense?1:0);
			this.writeDESString(outStr);

			outStr = ""+ (this.isAutoSyncConfig?1:0);
			this.writeDESString(outStr);

			writeDESString(PolicyLicenseFile.PolicyFileSession_AutoSyncLicense);

			return 0;
		}

		/// <summary>
		/// 寫出 DSMonitor 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeDSMonitor()
		{
			// Writes the port, then the license state.
			writeDESString(PolicyLicenseFile.PolicyFileSession_DSMonitor);

			string outStr = ""+ this.dsMonitor_Port;
			this.writeDESString(outStr);

			outStr = ""+ this.dsMonitor_License_State;
			this.writeDESString(outStr);

			writeDESString(PolicyLicenseFile.PolicyFileSession_DSMonitor);

			return 0;
		}

		/// <summary>
		/// 寫出 WebPath 部分
		/// for online DS CLIENT
		/// </summary>
		protected int writeWebPath()
		{
			// Writes the three path parts in the order that session_readWebPath reads them.
			writeDESString(PolicyLicenseFile.PolicyFileSession_WebPath);

			this.writeDESString(this.webRoot);
			this.writeDESString(this.webPath);
			this.writeDESString(this.webUpload);

			writeDESString(PolicyLicenseFile.PolicyFileSession_WebPath);

			return 0;
		}

		protected int writeLicenseInfo()
		{
			// Always written, even when licenseID is empty.
			writeDESString(PolicyLicenseFile.PolicyFileSession_LicenseInfo);

			this.writeDESString(this.licenseID);

			writeDESString(PolicyLicenseFile.PolicyFileSession_LicenseInfo);

			return 0;
		}

		protected int writeSessionData()
		{
			// The license type and idle timeout are written as decimal text. The reader parses
			// them as int and long.
			writeDESString(PolicyLicenseFile.PolicyFileSession_SessionData);

			this.writeDESString(""+this.licenseType);
			this.writeDESString(""+this.idleTimeOut);

			writeDESString(PolicyLicenseFile.PolicyFileSession_SessionData);

			return 0;
		}

        /// <summary>
        /// Produces "count;rule;rule..." from each rule's ToString. An empty list gives "0".
        /// stringToRules reverses this, one field per rule, so a rule's text must not contain ';'.
        /// </summary>
        private string rulesToString(List<ClientAlertRule> list)
        {
            string result = "" + list.Count;
            foreach (ClientAlertRule rule in list)
            {
                result += ";" + rule.ToString();
            }
            return result;
        }

        protected int writeAlertRules()
        {
            // Three body records in the order decrypt, delete, copy. Each list must not be null,
            // since rulesToString reads its Count.
            writeDESString(PolicyLicenseFile.PolicyFileSession_AlertRule);

            this.writeDESString(this.rulesToString(this.alert_DecryptRules));
            this.writeDESString(this.rulesToString(this.alert_DeleteRules));
            this.writeDESString(this.rulesToString(this.alert_CopyRules));

            writeDESString(PolicyLicenseFile.PolicyFileSession_AlertRule);

            return 0;
        }

		/// <summary>
		/// Writes to the path the instance was built with.
		/// </summary>
		public int writeToFile()
		{
			return writeToFile(this.licenseFilename);
		}

		/// <summary>
		/// 寫入一個離線 license的檔案
		/// return 0 : 成功
		/// 其他: [負值]失敗.
		/// </summary>
		public int writeToFile(string filename)
		{
			// FileMode.Create empties any existing file before writing. A failure after this point
			// leaves a partly written file and returns -1. The write order below must stay the
			// same as the read order in readFromFile.
			fpLog = File.Open(filename, FileMode.Create, FileAccess.Write);

			fpWriter = new System.IO.StreamWriter(fpLog);
			try
			{
				// Must be the first record, because the reader checks it before anything else.
				writeDESString(PolicyLicenseFile.PolicyFileVersion);
				//==========================================================
				// 寫出  FileHeader
				//==========================================================
				if ( this.writeFileHeader() != 0 )
				{
					return -1;
				}
				//==========================================================
				// 寫出 ClientInfo
				//==========================================================
				if ( this.writeClientInfo() != 0 )
				{
					return -1;
				}
				//==========================================================
				// 寫出 UserSetting
				//==========================================================
				if ( this.writeUserSetting() != 0 )
				{
					return -1;
				}
				//==========================================================
				// 寫出 UserToken
				//==========================================================
				if ( this.writeUserToken() != 0 )
				{
					return -1;
				}
				//==========================================================
				// 寫出 Policy
				//==========================================================
				if ( policys == null ) 		return -1;
				// Writes one "application;extension;flags" record per policy, the format that
				// parseSecurityPolicy reads.
				foreach(SecurityPolicy policy in policys )
				{
					string outStr = string.Format("{0};{1};{2}", 
						policy.ApplicationName,
						policy.ExtensionName,
						policy.AccessFlags);
					
					this.writeDESString(outStr);
				}

				//==========================================================
				// 寫出 App Hash Code
				//==========================================================
				if ( appHashTable == null ) return -1;
				// Writes the key count, then for each key its name, its hash count and its hashes.
				// Every value must be a List<string>, because any other type throws at the cast.
				this.writeDESString( "" + appHashTable.Count );	//寫出 vec_size
				foreach(string key in appHashTable.Keys)
				{
					this.writeDESString(key); //寫出 key
					List<string> vecAppHash = (List<string>)this.appHashTable[key];

					this.writeDESString(""+vecAppHash.Count); //寫出HashCode 數目
					foreach(string appHash in vecAppHash)
					{	//寫出 HashCode
						this.writeDESString(appHash);
					}
				}
				//==========================================================
				// 寫出 Session
				//==========================================================
				//=====
				//寫出 RoleTokenList
				//=====
				if ( this._roleTokenListCount > 0 )
				{
					// Written only when the count is positive, and the array is indexed up to that
					// count. With a zero count no section appears, and a later read leaves the
					// role list null.
					writeDESString(PolicyLicenseFile.PolicyFileSession_RoleTokenList);
					this.writeDESString("" + this._roleTokenListCount);
					for( int k=0; k<this._roleTokenListCount; k++ )
					{
						this.writeDESString("" + this._roleTokenList[k]);
					}
					writeDESString(PolicyLicenseFile.PolicyFileSession_RoleTokenList);
				}
				//=====
				//寫出 Package
				//=====
				if ( this.packageSetting != null )
				{
					// Written whenever the list exists, even if it is empty. That keeps a later
					// read off the older bare-count branch of the session loop.
					writeDESString(PolicyLicenseFile.PolicyFileSession_Package);
					
					this.writeDESString("" + this.packageSetting.Count);
					for( int k=0; k<this.packageSetting.Count; k++ )
					{
						this.writeDESString(this.packageSetting[k].packageName);
					}
	
					writeDESString(PolicyLicenseFile.PolicyFileSession_Package);
				}

				// Writing this section only when enabled is what lets session_readScreenWMInfo
				// turn the flag back on.
				if ( this.enableScreenWatermark )
				{
					this.writeScreenWMInfo();
				}
				// The remaining sections are always written. Their order does not matter to the
				// reader, since each one is matched by its marker.
				this.writeDSSetting();
				this.writeExpire();
				this.writeAutoSyncLicense();
				this.writeDSMonitor();

				this.writeWebPath();
				this.writeLicenseInfo();
				this.writeSessionData();

                writeAlertRules();
			}
			catch ( Exception ex)
			{
				Logger.getInstance().logException(ex);
				return -1;
			}
			finally
			{
				// Runs on every path once the file is open, so the data is flushed and the handle
				// is released even after a failure.
				fpWriter.Flush();
				fpWriter.Close();
				fpLog.Close();
			}
			return 0;
		}
		#endregion

		#region Agent 從 server 端更新 licese 使用的特殊方法

		/// <summary>
		/// Posts GetUserSessionDataAPI with this instance's clientInfo to "/" plus root plus path.
		/// A non-zero server code is returned as is. Otherwise the named file is downloaded to the
		/// user temp folder, loaded into the given file object and applied. The temp file is
		/// removed in finally on every path.
		/// </summary>
		public int updateOfflineAgentLicenseFromDLP(string ip, int port, string init_webRoot, string init_webPath, string init_webUpload, UserSessionDataFile file, bool isWriteFile )
		{
			string webPath = "/" + init_webRoot + init_webPath;

			string dataPath = null;

			try
			{
				GetUserSessionDataAPI api = new GetUserSessionDataAPI(ip, port, webPath, this.clientInfo);
				api.doPost();
				if ( 0 != api.retCode )
				{
					return api.retCode;
				}

				dataPath = GUtilCtrl.getInstance().getUserTmpPath(api.filename);
				ClientStub.DownloadMethodFile(ip, port, webPath, api.webRoot, api.filename, dataPath);

				if ( File.Exists( dataPath ) )
				{
					file.readFromFile(GUtilCtrl.getInstance().getUserTmpPath(api.filename));
					// The protocol comes from ClientStub.HttpProtocolStr, not from a parameter.
					return updateOfflineAgentLicenseFromUserSessionDataFile(ip, port, ClientStub.HttpProtocolStr, init_webRoot, init_webPath, init_webUpload, file, isWriteFile);
				}
				
				// Returned when the download produced no file.
				return -1;
			}
			catch (Exception ex)
			{
				Logger.getInstance().logException(ex);
				return -1;
			}
			finally
			{
				if ( dataPath != null && File.Exists(dataPath) )
				{
					File.Delete(dataPath);
				}
			}
		}

		public int updateOfflineAgentLicenseFromUserSessionDataFile(string ip, int port, 
			string protocol,
			string init_webRoot, string init_webPath, string init_webUpload, UserSessionDataFile sessionDataFile, bool isWriteFile )
		{
			// dlpSSLPort is set to the same port, so a positive port written in the header still
			// reads back unchanged.
			this.dlpIP = ip;
			this.dlpPort = port;
			this.dlpProtocol = protocol;
			this.dlpSSLPort = port;
			this.webRoot = init_webRoot;
			this.webPath = init_webPath;
			this.webUpload = init_webUpload;

			// These assign references. Setting WMInfo also changes sessionDataFile.userSetting,
			// because it is the same object.
			this.userSetting = sessionDataFile.userSetting;
			this.userSetting.WMInfo = sessionDataFile.userWMInfo;

			this._userTokens = sessionDataFile.userTokens;

			// A null or empty list sets a zero count and a null array, which writeToFile then
			// leaves out.
			if ( sessionDataFile.roleTokenList == null || sessionDataFile.roleTokenList.Length == 0 )
			{
				this._roleTokenListCount = 0;
				this._roleTokenList = null;
			}
			else
			{
				this._roleTokenListCount = sessionDataFile.roleTokenList.Length;
				this._roleTokenList = sessionDataFile.roleTokenList;
			}

			// Policies and packages are cleared and rebuilt from the session data. The lists
			// themselves stay the same objects.
			this.policys.Clear();
			if ( sessionDataFile.serverPolicy != null && sessionDataFile.serverPolicy.Policys != null )
			{
				foreach( SecurityPolicy policy in sessionDataFile.serverPolicy.Policys )
				{
					this.policys.Add(policy);
				}
			}

			// Always emptied, so a file written from here has an app-hash count of 0.
			this.appHashTable = new Hashtable();

			this.packageSetting.Clear();
			if ( sessionDataFile.appPackName != null )
			{
				foreach( string a in sessionDataFile.appPackName )
				{
					PackageString ps = new PackageString();
					ps.isCheck = true;
					ps.packageName = a;
					this.packageSetting.Add(ps);
				}
			}

			this.enableScreenWatermark = sessionDataFile.canScreenWatermark;
			this.screenWMInfo = sessionDataFile.screenWMInfo;

			// The agent type from the session data is mapped through Global.AgentTypeToUIMode. It
			// is not stored directly.
			this.uiMode = Global.AgentTypeToUIMode(sessionDataFile.uiMode);
			// Kept as the opposite of isDCCMember, the same relation used by
			// saveOfflineAgentLicenseFromDLP.
			this.enableCheckExpireFile = ! sessionDataFile.userSetting.isDCCMember;

			this.isAutoSyncLicense = sessionDataFile.isAutoSyncLicense;
			this.isAutoSyncConfig = sessionDataFile.isAutoSyncConfig;

			this.licenseType = sessionDataFile.licenseType;
			this.idleTimeOut = sessionDataFile.idleTimeOut;

			this.alert_DecryptRules = sessionDataFile.decryptRuleList;
			this.alert_DeleteRules = sessionDataFile.deleteRuleList;
			this.alert_CopyRules = sessionDataFile.copyRuleList;

			// When isWriteFile is false, only the in-memory fields change.
			if ( isWriteFile )
			{
				if ( this.writeToFile() != 0 )
					return -1;
			}

			return 0;
		}

		/// <summary>
		/// Posts GetOfflineAgentLicenseWithAppPacksAPI with the given client info and fills the
		/// fields from the response and the arguments. It then always writes the file. It returns
		/// the server code when that is non-zero, and -1 for a null license, a failed write or any
		/// exception.
		/// </summary>
		public int saveOfflineAgentLicenseFromDLP(string ip,int port, 
			string protocol,
			string init_webRoot, string init_webPath, string init_webUpload,
			string L_hostID, string L_privateKey, 
			CClientInfo info,UserTokens tokens,
			int[] roleList, Hashtable appTable, 
			bool enableSWM, WatermarkInfo wmInfo, 
			int nowUIMode, 
			bool canAuthorize, bool enableCEF,
			bool isAutoSyncOfflineLicense, bool isAutoSyncOfflineConfig,
            List<ClientAlertRule> decryptList,
            List<ClientAlertRule> deleteList,
            List<ClientAlertRule> copyList)
		{
			try
			{
				string webPath = "/" + init_webRoot + init_webPath;

				GetOfflineAgentLicenseWithAppPacksAPI api = new GetOfflineAgentLicenseWithAppPacksAPI(
							ip, port, webPath, info);

				api.doPost();
				if ( 0 != api.retCode )
				{
					return api.retCode;
				}

				OfflineAgentLicense offAgentLic = api.offAgentLic;
				if ( offAgentLic == null ) 
				{
					Logger.getInstance().logMsg("saveOfflineAgentLicenseFromDLP-ClientStub.GetOfflineAgentLicenseWithAppPacks- return null OfflineAgentLicense.");
					return -1;
				}

				// Stored before the other fields, so it is written into the LicenseInfo section
				// for returnPLF to use later.
				licenseID = api.offAgentLic.licenseID;

				this.dlpIP = ip;
				this.dlpPort = port;
				this.dlpProtocol = protocol;
				this.dlpSSLPort = port;
				this.webRoot = init_webRoot;
				this.webPath = init_webPath;
				this.webUpload = init_webUpload;

				this.startTime = offAgentLic.StartTime;
				this.endTime = offAgentLic.EndTime;
				this.hostID = L_hostID;
				this.privateKey = L_privateKey;
				this.clientInfo = info;
				// The license's Setting object is used directly, and the two assignments below
				// change it in place.
				this.userSetting = offAgentLic.Setting;
				this._userTokens = tokens;
				
				this.userSetting.CanAuthorizeFiles = canAuthorize;
				
				// Stored as the opposite of enableCEF, which becomes enableCheckExpireFile below,
				// so the two fields stay inverse.
				this.userSetting.isDCCMember = !enableCEF;

				if ( roleList == null || roleList.Length == 0 )
				{
					this._roleTokenListCount = 0;
					this._roleTokenList = null;
				}
				else
				{
					this._roleTokenListCount = roleList.Length;
					this._roleTokenList = roleList;
				}

				
				this.policys.Clear();
				if ( offAgentLic.Policys != null )
				{
					foreach( SecurityPolicy policy in offAgentLic.Policys )
					{
						this.policys.Add(policy);
					}
				}

				// The caller's table is kept by reference. writeToFile casts every value of it to
				// List<string>.
				this.appHashTable = appTable;

				this.packageSetting.Clear();
				if ( offAgentLic.AppPacks != null )
				{
					foreach( string a in offAgentLic.AppPacks )
					{
						PackageString ps = new PackageString();
						ps.isCheck = true;
						ps.packageName = a;
						this.packageSetting.Add(ps);
					}
				}

				this.enableScreenWatermark = enableSWM;
				this.screenWMInfo = wmInfo;

				this.uiMode = nowUIMode;
				this.enableCheckExpireFile = enableCEF;

				this.isAutoSyncLicense = isAutoSyncOfflineLicense;
				this.isAutoSyncConfig = isAutoSyncOfflineConfig;

                // The caller's lists are kept by reference. A later readFromFile on this instance
                // clears and refills those same lists.
                this.alert_DecryptRules = decryptList;
                this.alert_DeleteRules = deleteList;
                this.alert_CopyRules = copyList;

				// Writes to licenseFilename. Any failure there turns into -1 here.
				if ( this.writeToFile() != 0 )
					return -1;

				return 0;
			}
			catch ( Exception ex )
			{
				Logger.getInstance().logException(ex);
				return -1;
			}
		}
		#endregion
	}
}
