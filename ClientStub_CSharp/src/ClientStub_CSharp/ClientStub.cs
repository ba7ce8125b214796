/*
 * Wraps each server operation in one blocking call. A public method builds a single request object
 * from the server's ip, port and webPath plus its own arguments, runs doPost, doPost_NoRes,
 * download or upload on it, and returns one field of that object. Only the method-file downloads
 * catch anything, so request failures otherwise go straight to the caller. Public static fields
 * hold process-wide settings (the owner hook, proxy flag, protocol, timeout), so a change affects
 * every later caller on every thread. The constants fix the integer codes the requests and their
 * results are read against.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using ClientStub_CSharp.com.lanmeno.clientstub.login;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;

using ClientStub_CSharp.com.lanmeno.clientstub.user;
using ClientStub_CSharp.com.lanmeno.clientstub.role;
using ClientStub_CSharp.com.lanmeno.clientstub.token;

using ClientStub_CSharp.com.lanmeno.clientstub.offline;
using ClientStub_CSharp.com.lanmeno.clientstub.log;
using ClientStub_CSharp.com.lanmeno.clientstub.monitor;

using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.jsonfactory;
using ClientStub_CSharp.com.lanmeno.clientstub.recover;

namespace ClientStub_CSharp {
	/// <summary>
	/// Only static members are declared, so the class is used without an instance and all of its
	/// state is shared process-wide.
	/// </summary>
	public class ClientStub {
		/// <summary>
		/// The two protocol numbers differ, 1018 for this stub and 1017 for components. Nothing in
		/// this class compares either one with the value that GetClientStubProtocolVersion returns.
		/// </summary>
		public const int ClientStubProtocolVersion = 1018;
		public const int ComponentProtocolVersion = 1017;

		public const string ClientStubParamKey = "PARAM_KEY_HERE16";

		/// <summary>
		/// -1 has every bit set in two's complement. A bitwise test such as (type &amp;
		/// AGENTTYPE_WRITE) != 0 is therefore true for an unset type, so compare against
		/// AGENTTYPE_UNSET before testing bits.
		/// </summary>
		public const int AGENTTYPE_UNSET = -1; //not setup
		/// <summary>
		/// The agent types are bit flags: READWRITE 0x3 is WRITE 0x1 | READ 0x2. LOGONLY 0x6 is
		/// READ 0x2 | 0x4, so it shares the read bit and lacks the write bit. A mask test for READ
		/// is true for READ, READWRITE and LOGONLY alike, so check for LOGONLY by equality.
		/// </summary>
		public const int AGENTTYPE_WRITE = 0x1;
		public const int AGENTTYPE_READ = 0x2;
		public const int AGENTTYPE_READWRITE = 0x3;
		public const int AGENTTYPE_LOGONLY = 0x6;

		/// <summary>
		/// The login-method values are 1 and 2, which are separate from the login result codes
		/// below even though both groups are small integers.
		/// </summary>
		public const int LOGIN_BY_USER = 1;
		public const int LOGIN_BY_HOST = 2;

		/// <summary>
		/// Success is 1024, well away from the failure codes 1 to 3. A result is therefore either
		/// exactly LOGIN_OK or one of the listed failures, and zero is neither.
		/// </summary>
		public const int LOGIN_OK = 1024;
		public const int LOGIN_NO_LICENSE = 1;
		public const int LOGIN_AUTHENTICATION_FAIL = 2;
		public const int LOGIN_DISABLED = 3;

		// 記錄檔分類
		public const int LOG_CATEGORY_IO = 1;
		/// <summary>
		/// The categories are numbered 1 to 10 with no gaps. Each value is a distinct integer that
		/// a log entry's category can be matched against with a plain equality test.
		/// </summary>
		public const int LOG_CATEGORY_DECRYPT = 2;
		public const int LOG_CATEGORY_FREEVIEWER = 3;
		public const int LOG_CATEGORY_OFFLINEAGENT = 4;
		public const int LOG_CATEGORY_REQDECRYPT = 5;
		public const int LOG_CATEGORY_CMDDECRYPT = 6;
		public const int LOG_CATEGORY_REQFREEVIEWER = 7;
		public const int LOG_CATEGORY_CMDFREEVIEWER = 8;
		//for 客戶端回報

		public const int LOG_CATEGORY_DSMONITOR = 9;
		//for BelrovioU內部記錄

		public const int LOG_CATEGORY_SETFILEROLETOKEN = 10;
		//套用設定黨檔案檔案標籤

		public const int LOG_FREEVIEWER_SUCCESS = 1;
		/// <summary>
		/// The free-viewer result codes use 1 and 2, the same numbers as the decrypt result codes
		/// below, so the log category is needed to tell which meaning a stored 1 or 2 has.
		/// </summary>
		public const int LOG_FREEVIEWER_FAIL = 2;

		public const int LOG_DECRYPT_SUCCESS = 1;
		public const int LOG_DECRYPT_FAIL = 2;

		/// <summary>
		/// This group has only a completion value; no failure value is defined for it.
		/// </summary>
		public const int LOG_SETFILEROLETOKEN_COMPLETE = 1;


		/// <summary>
		/// The horizontal and vertical alignment groups both start center at 1. A horizontal value
		/// of 2 means left while a vertical 2 means top, so the axis decides the meaning.
		/// </summary>
		public const int WATERMARK_HALIGN_CENTER = 1;
		public const int WATERMARK_HALIGN_LEFT = 2;
		public const int WATERMARK_HALIGN_RIGHT = 3;

		public const int WATERMARK_VALIGN_CENTER = 1;
		public const int WATERMARK_VALIGN_TOP = 2;
		public const int WATERMARK_VALIGN_BOTTOM = 3;

		//離線代理模式
		public const int OFFLINEAGENT_STATE_AVAILABLE = 1; // 可用
		/// <summary>
		/// The offline-agent states run 1 to 10. The states 9 and 10 reuse no value from 1 to 8, so
		/// one int field can hold any state without collisions.
		/// </summary>
		public const int OFFLINEAGENT_STATE_REVIEWING = 2; // 待處理
		public const int OFFLINEAGENT_STATE_ACCEPT_NOTACQUIRED = 3;
		public const int OFFLINEAGENT_STATE_REJECT = 4; // 拒絕: 此狀態需確認已透過 getOfflineAgentLicense 取得拒絕內容並確認 ok.
		public const int OFFLINEAGENT_STATE_ACCEPT_ACQUIRED = 5;//核准
		public const int OFFLINEAGENT_STATE_ACCEPT_INUSE = 6;
		public const int OFFLINEAGENT_STATE_ACCEPT_RETURNED = 7;//歸還

		public const int OFFLINEAGENT_STATE_REJECT_ACKED = 8;   //拒絕(詳見 OFFLINEAGENT_STATE_REJECT)

		//下面兩個狀態皆為timeup, 僅以不同常數表示是否已ack過
		//for decryption
		public const int OFFLINEAGENT_STATE_TIMESUP = 9; //(詳見 OFFLINEAGENT_STATE_REJECT)
		public const int OFFLINEAGENT_STATE_TIMESUP_ACKED = 10;

		//for 檔案解密結果
		//timeup 常數, 參考 offlineagentstate常數 OFFLINEAGENT_STATE_TIMESUP, OFFLINEAGENT_STATE_TIMESUP_ACKED
		public const int DECRYPTION_ACCEPTACKED_DECSUCCESS = 1;
		/// <summary>
		/// These decryption results take 1 to 6, which are also valid OFFLINEAGENT_STATE values.
		/// The times-up results borrow 9 and 10 from the state table, and those do not collide with
		/// 1 to 6. A raw int must be read with its context to know which table applies.
		/// </summary>
		public const int DECRYPTION_ACCEPTACKED_DECFAIL = 2;
		public const int DECRYPTION_ACCEPTACKED_PATHNOTMATCH = 3;
		public const int DECRYPTION_ACCEPTACKED_FILENOTMATCH = 4;
		public const int DECRYPTION_ACCEPTACKED_CANCEL = 5;
		public const int DECRYPTION_REJECTACKED = 6;

		//修改密碼
		public const int MODIFYPASSWD_OK = 1024;
		/// <summary>
		/// Zero is a defined failure here (an exception), unlike the login codes, so a
		/// default-initialised int of 0 reads as that failure rather than as success.
		/// </summary>
		public const int MODIFYPASSWD_EXCEPTION = 0;
		public const int MODIFYPASSWD_OLDPASSWD_WRONG = 1;
		public const int MODIFYPASSWD_NOT_MATCH_COMPLEXITY = 2;
		public const int MODIFYPASSWD_DUPLICATE_PASSWORD = 3;

		/// <summary>
		/// Zero is a real unit (day) here, so an unset DateLmt unit field that defaults to 0 is
		/// indistinguishable from an explicit day limit.
		/// </summary>
		public const int DATELMT_UNIT_DAY = 0;
		public const int DATELMT_UNIT_MONTH = 1;
		public const int DATELMT_UNIT_YEAR = 2;


		/****requestform****/
		public const int REQUESTFORM_SEND_FAIL = 1;

		//Server 端 DSRealtimeEvent
		public const int DSEVENT_BROADCAST_MSG = 0;
		/// <summary>
		/// The server event codes run 0 to 10, and broadcast uses 0. A zero event code is therefore
		/// a real event, not an empty marker.
		/// </summary>
		public const int DSEVENT_RELOAD_POLICY = 1;
		public const int DSEVENT_OFFLINEAGENT_REVIEWED = 2;//線下代理核准結果 
		public const int DSEVENT_OFFLINEAGENT_RELAY_REVIEWED = 3;
		public const int DSEVENT_DECRYPTFILES_AUTODECRYPT = 4;
		public const int DSEVENT_DECRYPTFILES_REVIEWED = 5;//gone
		public const int DSEVENT_FREEVIEWER_REVIEWED = 6;//gone

		/// <summary>
		/// The review requests 7 to 9 sit beside the reviewed results 2, 5 and 6. For decrypt files
		/// and free viewer, the request side has its own code distinct from the result side.
		/// </summary>
		public const int DSEVENT_OFFLINEAGENT_REVIEW = 7;
		public const int DSEVENT_DECRYPTFILES_REVIEW = 8;
		public const int DSEVENT_FREEVIEWER_REVIEW = 9;
		public const int DSEVENT_FORCE_TERMINATE = 10;

		//DSMonitor Events for admin 監控belrovio系列程式(ceo,thinclient,monitor,dsclean)
		public const int DSMONITOR_LOG_ENCRYPTION = 101;
		/// <summary>
		/// The monitor log events start at 101, so they cannot collide with the 0 to 10 server
		/// event codes if both travel through the same int.
		/// </summary>
		public const int DSMONITOR_LOG_DECRYPTION = 102;
		public const int DSMONITOR_LOG_FREEVIEWER = 103;

		/// <summary>
		/// A single process-wide hook receives every debug and log call. While it is null, debug
		/// and log output is dropped, isDebug and isTrace report false, supportSSL reports true,
		/// and the protocol version reads 0.
		/// </summary>
		public static IClientStub_Owner clientStubOwner = null;

		/// <summary>
		/// Forwards the message unchanged; nothing is buffered, so messages sent before the owner
		/// is assigned are lost.
		/// </summary>
		public static void debug(String msg) {
			if (clientStubOwner != null) {
				clientStubOwner.debug(msg);
			}
		}

		/// <summary>
		/// string.Format runs before the owner check in the inner call. A malformed format string
		/// or wrong argument count therefore throws FormatException even when no owner is set, and
		/// formatting cost is paid either way.
		/// </summary>
		public static void debug(String msg, params Object[] args) {
			debug(string.Format(msg, args));
		}

		/// <summary>
		/// Passes the exception object itself so the owner can record its type and stack. The
		/// overloads differ only in what is forwarded, and each is silent without an owner.
		/// </summary>
		public static void log(System.Exception ex) {
			if (clientStubOwner != null) {
				clientStubOwner.log(ex);
			}
		}

		public static void log(String msg) {
			if (clientStubOwner != null) {
				clientStubOwner.log(msg);
			}
		}

		/// <summary>
		/// Same formatting rule as the debug overload: formatting happens first, and a format error
		/// throws whether or not anyone is listening.
		/// </summary>
		public static void log(String msg, params Object[] args) {
			log(string.Format(msg,args));
		}

		/// <summary>
		/// Short-circuit &amp;&amp; means the owner is only queried when present, and a missing
		/// owner counts as not debugging.
		/// </summary>
		public static bool isDebug() {
			return ((clientStubOwner != null) && clientStubOwner.isDebug());
		}

		public static bool isTrace() {
			return ((clientStubOwner != null) && clientStubOwner.isTrace());
		}

		/// <summary>
		/// The default is the opposite of isDebug: with no owner this returns true, since ||
		/// short-circuits on the null check. An owner is only consulted when one exists.
		/// </summary>
		public static bool supportSSL() {
			return ((clientStubOwner == null) || clientStubOwner.supportSSL());
		}

		/// <summary>
		/// Returns 0 without an owner. 0 is neither protocol constant declared above, so a caller
		/// can tell that no owner supplied a version.
		/// </summary>
		public static int useClientStubProtocolVer() {
			if (clientStubOwner != null) {
				return clientStubOwner.useClientStubProtocolVer();
			}
			else {
				return 0;
			}
		}
		
		/// <summary>
		/// Process-wide switch; flipping it changes what SystemProxy returns for every caller from
		/// then on.
		/// </summary>
		public static bool UseSystemProxy = false;
		/// <summary>
		/// Each read with the flag on calls WebRequest.GetSystemWebProxy again, so it picks up the
		/// system proxy as it is at that moment. With the flag off it returns null.
		/// </summary>
		public static System.Net.IWebProxy SystemProxy {
			get {
				if (UseSystemProxy) {
					return System.Net.WebRequest.GetSystemWebProxy();
				}
				else {
					return null;
				}
			}
		}

		/// <summary>
		/// Stored as the enum; HttpProtocolStr below is a string view of this same field, so
		/// writing either changes both.
		/// </summary>
		public static HttpProtocol httpProtocol = HttpProtocol.Http;
		public static String HttpProtocolStr {
			// Only two spellings come out: "http" for HttpProtocol.Http and "https" for any other
			// enum value.
			get { return ((httpProtocol == HttpProtocol.Http) ? "http" : "https"); }
			// Only the exact lowercase string "http" selects Http. Everything else, including
			// "HTTP", "Http", an empty string or null, selects Https, so a setter round trip can
			// turn a mistyped value into https.
			set { httpProtocol = ((value == "http") ? HttpProtocol.Http : HttpProtocol.Https); }
		}

		/// <summary>
		/// 100 * 1000 evaluates to 100000. This is a mutable public static, so changing it changes
		/// the value every later reader sees.
		/// </summary>
		public static int WebRequestTimeout = 100 * 1000;

		/// <summary>
		/// Typical wrapper: construct the request with its arguments, post synchronously, then read
		/// the result field. If doPost throws, the exception propagates and no default value is
		/// returned.
		/// </summary>
		public static bool IsThinClientHost(String ip, int port, String webPath, CClientInfo clientInfo, CClientAgentInfo agentInfo) {
			IsThinClientHostAPI api = new IsThinClientHostAPI(ip, port, webPath, clientInfo, agentInfo);
			api.doPost();
			return api.retBoolean;
		}

		/// <summary>
		/// Same as IsThinClientHost, but with the Slave request class; the arguments and result
		/// field are identical.
		/// </summary>
		public static bool IsThinClientHostSlave(String ip, int port, String webPath, CClientInfo clientInfo, CClientAgentInfo agentInfo) {
			IsThinClientHostSlaveAPI api = new IsThinClientHostSlaveAPI(ip, port, webPath, clientInfo, agentInfo);
			api.doPost();
			return api.retBoolean;
		}

		/// <summary>
		/// The method is returned as a long. It is the request's loginMethod field as filled in by
		/// doPost, with no mapping to the LOGIN_BY_* constants here.
		/// </summary>
		public static long GetLoginMethod(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetLoginMethodAPI api = new GetLoginMethodAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.loginMethod;
		}

		/// <summary>
		/// The user, NT-domain and host login families each come in three variants differing only
		/// in the request class. The ThinClient variants additionally forward a sessionId. Each
		/// returns the request's retCode untouched.
		/// </summary>
		public static int UserLogin(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo) {
			UserLoginAPI api = new UserLoginAPI(ip, port, webPath, username, passwd, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int UserLoginSlave(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo) {
			UserLoginSlaveAPI api = new UserLoginSlaveAPI(ip, port, webPath, username, passwd, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int UserLoginThinClient(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo, String sessionId) {
			UserLoginThinClientAPI api = new UserLoginThinClientAPI(ip, port, webPath, username, passwd, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Takes a domain server name in place of a password. Otherwise it follows the same
		/// construct, post, return-retCode pattern as UserLogin.
		/// </summary>
		public static int NTDomainLogin(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo) {
			NTDomainLoginAPI api = new NTDomainLoginAPI(ip, port, webPath, username, domainSvrName, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int NTDomainLoginSlave(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo) {
			NTDomainLoginSlaveAPI api = new NTDomainLoginSlaveAPI(ip, port, webPath, username, domainSvrName, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int NTDomainLoginThinClient(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo, String sessionId) {
			NTDomainLoginThinClientAPI api = new NTDomainLoginThinClientAPI(ip, port, webPath, username, domainSvrName, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Host login sends only the client info, with no user credentials. It returns retCode like
		/// the user logins.
		/// </summary>
		public static int HostLogin(String ip, int port, String webPath, CClientInfo clientInfo) {
			HostLoginAPI api = new HostLoginAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int HostLoginSlave(String ip, int port, String webPath, CClientInfo clientInfo) {
			HostLoginSlaveAPI api = new HostLoginSlaveAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.retCode;
		}

		public static int HostLoginThinClient(String ip, int port, String webPath, CClientInfo clientInfo, String sessionId) {
			HostLoginThinClientAPI api = new HostLoginThinClientAPI(ip, port, webPath, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		public static String GetPrivateKey(String ip, int port, String webPath) {
			GetPrivateKeyAPI api = new GetPrivateKeyAPI(ip, port, webPath);
			api.doPost();
			return api.privateKey;
		}

		/// <summary>
		/// Differs from GetPrivateKey only in sending an account and password along with the
		/// request; both return the privateKey field.
		/// </summary>
		public static String GetPrivateKeyWithAuth(String ip, int port, String webPath, String account, String passwd) {
			GetPrivateKeyWithAuthAPI api = new GetPrivateKeyWithAuthAPI(ip, port, webPath, account, passwd);
			api.doPost();
			return api.privateKey;
		}

		public static long GetConnectionInterval(String ip, int port, String webPath) {
			GetConnectionIntervalAPI api = new GetConnectionIntervalAPI(ip, port, webPath);
			api.doPost();
			return api.interval;
		}

		/// <summary>
		/// Count and list are two separate round trips. Nothing here checks that GetPolicyCount
		/// agrees with the number of entries ListPolicys later returns, and the same holds for
		/// every Get…Count / List… pair in this class.
		/// </summary>
		public static int GetPolicyCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetPolicyCountAPI api = new GetPolicyCountAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.count;
		}

		public static SecurityPolicys ListPolicys(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListPolicysAPI api = new ListPolicysAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.securityPolicys;
		}

		public static int GetAppCount(String ip, int port, String webPath) {
			GetAppCountAPI api = new GetAppCountAPI(ip, port, webPath);
			api.doPost();
			return api.count;
		}

		/// <summary>
		/// Returns the apps array as the request object holds it; the array is not copied here.
		/// </summary>
		public static String[] ListApps(String ip, int port, String webPath) {
			ListAppsAPI api = new ListAppsAPI(ip, port, webPath);
			api.doPost();
			return api.apps;
		}

		public static int GetAppHashCodeCount(String ip, int port, String webPath, String appName) {
			GetAppHashCodeCountAPI api = new GetAppHashCodeCountAPI(ip, port, webPath, appName);
			api.doPost();
			return api.count;
		}

		public static String[] ListAppHashCodes(String ip, int port, String webPath, String appName) {
			ListAppHashCodesAPI api = new ListAppHashCodesAPI(ip, port, webPath, appName);
			api.doPost();
			return api.appHashcodes;
		}

		public static int GetAppPackCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetAppPackCountAPI api = new GetAppPackCountAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.count;
		}

		public static String[] ListAppPacks(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListAppPacksAPI api = new ListAppPacksAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.appPacks;
		}

		public static UserSetting GetUserSetting(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserSettingAPI api = new GetUserSettingAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.setting;
		}

		/// <summary>
		/// Fetches one setting with its own request instead of reading it from GetUserSetting, so
		/// each call costs a full round trip.
		/// </summary>
		public static bool GetUserSetting_CanAuthorizeFiles(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserSetting_CanAuthorizeFilesAPI api = new GetUserSetting_CanAuthorizeFilesAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.canAuthorizeFiles;
		}

		public static bool GetUserSetting_IsDCCMember(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserSetting_IsDCCMemberAPI api = new GetUserSetting_IsDCCMemberAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.isDccMember;
		}

		public static ClientEvtLogSetting GetClientEvtLogSetting(String ip, int port, String webPath) {
			GetClientEvtLogSettingAPI api = new GetClientEvtLogSettingAPI(ip, port, webPath);
			api.doPost();
			return api.logSetting;
		}

		public static DateLmt GetOfflineAgentLmt(String ip, int port, String webPath) {
			GetOfflineAgentLmtAPI api = new GetOfflineAgentLmtAPI(ip, port, webPath);
			api.doPost();
			return api.dateLmt;
		}

		public static DateLmt GetReadOnlyFileLmt(string ip, int port, string webPath) {
			GetReadOnlyFileLmtAPI api = new GetReadOnlyFileLmtAPI(ip, port, webPath);
			api.doPost();
			return api.dateLmt;
		}

		public static void LogClientIOs(String ip, int port, String webPath, LogInfoForClientIO[] logInfos) {
			// Throws System.Exception on every call without contacting the server. The message
			// names LogClientIOAPI as the class to use instead, and every other method here with a
			// "舊的 api" message behaves the same way.
			throw new Exception("舊的 api. 請改用 LogClientIOAPI 來傳送 io logs.");
		}

		public static bool CanRequestOfflineAgent(String ip, int port, String webPath, CClientInfo clientInfo) {
			CanRequestOfflineAgentAPI api = new CanRequestOfflineAgentAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.canRequest;
		}

		public static bool CanReturnOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo) {
			throw new Exception("舊的 api. 請改用 CanReturnOfflineAgentLicenseAPI.");
		}

		/// <summary>
		/// Returns the raw state int, to be read against the OFFLINEAGENT_STATE_* constants 1 to
		/// 10.
		/// </summary>
		public static int GetOfflineAgentState(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetOfflineAgentStateAPI api = new GetOfflineAgentStateAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.state;
		}

		public static OfflineAgentLicense GetOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetOfflineAgentLicenseAPI api = new GetOfflineAgentLicenseAPI(ip, port, webPath, clientInfo);
			api.doPost();

			return api.offAgentLic;
		}

		/// <summary>
		/// Same request shape as GetOfflineAgentLicense but with a different request class. Both
		/// return an OfflineAgentLicense from the offAgentLic field.
		/// </summary>
		public static OfflineAgentLicense GetOfflineAgentLicenseWithAppPacks(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetOfflineAgentLicenseWithAppPacksAPI api = new GetOfflineAgentLicenseWithAppPacksAPI(ip, port, webPath, clientInfo);
			api.doPost();

			return api.offAgentLic;
		}

		public static int GetReqOfflineAgentLicFileCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetReqOfflineAgentLicFileCountAPI api = new GetReqOfflineAgentLicFileCountAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.count;
		}

		/// <summary>
		/// Uses the ListReqOfflineAgentLicFiles2API class, while the matching count method uses the
		/// non-2 class.
		/// </summary>
		public static OfflineAgentLicFileInfo[] ListReqOfflineAgentLicFiles(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListReqOfflineAgentLicFiles2API api = new ListReqOfflineAgentLicFiles2API(ip, port, webPath, clientInfo);
			api.doPost();
			return api.fileItems;
		}

		//client 方----------------------------
		public static void FireOfflineAgentAck(String ip, int port, String webPath, CClientInfo clientInfo, String hostID) {
			// doPost_NoRes is used and no field is read afterwards, so the method returns nothing.
			FireOfflineAgentAckAPI api = new FireOfflineAgentAckAPI(ip, port, webPath, clientInfo, hostID);
			api.doPost_NoRes();
		}

		public static void DownloadOfflineAgentLicFile(String ip, int port, String webPath, CClientInfo clientInfo, String hostID, String destPath, String filename) {
			// Uses doPost rather than download(), unlike the DownloadDS* methods, and returns
			// nothing.
			DownloadOfflineAgentLicFileAPI api = new DownloadOfflineAgentLicFileAPI(ip, port, webPath, clientInfo, hostID, destPath, filename);
			api.doPost();
		}

		public static void ReturnOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo) {
			// Always throws; the message points callers at ReturnOfflineAgentLicenseAPI.
			throw new Exception("舊的 api. 請改用 ReturnOfflineAgentLicenseAPI.");
		}

		//user
		public static int GetUserGroupCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserGroupCountAPI api = new GetUserGroupCountAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.count;
		}

		public static DSGroup[] ListUserGroups(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListUserGroupsAPI api = new ListUserGroupsAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.groups;
		}

		public static int GetCanDecryptUserCount(String ip, int port, String webPath) {
			GetCanDecryptUserCountAPI api = new GetCanDecryptUserCountAPI(ip, port, webPath);
			api.doPost();
			return api.count;
		}

		public static UserInfo[] ListCanDecryptUsers(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListCanDecryptUsersAPI api = new ListCanDecryptUsersAPI(ip, port, webPath);
			api.doPost();
			return api.users;
		}

		public static void LogClientFreeViewers(String ip, int port, String webPath, LogInfoForFreeViewer[] logInfos) {
			throw new Exception("舊的 api. 請改用 LogFreeViewerAPI.");
		}

		public static void LogClientDecryptFiles(String ip, int port, String webPath, LogInfoForDecryptFile[] logInfos) {
			throw new Exception("舊的 api. 請改用 LogDecryptFilesAPI.");
		}

		public static bool CanModifyPassword(String ip, int port, String webPath, CClientInfo clientInfo) {
			CanModifyPasswordAPI api = new CanModifyPasswordAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.canModify;
		}

		/// <summary>
		/// Returns retCode to be read against MODIFYPASSWD_*: 1024 means success and 0 to 3 mean
		/// the listed failures.
		/// </summary>
		public static int ModifyPassword(String ip, int port, String webPath, String username, String oldPasswd, String newPasswd) {
			ModifyPasswordAPI api = new ModifyPasswordAPI(ip, port, webPath, username, oldPasswd, newPasswd);
			api.doPost();
			return api.retCode;
		}

		//other
		public static int GetDisconnectDuration(String ip, int port, String webPath) {
			GetDisconnectDurationAPI api = new GetDisconnectDurationAPI(ip, port, webPath);
			api.doPost();
			return api.duration;
		}

		public static void Logout(String ip, int port, String webPath, CClientInfo clientInfo) {
			LogoutAPI api = new LogoutAPI(ip, port, webPath, clientInfo);
			// Logout and Logout2 both use doPost_NoRes. Logout2 differs by sending a sessionID.
			api.doPost_NoRes();
		}

		public static void Logout2(String ip, int port, String webPath, CClientInfo clientInfo, String sessionID) {
			Logout2API api = new Logout2API(ip, port, webPath, clientInfo, sessionID);
			api.doPost_NoRes();
		}

		public static void IsAlive(String ip, int port, String webPath) {
			IsAliveAPI api = new IsAliveAPI(ip, port, webPath);
			// The request is posted for its side effect only; no field is read. A failure surfaces
			// only as an exception from doPost.
			api.doPost();
		}

		public static void KeepAlive(String ip, int port, String webPath, CClientInfo clientInfo) {
			KeepAliveAPI api = new KeepAliveAPI(ip, port, webPath, clientInfo);
			api.doPost();
		}

		public static void BelroVioKeepAlive(String ip, int port, String webPath, CClientInfo clientInfo) {
			// Pure alias: it forwards all four arguments to KeepAlive, so the two behave
			// identically.
			KeepAlive(ip, port, webPath, clientInfo);
		}

		public static DSEvent[] KeepAliveWithEvents(String ip, int port, String webPath, CClientInfo clientInfo) {
			throw new Exception("舊的 api. 請改用 KeepAliveWithEvents2API.");
		}

		public static DSEvent[] KeepAliveWithEvents2(String ip, int port, String webPath, CClientInfo clientInfo, String sessionID) {
			// The only keep-alive here that returns data: the dsEvents array from the request,
			// whose event codes are the DSEVENT_* values.
			KeepAliveWithEvents2API api = new KeepAliveWithEvents2API(ip, port, webPath, clientInfo, sessionID);
			api.doPost();
			return api.dsEvents;
		}

		//token
		public static UserTokens GetUserTokens(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserTokensAPI api = new GetUserTokensAPI(ip, port, webPath, clientInfo);
			api.doPost();

			return api.tokens;
		}

		public static int GetTokenNameCount(String ip, int port, String webPath) {
			GetTokenNameCountAPI api = new GetTokenNameCountAPI(ip, port, webPath);
			api.doPost();

			return api.count;
		}

		public static Hashtable ListTokenNames(String ip, int port, String webPath) {
			ListTokenNamesAPI api = new ListTokenNamesAPI(ip, port, webPath);
			api.doPost();

			return api.tokenNames;
		}

		public static String GetTokenNameByID(String ip, int port, String webPath, int tokenId) {
			// Downloads the whole name table on every call, then looks up the boxed int tokenId. A
			// missing key gives null, because the Hashtable indexer returns null and casting null
			// to string succeeds. A non-string value makes the cast throw InvalidCastException.
			Hashtable hash = ListTokenNames(ip, port, webPath);
			return (string)hash[tokenId];
		}

		/// <summary>
		/// Create, modify and delete each return the request's retCode. Modify and delete identify
		/// the token by its int ID, and create by name and description.
		/// </summary>
		public static int CreateToken(String ip, int port, String webPath, String name, String desc) {
			CreateTokenAPI api = new CreateTokenAPI(ip, port, webPath, name, desc);
			api.doPost();

			return api.retCode;
		}

		public static int ModifyToken(String ip, int port, String webPath, int tokenID, String name, String desc) {
			ModifyTokenAPI api = new ModifyTokenAPI(ip, port, webPath, tokenID, name, desc);
			api.doPost();

			return api.retCode;
		}

		public static int DeleteToken(String ip, int port, String webPath, int tokenID) {
			DeleteTokenAPI api = new DeleteTokenAPI(ip, port, webPath, tokenID);
			api.doPost();

			return api.retCode;
		}

		public static Hashtable ListSecuLvlNames(String ip, int port, String webPath) {
			ListSecuLvlNamesAPI api = new ListSecuLvlNamesAPI(ip, port, webPath);
			api.doPost();

			return api.secuLvlNames;
		}

		//upload
		public static String UploadFiles(String ip, int port, String webPath, String[] filenames, UploadProgressChangedEventHandler progressHandler=null, UploadFileCompletedEventHandler completedHandler=null) {
			// Delegates with an empty uploadId, passing the optional progress and completion
			// handlers through; both default to null.
			return UploadFilesByUploadID(ip, port, webPath, filenames, "", progressHandler, completedHandler);
		}

		//upload w/ specified uploadID
		public static String UploadFilesByUploadID(String ip, int port, String webPath, String[] filenames, String uploadId, UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null)
		{
			// Uses upload() rather than doPost, and returns its string result directly instead of
			// reading a field.
			UploadFilesByUploadIDAPI upAPI = new UploadFilesByUploadIDAPI(ip, port, webPath, filenames, uploadId, progressHandler, completedHandler);
			return upAPI.upload();
		}

		public static int GetReqDecryptFileCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			// Both this method and ListReqDecryptFiles always throw and point at
			// ListReqDecryptFiles2API. Unlike the free-viewer group below, no working decrypt-file
			// list method exists in this class.
			throw new Exception("舊的 api. 請改用 ListReqDecryptFiles2API.");
		}

		public static DecryptFileItemInfo[] ListReqDecryptFiles(String ip, int port, String webPath, CClientInfo clientInfo) {
			throw new Exception("舊的 api. 請改用 ListReqDecryptFiles2API.");
		}

		public static void FireDecryptFileAck(String ip, int port, String webPath, CClientInfo clientInfo, String fileItemId, int ackType) {
			// Posts with doPost_NoRes, so the ack gets no answer back. ackType is forwarded as
			// given, with no range check here.
			FireDecryptFileAckAPI api = new FireDecryptFileAckAPI(ip, port, webPath, clientInfo, fileItemId, ackType);
			api.doPost_NoRes();
		}

		public static int GetReqFreeViewerFileCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			throw new Exception("舊的 api. 請改用 ListReqFreeViewerFiles2API.");
		}

		public static FreeViewerFileItemInfo[] ListReqFreeViewerFiles(String ip, int port, String webPath, CClientInfo clientInfo) {
			throw new Exception("舊的 api. 請改用 ListReqFreeViewerFiles2API.");
		}

		/// <summary>
		/// The free-viewer list keeps a working "2" wrapper here, while its count and non-2 list
		/// siblings above always throw.
		/// </summary>
		public static FreeViewerFileItemInfo[] ListReqFreeViewerFiles2(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListReqFreeViewerFiles2API api = new ListReqFreeViewerFiles2API(ip, port, webPath, clientInfo);
			api.doPost();
			return api.fileItems;
		}

		public static void FireFreeViewerFileAck(String ip, int port, String webPath, CClientInfo clientInfo, String fileItemId, int ackType) {
			FireFreeViewerFileAckAPI api = new FireFreeViewerFileAckAPI(ip, port, webPath, clientInfo, fileItemId, ackType);
			api.doPost_NoRes();
		}

		public static String GetClientVersion(String ip, int port, String webPath) {
			GetClientVersionAPI api = new GetClientVersionAPI(ip, port, webPath);
			api.doPost();

			return api.version;
		}

		/// <summary>
		/// Each X64 method mirrors its 32-bit sibling with a separate request class and the same
		/// result field name.
		/// </summary>
		public static String GetClientVersionX64(string ip, int port, string webPath) {
			GetClientVersionX64API api = new GetClientVersionX64API(ip, port, webPath);
			api.doPost();

			return api.version;
		}

		public static String GetDownloadClientUrl(String ip, int port, String webPath) {
			GetDownloadClientUrlAPI api = new GetDownloadClientUrlAPI(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static String GetDownloadClientUrlX64(string ip, int port, string webPath) {
			GetDownloadClientUrlX64API api = new GetDownloadClientUrlX64API(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static String DownloadDSFile(String ip, int port, String webPath, String destPath) {
			DownloadDSFileAPI api = new DownloadDSFileAPI(ip, port, webPath, destPath);
			// download() runs first. download_filename is then read from the request object, and
			// it is the only result returned.
			api.download();

			return api.download_filename;
		}

		public static String DownloadDSFileX64(String ip, int port, String webPath, String destPath)
		{
			DownloadDSFileX64API api = new DownloadDSFileX64API(ip, port, webPath, destPath);
			api.download();

			return api.download_filename;
		}

		//取得雲端特定config檔案的sha1-base64 code
		public static String GetClientConfigFileSignature(String ip, int port, String webPath, String filename) {
			GetClientConfigFileSignatureAPI api = new GetClientConfigFileSignatureAPI(ip, port, webPath, filename);
			api.doPost();

			return api.fileSignature;
		}

		//取得雲端下載config資料夾的urlpath
		public static String GetDownloadConfigUrlPath(String ip, int port, String webPath) {
			GetDownloadConfigUrlPathAPI api = new GetDownloadConfigUrlPathAPI(ip, port, webPath);
			api.doPost();

			return api.urlPath;
		}

		public static void DownloadDSConfigFile(String ip, int port, String webPath, String destPath, String filename)
		{
			// Uses DownloadDSConfig5FileAPI, the same class as DownloadDSConfig5File below, so the
			// two methods issue the same request for the same arguments.
			DownloadDSConfig5FileAPI api5 = new DownloadDSConfig5FileAPI(ip, port, webPath, destPath, filename);
			api5.download();
		}

		public static String DownloadDSConfigRegFile(String ip, int port, String webPath, String destPath) {
			// Always throws; no replacement class is named in the message.
			throw new Exception("舊的 api.");
		}

		public static String GetDownloadViewerUrl(String ip, int port, String webPath) {
			GetDownloadViewerUrlAPI api = new GetDownloadViewerUrlAPI(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static String GetDownloadViewerUrlX64(string ip, int port, string webPath)
		{
			GetDownloadViewerUrlX64API api = new GetDownloadViewerUrlX64API(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static void DownloadViewerFile(String ip, int port, String webPath, String destPath, String filename) {
			throw new Exception("舊的 api.");
		}

		public static void DownloadViewerFileX64(String ip, int port, String webPath, String destPath, String filename) {
			throw new Exception("舊的 api.");
		}

		public static String GetReadOnlyClientVersion(String ip, int port, String webPath) {
			GetReadOnlyClientVersionAPI api = new GetReadOnlyClientVersionAPI(ip, port, webPath);
			api.doPost();

			return api.version;
		}

		public static String GetReadOnlyClientVersionX64(string ip, int port, string webPath) {
			GetReadOnlyClientVersionX64API api = new GetReadOnlyClientVersionX64API(ip, port, webPath);
			api.doPost();

			return api.version;
		}

		public static String GetDownloadReadOnlyClientUrl(String ip, int port, String webPath) {
			GetDownloadReadOnlyClientUrlAPI api = new GetDownloadReadOnlyClientUrlAPI(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static String GetDownloadReadOnlyClientUrlX64(string ip, int port, string webPath) {
			GetDownloadReadOnlyClientUrlX64API api = new GetDownloadReadOnlyClientUrlX64API(ip, port, webPath);
			api.doPost();

			return api.url;
		}

		public static String DownloadReadOnlyDSFile(String ip, int port, String webPath, String destPath) {
			throw new Exception("舊的 api.");
		}

		public static String DownloadReadOnlyDSFileX64(String ip, int port, String webPath, String destPath) {
			throw new Exception("舊的 api.");
		}

		public static String GetUserAccountByHost(String ip, int port, String webPath, String hostID) {
			GetUserAccountByHostAPI api = new GetUserAccountByHostAPI(ip, port, webPath, hostID);
			api.doPost();
			return api.account;
		}

		public static void AckClientAgentInfo(String ip, int port, String webPath, CClientAgentInfo agentInfo) {
			AckClientAgentInfoAPI api = new AckClientAgentInfoAPI(ip, port, webPath, agentInfo);
			api.doPost_NoRes();
		}

		/// <summary>
		/// The three Update…EndTime methods share the argument set (MAC address, host name,
		/// version) and each returns its own end-time type.
		/// </summary>
		public static CEOAgentEndTime UpdateCEOAgentEndTime(String ip, int port, String webPath, String macAddress, String hostName, String agentVersion) {
			UpdateCEOAgentEndTimeAPI api = new UpdateCEOAgentEndTimeAPI(ip, port, webPath, macAddress, hostName, agentVersion);
			api.doPost();
			return api.ceoAgentEndTime;
		}

		public static ThinClientAgentEndTime UpdateThinClientAgentEndTime(String ip, int port, String webPath, String macAddress, String hostName, String agentVersion) {
			UpdateThinClientAgentEndTimeAPI api = new UpdateThinClientAgentEndTimeAPI(ip, port, webPath, macAddress, hostName, agentVersion);
			api.doPost();
			return api.thinclientAgentEndTime;
		}

		public static DSMonitorEndTime UpdateDSMonitorEndTime(String ip, int port, String webPath, String macAddress, String hostName, String clientVersion) {
			UpdateDSMonitorEndTimeAPI api = new UpdateDSMonitorEndTimeAPI(ip, port, webPath, macAddress, hostName, clientVersion);
			api.doPost();
			return api.dsmonitorEndTime;
		}


		public static void LogDSMonitorEvents(String ip, int port, String webPath, LogInfoForDSMonitor[] logInfos) {
			// Builds and posts in one expression because nothing is read back.
			new LogDSMonitorEventsAPI(ip, port, webPath, logInfos).doPost_NoRes();
		}

		public static int GetUserRoleTokenCount(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetUserRoleTokenCountAPI api = new GetUserRoleTokenCountAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.count;
		}

		/// <summary>
		/// Returns the token IDs as a plain int array, which can be matched against the keys of
		/// ListTokenNames.
		/// </summary>
		public static int[] ListUserRoleTokens(String ip, int port, String webPath, CClientInfo clientInfo) {
			ListUserRoleTokensAPI api = new ListUserRoleTokensAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.tokenIds;
		}

		public static void LogClientSetFileRoleToken(String ip, int port, String webPath, LogInfoForSetFileRoleToken[] logInfos) {
			throw new Exception("舊的 api. 請改用 LogSetFileRoleTokenAPI.");
		}

		public static string[] ListNetworkWorkingFolders(string ip, int port, string webPath) {
			ListNetworkWorkingFoldersAPI api = new ListNetworkWorkingFoldersAPI(ip, port, webPath);
			api.doPost();
			return api.folders;
		}

		/// <summary>
		/// Returns uiMode as a raw int; no constants for it are declared in this class.
		/// </summary>
		public static int GetUIMode(string ip, int port, string webPath, CClientInfo clientInfo) {
			GetUIModeAPI api = new GetUIModeAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.uiMode;
		}

		public static string GetFullClient5Version(string ip, int port, string webPath) {
			GetFullClient5VersionAPI api = new GetFullClient5VersionAPI(ip, port, webPath);
			api.doPost();
			return api.version;
		}

		public static string GetDownloadFullClient5Url(string ip, int port, string webPath) {
			GetDownloadFullClient5UrlAPI api = new GetDownloadFullClient5UrlAPI(ip, port, webPath);
			api.doPost();
			return api.url;
		}

		public static string DownloadFullDS5File(string ip, int port, string webPath, string destPath) {
			// The Full, Advance and ReadOnly "5" downloads all follow DownloadDSFile: call
			// download(), then return download_filename.
			DownloadFullDS5FileAPI api = new DownloadFullDS5FileAPI(ip, port, webPath, destPath);
			api.download();
			return  api.download_filename;
		}
		public static string GetAdvanceClient5Version(string ip, int port, string webPath) {
			GetAdvanceClient5VersionAPI api = new GetAdvanceClient5VersionAPI(ip, port, webPath);
			api.doPost();
			return api.version;
		}
		public static string GetDownloadAdvanceClient5Url(string ip, int port, string webPath) {
			GetDownloadAdvanceClient5UrlAPI api = new GetDownloadAdvanceClient5UrlAPI(ip, port, webPath);
			api.doPost();
			return api.url;
		}
		public static string DownloadAdvanceDS5File(string ip, int port, string webPath, string destPath) {
			DownloadAdvanceDS5FileAPI api = new DownloadAdvanceDS5FileAPI(ip, port, webPath, destPath);
			api.download();
			return api.download_filename;
		}

		public static string GetReadOnlyClient5Version(string ip, int port, string webPath) {
			GetReadOnlyClient5VersionAPI api = new GetReadOnlyClient5VersionAPI(ip, port, webPath);
			api.doPost();
			return api.version;
		}

		public static string GetDownloadReadOnlyClient5Url(string ip, int port, string webPath) {
			GetDownloadReadOnlyClient5UrlAPI api = new GetDownloadReadOnlyClient5UrlAPI(ip, port, webPath);
			api.doPost();
			return api.url;
		}

		public static string DownloadReadOnlyDS5File(string ip, int port, string webPath, string destPath) {
			DownloadReadOnlyDS5FileAPI api = new DownloadReadOnlyDS5FileAPI(ip, port, webPath, destPath);
			api.download();

			return api.download_filename;
		}

		public static string GetDownloadViewer5Url(string ip, int port, string webPath) {
			GetDownloadViewer5UrlAPI api = new GetDownloadViewer5UrlAPI(ip, port, webPath);
			api.doPost();
			return api.url;
		}

		public static string DownloadViewer5File(string ip, int port, string webPath, string destPath) {
			DownloadViewer5FileAPI api = new DownloadViewer5FileAPI(ip, port, webPath, destPath);
			api.download();

			return api.download_filename;
		}

		//取得雲端特定config檔案的sha1-base64 code
		public static String GetClientConfig5FileSignature(String ip, int port, String webPath, String filename) {
			GetClientConfig5FileSignatureAPI api = new GetClientConfig5FileSignatureAPI(ip, port, webPath, filename);
			api.doPost();
			return api.fileSignature;
		}

		//取得雲端下載config資料夾的urlpath
		public static String GetDownloadConfig5UrlPath(String ip, int port, String webPath) {
			GetDownloadConfig5UrlPathAPI api = new GetDownloadConfig5UrlPathAPI(ip, port, webPath);
			api.doPost();
			return api.urlPath;
		}

		public static void DownloadDSConfig5File(String ip, int port, String webPath, String destPath, String filename) {
			DownloadDSConfig5FileAPI api5 = new DownloadDSConfig5FileAPI(ip, port, webPath, destPath, filename);
			api5.download();
		}

		/// <summary>
		/// Takes only the server address, while GetScreenWatermarkSetting also needs client info;
		/// the returned WatermarkInfo carries the settings.
		/// </summary>
		public static bool CanScreenWatermark(String ip, int port, String webPath) {
			CanScreenWatermarkAPI api = new CanScreenWatermarkAPI(ip, port, webPath);
			api.doPost();
			return api.canScreenWatermark;
		}

		public static WatermarkInfo GetScreenWatermarkSetting(String ip, int port, String webPath, CClientInfo clientInfo) {
			GetScreenWatermarkSettingAPI api = new GetScreenWatermarkSettingAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.wmInfo;
		}

		public static string GetUserAccountByClientInfo(string ip, int port, string webPath, CClientInfo clientInfo) {
			GetUserAccountByClientInfoAPI api = new GetUserAccountByClientInfoAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.account;
		}

		public static string GetAgentUninstallPassword(string ip, int port, string webPath) {
			GetAgentUninstallPasswordAPI api = new GetAgentUninstallPasswordAPI(ip, port, webPath);
			api.doPost();
			return api.password;
		}

		/*
		* for belrovio管理者: admin, ceo, dsmonitor, thinclienthost
		*/
		public static int AdminLogin(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo) {
			// Always passes AdminLoginAPI.ToolType_Common as the tool type, so callers cannot
			// choose another one through this method.
			AdminLoginAPI api = new AdminLoginAPI(ip, port, webPath, username, passwd, clientInfo, AdminLoginAPI.ToolType_Common);
			api.doPost();
			return api.retCode;
		}

		public static int GetADDomainType(String ip, int port, String webPath) {
			GetADDomainTypeAPI api = new GetADDomainTypeAPI(ip, port, webPath);
			api.doPost();
			return api.type;
		}

		/// <summary>
		/// Unlike the array-returning list methods, this one returns a generic List taken from
		/// retList.
		/// </summary>
		public static System.Collections.Generic.List<UserInfo> ListAdmin(String ip, int port, String webPath) {
			ListAdminAPI api = new ListAdminAPI(ip, port, webPath);
			api.doPost();
			return api.retList;
		}

		//belrovio client recover file

		//RecoverFileAPI
		public static string Recover_RecoverFile(string ip, int port, string webPath, string fileID, string fileName, string recoverAccountID) {
			// Every Recover_* wrapper returns resultMsg as a string without parsing it. Their time
			// parameters are passed through as strings too, so any format checks happen in the
			// request classes.
			RecoverFileAPI api = new RecoverFileAPI(ip, port, webPath, fileID, fileName, recoverAccountID);
			api.doPost();
			return api.resultMsg;
		}

		//GenerateExpireFileListAPI
		public static int Recover_GenerateExpireFileList(string ip, int port, string webPath) {
			GenerateExpireFileListAPI api = new GenerateExpireFileListAPI(ip, port, webPath);
			api.doPost();
			// Generating the list returns retCode, while the other Recover_* calls return message
			// strings.
			return api.retCode;
		}

		//CancelRecoverFileAPI
		public static string Recover_CancelRecoverFile(string ip, int port, string webPath, string fileID, string cancelAccountID) {
			CancelRecoverFileAPI api = new CancelRecoverFileAPI(ip, port, webPath, fileID, cancelAccountID);
			api.doPost();
			return api.resultMsg;
		}

		//GetExpireFileListMD5API
		public static string Recover_GetExpireFileListMD5(string ip, int port, string webPath) {
			GetExpireFileListMD5API api = new GetExpireFileListMD5API(ip, port, webPath);
			api.doPost();
			return api.resultMsg;
		}

		//QueryRecoverFileAPI
		public static string Recover_QueryRecoverFile(string ip, int port, string webPath, string startTimeLong, string endTimeLong, string filename_filter) {
			QueryRecoverFileAPI api = new QueryRecoverFileAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter);
			api.doPost();
			return api.resultMsg;
		}

		//QueryRecoverFileByFileIDAPI
		public static string Recover_QueryRecoverFileByFileID(string ip, int port, string webPath, string fileID) {
			QueryRecoverFileByFileIDAPI api = new QueryRecoverFileByFileIDAPI(ip, port, webPath, fileID);
			api.doPost();
			return api.resultMsg;
		}

		//CleanFileMethodAPI
		public static int CleanFileMethod(string ip, int port, string webPath, string filename) {
			// One of two overloads; the other takes a CDlpServer instead of the ip/port/webPath
			// triple. Both return retCode, and the method-file downloads below use each one in
			// their finally blocks.
			CleanFileMethodAPI api = new CleanFileMethodAPI(ip, port, webPath, filename);
			api.doPost();
			return api.retCode;
		}

		//CleanFileMethodAPI
		public static int CleanFileMethod(CDlpServer server, string filename) {
			CleanFileMethodAPI api = new CleanFileMethodAPI(server, filename);
			api.doPost();
			return api.retCode;
		}

		//GetExpireFileListFilenameAPI
		public static string Recover_GetExpireFileListFilename(string ip, int port, string webPath) {
			GetExpireFileListFilenameAPI api = new GetExpireFileListFilenameAPI(ip, port, webPath);
			api.doPost();
			return api.resultMsg;
		}

		//QueryRecoverFileLogAPI
		public static string Recover_QueryRecoverFileLog(string ip, int port, string webPath, string startTimeLong, string endTimeLong, string filename_filter, string recoverAccountID) {
			QueryRecoverFileLogAPI api = new QueryRecoverFileLogAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter, recoverAccountID);
			api.doPost();
			return api.resultMsg;
		}

		//QueryCancelRecoverFileLogAPI
		public static string Recover_QueryCancelRecoverFileLog(string ip, int port, string webPath, string cancelStartTimeLong, string cancelEndTimeLong, string cancelRecoverAccountID, string startTimeLong, string endTimeLong, string recoverAccountID, string filename_filter) {
			QueryCancelRecoverFileLogAPI api = new QueryCancelRecoverFileLogAPI(ip, port, webPath, cancelStartTimeLong, cancelEndTimeLong, cancelRecoverAccountID, startTimeLong, endTimeLong, recoverAccountID, filename_filter);
			api.doPost();
			return api.resultMsg;
		}

		//QueryTraceRecoverFileLogAPI
		public static string Recover_QueryTraceRecoverFileLog(string ip, int port, string webPath, string startTimeLong, string endTimeLong, string filename_filter, string recoverAccountID) {
			QueryTraceRecoverFileLogAPI api = new QueryTraceRecoverFileLogAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter, recoverAccountID);
			api.doPost();
			return api.resultMsg;
		}

		/// <summary>
		/// Returns the server-reported number only; comparing it with ClientStubProtocolVersion is
		/// left to the caller.
		/// </summary>
		public static int GetClientStubProtocolVersion(string ip, int port, string webPath) {
			GetClientStubProtocolVersionAPI api = new GetClientStubProtocolVersionAPI(ip, port, webPath);
			api.doPost();
			return api.protocolVersion;
		}

		public static void DownloadMethodFile(String ip, int port, String webPath, String webRoot, String filename, String local_filename) {
			try {
				// File.Delete does not throw when the file is absent, so a first download proceeds
				// normally. A missing directory or a locked file still throws, and that path skips
				// the download but still reaches the cleanup in finally.
				System.IO.File.Delete(local_filename);

				DownloadMethodFileAPI api = new DownloadMethodFileAPI(ip, port, webPath, webRoot, filename, local_filename);
				api.download();
			}
			catch (System.Exception ex) {
				// The exception is logged through the owner hook before it is rethrown, so
				// failures are recorded even when a caller swallows them.
				log(ex);
				throw ex;
			}
			finally {
				try {
					// Runs whether the download succeeded or failed, so the server is asked to
					// clean up filename either way. Cleanup errors are logged and not rethrown, so
					// the caller sees the download's outcome rather than a cleanup failure.
					CleanFileMethod(ip, port, webPath, filename);
				}
				catch (System.Exception ex) {
					log(ex);
				}
			}
		}

		/// <summary>
		/// Same delete, download, cleanup sequence as the ip/port overload, with a CDlpServer
		/// naming the server for both the download and the CleanFileMethod call.
		/// </summary>
		public static void DownloadMethodFile(CDlpServer server, String webRoot, String filename, String local_filename) {
			try {
				System.IO.File.Delete(local_filename);

				DownloadMethodFileAPI api = new DownloadMethodFileAPI(server, webRoot, filename, local_filename);
				api.download();
			}
			catch (System.Exception ex) {
				log(ex);
				throw ex;
			}
			finally {
				try {
					CleanFileMethod(server, filename);
				}
				catch (System.Exception ex) {
					log(ex);
				}
			}
		}

		public static int DownloadMethodFileWithUI(String ip, int port, String webPath, String webRoot, String filename, String local_filename, IWin32Window owner) {
			try {
				System.IO.File.Delete(local_filename);

				DownloadMethodFileAPI api = new DownloadMethodFileAPI(ip, port, webPath, webRoot, filename, local_filename);
				// downloadWithUI's int result is held while finally runs the cleanup, and is
				// returned only afterwards; a cleanup failure cannot replace it.
				return api.downloadWithUI(owner);
			}
			catch (System.Exception ex) {
				log(ex);
				throw ex;
			}
			finally {
				try {
					CleanFileMethod(ip, port, webPath, filename);
				}
				catch (System.Exception ex) {
					log(ex);
				}
			}
		}

		/// <summary>
		/// The CDlpServer form of the UI download. The return value, exception logging and
		/// always-run cleanup behave as in the ip/port form.
		/// </summary>
		public static int DownloadMethodFileWithUI(CDlpServer server, String webRoot, String filename, String local_filename, IWin32Window owner) {
			try {
				System.IO.File.Delete(local_filename);

				DownloadMethodFileAPI api = new DownloadMethodFileAPI(server, webRoot, filename, local_filename);
				return api.downloadWithUI(owner);
			}
			catch (System.Exception ex) {
				log(ex);
				throw ex;
			}
			finally {
				try {
					CleanFileMethod(server, filename);
				}
				catch (System.Exception ex) {
					log(ex);
				}
			}
		}

	} // end of class: ClientStub
}
