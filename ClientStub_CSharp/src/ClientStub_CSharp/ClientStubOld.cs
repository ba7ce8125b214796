using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.IO;
using System.Windows.Forms;

namespace ClientStub_CSharp
{
    /// <summary>
    /// Has no fields and keeps no state across calls. The only ordering rule is inside methods that
    /// call each other, such as the download helpers, which must fetch a path before downloading
    /// and therefore cost two round trips.
    /// </summary>
    public class ClientStubOld
    {

        /// <summary>
        /// IsThinClientHostAPI sends the request when doPost runs, and retBoolean is read only
        /// afterwards. Reading the field before doPost would return whatever value the API object
        /// starts with, not the server's answer.
        /// </summary>
        public static bool IsThinClientHost(String ip, int port, String webPath, CClientInfo clientInfo, CClientAgentInfo agentInfo)
        {

			com.lanmeno.clientstub.login.IsThinClientHostAPI api = new com.lanmeno.clientstub.login.IsThinClientHostAPI(ip, port, webPath, clientInfo, agentInfo);
			api.doPost();
			return api.retBoolean;
		}

		/// <summary>
		/// Uses the same arguments and flow as IsThinClientHost but goes through
		/// IsThinClientHostSlaveAPI. The two differ only in which API class builds the request.
		/// </summary>
		public static bool IsThinClientHostSlave(String ip, int port, String webPath, CClientInfo clientInfo, CClientAgentInfo agentInfo)
        {

			com.lanmeno.clientstub.login.IsThinClientHostSlaveAPI api = new com.lanmeno.clientstub.login.IsThinClientHostSlaveAPI(ip, port, webPath, clientInfo, agentInfo);
			api.doPost();
			return api.retBoolean;
		}

		/// <summary>
		/// The long comes straight from the API object's loginMethod field after doPost. This
		/// method does not map or check the value, so callers must know which numbers the server
		/// uses.
		/// </summary>
		public static long GetLoginMethod(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.GetLoginMethodAPI api = new com.lanmeno.clientstub.login.GetLoginMethodAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.loginMethod;
		}

		/// <summary>
		/// Username and password go to UserLoginAPI exactly as given. The integer status is read
		/// from retCode after doPost and returned unchanged, so interpreting success or failure
		/// codes is the caller's job.
		/// </summary>
		public static int UserLogin(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.UserLoginAPI api = new com.lanmeno.clientstub.login.UserLoginAPI(ip, port, webPath, username, passwd, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Same as UserLogin but built by UserLoginSlaveAPI. Arguments and the retCode handling are
		/// identical.
		/// </summary>
		public static int UserLoginSlave(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.UserLoginSlaveAPI api = new com.lanmeno.clientstub.login.UserLoginSlaveAPI(ip, port, webPath, username, passwd, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Same as UserLogin, but also passes sessionId to the thin-client API. Whatever session
		/// value the caller supplies goes to the API object unchanged.
		/// </summary>
		public static int UserLoginThinClient(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo, String sessionId)
        {

			com.lanmeno.clientstub.login.UserLoginThinClientAPI api = new com.lanmeno.clientstub.login.UserLoginThinClientAPI(ip, port, webPath, username, passwd, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Here the second credential argument is a domain server name, not a password. It goes to
		/// NTDomainLoginAPI along with the username and client info, and retCode is returned after
		/// doPost.
		/// </summary>
		public static int NTDomainLogin(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.NTDomainLoginAPI api = new com.lanmeno.clientstub.login.NTDomainLoginAPI(ip, port, webPath, username, domainSvrName, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Slave variant of NTDomainLogin: same arguments and return, with a different API class
		/// building the request.
		/// </summary>
		public static int NTDomainLoginSlave(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.NTDomainLoginSlaveAPI api = new com.lanmeno.clientstub.login.NTDomainLoginSlaveAPI(ip, port, webPath, username, domainSvrName, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Thin-client variant of NTDomainLogin. It adds sessionId and otherwise follows the same
		/// doPost-then-retCode order.
		/// </summary>
		public static int NTDomainLoginThinClient(String ip, int port, String webPath, String username, String domainSvrName, CClientInfo clientInfo, String sessionId)
        {

			com.lanmeno.clientstub.login.NTDomainLoginThinClientAPI api = new com.lanmeno.clientstub.login.NTDomainLoginThinClientAPI(ip, port, webPath, username, domainSvrName, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Sends no user credentials, only the serialized client info, through HostLoginAPI.
		/// retCode is returned as the server's status.
		/// </summary>
		public static int HostLogin(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.HostLoginAPI api = new com.lanmeno.clientstub.login.HostLoginAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Slave variant of HostLogin with identical inputs and result handling.
		/// </summary>
		public static int HostLoginSlave(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			com.lanmeno.clientstub.login.HostLoginSlaveAPI api = new com.lanmeno.clientstub.login.HostLoginSlaveAPI(ip, port, webPath, clientInfo);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Thin-client variant of HostLogin. sessionId is the only extra input.
		/// </summary>
		public static int HostLoginThinClient(String ip, int port, String webPath, CClientInfo clientInfo, String sessionId)
        {

			com.lanmeno.clientstub.login.HostLoginThinClientAPI api = new com.lanmeno.clientstub.login.HostLoginThinClientAPI(ip, port, webPath, clientInfo, sessionId);
			api.doPost();
			return api.retCode;
		}

		/// <summary>
		/// Needs no client info or credentials. The string comes from the API object's privateKey
		/// field after doPost, so a null or empty value reaches the caller unchanged.
		/// </summary>
		public static String GetPrivateKey(String ip, int port, String webPath)
        {

			com.lanmeno.clientstub.client.GetPrivateKeyAPI api = new com.lanmeno.clientstub.client.GetPrivateKeyAPI(ip, port, webPath);
			api.doPost();
			return api.privateKey;
		}

		/// <summary>
		/// Same as GetPrivateKey, but account and passwd are handed to the API object so the
		/// request carries them.
		/// </summary>
		public static String GetPrivateKeyWithAuth(String ip, int port, String webPath, String account, String passwd)
        {

			com.lanmeno.clientstub.client.GetPrivateKeyWithAuthAPI api = new com.lanmeno.clientstub.client.GetPrivateKeyWithAuthAPI(ip, port, webPath, account, passwd);
			api.doPost();
			return api.privateKey;
		}

		/// <summary>
		/// Returns the API object's interval field as a long after doPost. No unit conversion
		/// happens here.
		/// </summary>
		public static long GetConnectionInterval(String ip, int port, String webPath)
        {

			com.lanmeno.clientstub.client.GetConnectionIntervalAPI api = new com.lanmeno.clientstub.client.GetConnectionIntervalAPI(ip, port, webPath);
			api.doPost();
			return api.interval;
		}

		/// <summary>
		/// Template for most of this class. Build a CHttpClient, set the URL, add a "method" item
		/// naming the server operation plus any arguments, post it, and check the reply through
		/// ProtocolVerifier. webPath is appended right after the port, so it has to carry its own
		/// leading slash.
		/// </summary>
		public static int GetPolicyCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetPolicyCount");
			// clientInfo is serialized with ToString, so a null clientInfo throws
			// NullReferenceException here, before any network traffic.
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			// The Post type must be set before Post() runs; every request in this class uses POST
			// form fields, never a query string.
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				// ProtocolVerifier splits the raw reply into an error code and a result message.
				// An error code of 0 is the only value this class treats as success.
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// Int32.Parse throws FormatException for non-numeric text and
					// OverflowException for values outside the int range. Either one leaves
					// through the catch below unchanged.
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					// Every nonzero error code produces the same message, so the server's actual
					// code is not carried in the exception.
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				// Every failure is rethrown, whether from transport, parsing or the protocol check
				// above. Callers never get a sentinel return value from this method.
				throw(ex);
			}
		}



		/// <summary>
		/// Returns a policy sequence number together with a possibly null policy array. It returns
		/// null for the whole result when the reply has no lines at all.
		/// </summary>
		public static SecurityPolicys ListPolicys(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListPolicys");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// The reply is first split on CRLF with empty entries removed. For example,
					// "12\r\nA\r\nB" gives ["12","A","B"].
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						// When the CRLF split leaves exactly one element, the text may be
						// LF-separated, so it is split again on "\n". "12\nA\nB" first gives
						// ["12\nA\nB"] and then ["12","A","B"]. A single genuine line such as "12"
						// stays ["12"].
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					// An empty result message splits into a zero-length array and lands in the
					// else branch, which returns null instead of a SecurityPolicys.
					if ((result != null) && (result.Length > 0))
					{
						// The first line must parse as a 64-bit integer; if it does not,
						// Int64.Parse throws FormatException.
						long policySeq = Int64.Parse(result[0]);
						SecurityPolicy[] ret;
						// The exact pair "seq" then "null" means the server has no policies. The
						// sequence is still returned, with a null array.
						if ((result.Length == 2) && (result[1].Equals("null")))
						{
							ret = null;
						}
						else
						{
							// Every line after the first becomes one policy in order. "12","A","B"
							// gives sequence 12 and two policies. A lone "12" gives an empty
							// array, not null.
							ret = new SecurityPolicy[result.Length -  1];
							for (int i = 1; i < result.Length; i++)
							{
								SecurityPolicy current = new SecurityPolicy();
								current.Parse(result[i]);
								ret[i - 1] = current;
							}
						}
						return new SecurityPolicys(policySeq, ret);
					}
					else
					{
						return null;
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// No client_info is sent, so the count does not depend on which client asks. The reply
		/// must be a plain integer.
		/// </summary>
		public static int GetAppCount(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetAppCount");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the reply lines unchanged. The lone line "null" becomes a null array, and an
		/// empty message becomes a zero-length array.
		/// </summary>
		public static String[] ListApps(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListApps");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries); ;
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					// The "null" marker counts only as the sole line. If "null" appears among
					// other lines, it is returned as an ordinary entry.
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						result = null;
					}
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// appName is posted under the key "appID". The reply is parsed as an int exactly like the
		/// other count calls.
		/// </summary>
		public static int GetAppHashCodeCount(String ip, int port, String webPath, String appName)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" +ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetAppHashCodeCount");
			httpClient.PostItems.Add("appID", appName);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same line handling as ListApps, but for one application passed as "appID". A sole "null"
		/// line means no hash codes, and the result is null.
		/// </summary>
		public static String[] ListAppHashCodes(String ip, int port, String webPath, String appName)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListAppHashCodes");
			httpClient.PostItems.Add("appID", appName);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						result = null;
					}
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Posts the serialized client info and parses the whole result message as an int.
		/// </summary>
		public static int GetAppPackCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetAppPackCount");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// The reply's first line is a sequence value and is not returned. Only the following lines
		/// make up the result, and the sole-"null" rule works on the second line instead.
		/// </summary>
		public static String[] ListAppPacks(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListAppPacks");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}

					// The reply must hold at least one line, and that line must parse as a 64-bit
					// integer. With an empty reply, indexing result[0] throws
					// IndexOutOfRangeException; with non-numeric text, Int64.Parse throws.
					long policySeq = Int64.Parse(result[0]);
					String[] ret;
					// "5","null" gives a null array. Otherwise the remaining lines are copied, so
					// "5","P1","P2" returns ["P1","P2"] and a lone "5" returns an empty array.
					if ((result != null) && (result.Length == 2) && (result[1].Equals("null")))
					{
						ret = null;
					}
					else
					{
						ret = new String[result.Length -  1];
						for (int i = 1; i < result.Length; i++)
						{
							ret[i - 1] = result[i];
						}
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Hands the whole result message to UserSetting.Parse. This method does no line splitting,
		/// so the format is entirely up to that parser.
		/// </summary>
		public static UserSetting GetUserSetting(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserSetting");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					UserSetting userSetting = new UserSetting();
					userSetting.Parse(protocol.GetResultMsg());
					return userSetting;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// The flag is true only when the reply parses to exactly 1. "0" or "2" give false, and
		/// text that is not an integer throws FormatException.
		/// </summary>
		public static bool GetUserSetting_CanAuthorizeFiles(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserSetting_CanAuthorizeFiles");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return (Int32.Parse(protocol.GetResultMsg()) == 1);
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same 1-means-true rule as GetUserSetting_CanAuthorizeFiles, just under a different
		/// method name on the server.
		/// </summary>
		public static bool GetUserSetting_IsDCCMember(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserSetting_IsDCCMember");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return (Int32.Parse(protocol.GetResultMsg()) == 1);
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// No client_info is sent. The result message is parsed in one piece by
		/// ClientEvtLogSetting.Parse.
		/// </summary>
		public static ClientEvtLogSetting GetClientEvtLogSetting(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetClientEvtLogSetting");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					ClientEvtLogSetting result = new ClientEvtLogSetting();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns a DateLmt filled by its own Parse from the whole result message. No client info
		/// goes with the request.
		/// </summary>
		public static DateLmt GetOfflineAgentLmt(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetOfflineAgentLmt");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					DateLmt result = new DateLmt();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same shape as GetOfflineAgentLmt, using the GetReadOnlyFileLmt operation. Both return a
		/// separately parsed DateLmt.
		/// </summary>
		public static DateLmt GetReadOnlyFileLmt(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReadOnlyFileLmt");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					DateLmt result = new DateLmt();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Joins the entries with "\n" and no trailing separator, then posts them under method
		/// LogClientEvents with category 1. The reply is never checked through ProtocolVerifier.
		/// </summary>
		public static void LogClientIOs(String ip, int port, String webPath, LogInfoForClientIO[] logInfos)
        {

			String tmp = "";
			CHttpClient httpClient;
			// A null or empty array returns before any client is created, so no request is sent at
			// all.
			if ((logInfos != null) && (logInfos.Length > 0))
			{
				for (int i = 0; i < logInfos.Length; i++)
				{
					// Each entry is rendered by its own ToString. Three entries a, b, c become
					// "a\nb\nc"; one entry gets no newline.
					tmp += logInfos[i].ToString();
					if (i != logInfos.Length - 1)
					{
						tmp += "\n";
					}
				}
			}
			else
			{
				return;
			}
			httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "LogClientEvents");
			// The category goes as the decimal string "1". The sibling log methods differ mainly
			// in this number and in whether a trailing newline is added.
			httpClient.PostItems.Add("log_category", (1) + "");
			httpClient.PostItems.Add("log_infos", tmp);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				// The reply body is ignored here, so only transport errors raised by Post reach
				// the caller.
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Only the exact reply "N" means false. Any other text, including "n", "" or "0", yields
		/// true.
		/// </summary>
		public static bool CanRequestOfflineAgent(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "CanRequestOfflineAgent");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					if (protocol.GetResultMsg().Equals("N"))
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Uses the same exact-"N" rule as CanRequestOfflineAgent, against the
		/// CanReturnOfflineAgentLicense operation.
		/// </summary>
		public static bool CanReturnOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "CanReturnOfflineAgentLicense");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					if (protocol.GetResultMsg().Equals("N"))
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the server's integer state unchanged. The reply must be a plain integer, or
		/// Int32.Parse throws.
		/// </summary>
		public static int GetOfflineAgentState(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetOfflineAgentState");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// The whole result message is parsed by OfflineAgentLicense.Parse into a new instance each
		/// call.
		/// </summary>
		public static OfflineAgentLicense GetOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetOfflineAgentLicense");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					OfflineAgentLicense result = new OfflineAgentLicense();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Fills the same OfflineAgentLicense type as GetOfflineAgentLicense, so both replies must
		/// use a format that Parse accepts.
		/// </summary>
		public static OfflineAgentLicense GetOfflineAgentLicenseWithAppPacks(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetOfflineAgentLicenseWithAppPacks");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					OfflineAgentLicense result = new OfflineAgentLicense();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Integer count of license files. It is fetched separately from
		/// ListReqOfflineAgentLicFiles, so the two results can disagree if the server's list
		/// changes between calls.
		/// </summary>
		public static int GetReqOfflineAgentLicFileCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReqOfflineAgentLicFileCount");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Unlike most list calls here, the sole "null" line returns an empty array rather than
		/// null. Callers can therefore iterate the result without a null check.
		/// </summary>
		public static OfflineAgentLicFileInfo[] ListReqOfflineAgentLicFiles(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListReqOfflineAgentLicFiles");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return new OfflineAgentLicFileInfo[0];
					}
					// One OfflineAgentLicFileInfo per line, in reply order. An empty message gives
					// a zero-length array, because the loop never runs.
					OfflineAgentLicFileInfo[] ret = new OfflineAgentLicFileInfo[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						OfflineAgentLicFileInfo current = new OfflineAgentLicFileInfo();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Fire-and-forget notice carrying the client info and host_id. The reply is not checked;
		/// only transport failures throw.
		/// </summary>
		public static void FireOfflineAgentAck(String ip, int port, String webPath, CClientInfo clientInfo, String hostID)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "FireOfflineAgentAck");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("host_id", hostID);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Downloads through DownloadFileByPost instead of WebClient, so the same method,
		/// client_info and host_id form fields travel with the file request.
		/// </summary>
		public static void DownloadOfflineAgentLicFile(String ip, int port, String webPath, CClientInfo clientInfo, String hostID, String destPath, String filename)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "DownloadOfflineAgentLicFile");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("host_id", hostID);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				// The path joins destPath, the platform separator and filename; for example
				// "C:\\tmp" and "x.dat" give "C:\\tmp\\x.dat". A destPath that already ends with a
				// separator produces a doubled separator.
				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + filename;
				httpClient.DownloadFileByPost(fullpath);
				// Success is judged only by the file existing at fullpath. Its size and content
				// are not checked.
				if (!File.Exists(fullpath))
				{
					throw(new Exception("Download offline agent license file error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Posts only the method and client info and ignores the reply body. No result is returned.
		/// </summary>
		public static void ReturnOfflineAgentLicense(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ReturnOfflineAgentLicense");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Integer count of the groups tied to the given client info, parsed from the whole result
		/// message.
		/// </summary>
		public static int GetUserGroupCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserGroupCount");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns groups sorted by ID. A sole "null" line returns null, and an empty reply returns
		/// an empty array.
		/// </summary>
		public static DSGroup[] ListUserGroups(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListUserGroups");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					DSGroup[] ret = new DSGroup[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						DSGroup current = new DSGroup();
						current.Parse(result[i]);
						ret[i] = current;
					}
					// Sorting compares upper-cased IDs, so case is ignored: "b","A","c" come out
					// as "A","b","c". Array.Sort is not stable, so IDs that differ only in case
					// may appear in either order.
					Array.Sort(ret, delegate(DSGroup group1, DSGroup group2) { return group1.ID.ToUpper().CompareTo(group2.ID.ToUpper()); });
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Sends only the method name, so the count is the same whichever client asks.
		/// </summary>
		public static int GetCanDecryptUserCount(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetCanDecryptUserCount");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// One UserInfo per reply line, in the order the server sent them. A sole "null" line
		/// returns null instead of an empty array.
		/// </summary>
		public static UserInfo[] ListCanDecryptUsers(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListCanDecryptUsers");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					UserInfo[] ret = new UserInfo[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						UserInfo current = new UserInfo();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Every entry gets a trailing "\n", so two entries become "a\nb\n". A null or empty array
		/// still sends a request, with an empty log_infos field.
		/// </summary>
		public static void LogClientFreeViewers(String ip, int port, String webPath, LogInfoForFreeViewer[] logInfos)
        {

			String tmp = "";
			CHttpClient httpClient;
			if ((logInfos != null) && (logInfos.Length > 0))
			{
				for (int i = 0; i < logInfos.Length; i++)
				{
					tmp += logInfos[i].ToString() + "\n";
				}
			}
			httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "LogClientEvents");
			// Category "3" goes with the same LogClientEvents operation that the other log calls
			// use.
			httpClient.PostItems.Add("log_category", (3) + "");
			httpClient.PostItems.Add("log_infos", tmp);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same as LogClientFreeViewers, with category "2": trailing newline on each entry, and a
		/// request is sent even when the array is empty.
		/// </summary>
		public static void LogClientDecryptFiles(String ip, int port, String webPath, LogInfoForDecryptFile[] logInfos)
        {

			String tmp = "";
			CHttpClient httpClient;
			if ((logInfos != null) && (logInfos.Length > 0))
			{
				for (int i = 0; i < logInfos.Length; i++)
				{
					tmp += logInfos[i].ToString() + "\n";
				}
			}
			httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "LogClientEvents");
			httpClient.PostItems.Add("log_category", (2) + "");
			httpClient.PostItems.Add("log_infos", tmp);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// As with the other yes/no calls, only the exact text "N" is false.
		/// </summary>
		public static bool CanModifyPassword(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "CanModifyPassword");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					if (protocol.GetResultMsg().Equals("N"))
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Two requests in sequence. First GetSSLPort over plain HTTP, then ModifyPassword to the
		/// port that answer selects. A failure in the first step throws before any password is
		/// sent.
		/// </summary>
		public static int ModifyPassword(String ip, int port, String webPath, String username, String oldPasswd, String newPasswd)
        {

			// Definitely assigned before use, because every path through the first try either sets
			// it or throws.
			long sslPort;

			// try get SSL port
			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetSSLPort");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// The port is parsed as a 64-bit integer. Non-numeric text throws
					// FormatException and aborts the call.
					sslPort = Int64.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}

			// try send ModifyPassword
			httpClient = new CHttpClient();
			// A positive SSL port switches to https on that port, keeping the same ip and webPath.
			// Zero or negative falls back to the original http port: a reply of 0 sends to http on
			// port.
			if (sslPort > 0)
			{
				httpClient.Url = "https://" + ip + ":" + sslPort + webPath;
			}
			else
			{
				httpClient.Url = "http://" + ip + ":" + port + webPath;
			}
			httpClient.PostItems.Add("method", "ModifyPassword");
			// Old and new passwords go as ordinary form fields. They travel over HTTPS only when
			// the branch above picked the SSL port.
			httpClient.PostItems.Add("username", username);
			httpClient.PostItems.Add("old_passwd", oldPasswd);
			httpClient.PostItems.Add("new_passwd", newPasswd);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// The server's integer result is returned as is. Interpreting its meaning is
					// left to the caller.
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the integer from the whole result message. No unit conversion happens here.
		/// </summary>
		public static int GetDisconnectDuration(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDisconnectDuration");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Ends the session named by the client info. The reply is not inspected, so only transport
		/// errors throw.
		/// </summary>
		public static void Logout(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "Logout");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Like Logout, but also posts sessionID under method Logout2.
		/// </summary>
		public static void Logout2(String ip, int port, String webPath, CClientInfo clientInfo, String sessionID)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "Logout2");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("sessionID", sessionID);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns nothing: success is simply the absence of an exception. The reply must decode
		/// with error code 0 and a result of exactly 1.
		/// </summary>
		public static void IsAlive(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "IsAlive");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// Any other integer throws "Server no response!", and text that is not an
					// integer throws FormatException first.
					if (Int32.Parse(protocol.GetResultMsg()) != 1)
					{
						throw(new Exception("Server no response!"));
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


		/// <summary>
		/// Same 1-or-throw check as IsAlive, but the client info is posted so the server can tell
		/// which client is still active.
		/// </summary>
		public static void KeepAlive(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "KeepAlive");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					if (Int32.Parse(protocol.GetResultMsg()) != 1)
					{
						throw(new Exception("Server no response!"));
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


		/// <summary>
		/// Delegates to KeepAlive with the same arguments, so it sends the KeepAlive operation, not
		/// a separate one.
		/// </summary>
		public static void BelroVioKeepAlive(String ip, int port, String webPath, CClientInfo clientInfo)
        {
			KeepAlive(ip, port, webPath, clientInfo);
		}

		/// <summary>
		/// A keep-alive that also brings back pending events. Each reply line becomes one DSEvent,
		/// and a sole "null" line means none, returned as null.
		/// </summary>
		public static DSEvent[] KeepAliveWithEvents(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "KeepAliveWithEvents");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					DSEvent[] ret = new DSEvent[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						DSEvent current = new DSEvent();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same as KeepAliveWithEvents, plus a sessionID form field under method
		/// KeepAliveWithEvents2. Each reply line becomes one DSEvent, and a sole "null" line gives
		/// a null array.
		/// </summary>
		public static DSEvent[] KeepAliveWithEvents2(String ip, int port, String webPath, CClientInfo clientInfo, String sessionID)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "KeepAliveWithEvents2");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("sessionID", sessionID);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					DSEvent[] ret = new DSEvent[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						DSEvent current = new DSEvent();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// UserTokens.Parse receives the entire result message; this method does no splitting.
		/// </summary>
		public static UserTokens GetUserTokens(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserTokens");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					UserTokens userTokens = new UserTokens();
					userTokens.Parse(protocol.GetResultMsg());
					return userTokens;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



        /// <summary>
        /// Count of token names, with no client info sent. The result must be an integer.
        /// </summary>
        public static int GetTokenNameCount(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetTokenNameCount");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Builds a table mapping the integer before each line's first ';' to the text after it. A
		/// sole "null" line gives an empty table, never null.
		/// </summary>
		public static Hashtable ListTokenNames(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListTokenNames");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String msg = protocol.GetResultMsg();
					Hashtable ret = new Hashtable();
					String[] result = msg.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						result = null;
					}
					if (result != null)
					{
						for (int i = 0; i < result.Length; i++)
						{
							// Only the first ';' splits the line, so "7;Sales;EU" maps 7 to
							// "Sales;EU". A line with no ';' makes IndexOf return -1, and
							// Substring then throws ArgumentOutOfRangeException.
							int idAndNameSeperatorPos = result[i].IndexOf(";");
							int tokenId = Convert.ToInt32(result[i].Substring(0, idAndNameSeperatorPos));
							String tokenName = result[i].Substring(idAndNameSeperatorPos + 1);
							// Hashtable.Add throws ArgumentException if an ID repeats, which fails
							// the whole call instead of keeping either name.
							ret.Add(tokenId, tokenName);
						}
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Fetches the full table on every call. A missing ID gives null, because the Hashtable
		/// indexer returns null for absent keys. The int lookup key matches because the table keys
		/// were stored as int.
		/// </summary>
		public static String GetTokenNameByID(String ip, int port, String webPath, int tokenId)
        {

			Hashtable tokens = ListTokenNames(ip, port, webPath);
			return (String) (tokens[tokenId]);
		}



		/// <summary>
		/// Posts name and desc and returns the server's integer reply unchanged.
		/// </summary>
		public static int CreateToken(String ip, int port, String webPath, String name, String desc)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "CreateToken");
			httpClient.PostItems.Add("name", name);
			httpClient.PostItems.Add("desc", desc);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


    	/// <summary>
    	/// tokenID is sent as its decimal string; for example, 42 goes as "42". Name and
    	/// description go beside it, and the integer reply is returned.
    	/// </summary>
    	public static int ModifyToken(String ip, int port, String webPath, int tokenID, String name, String desc)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ModifyToken");
			httpClient.PostItems.Add("tokenid", tokenID + "");
			httpClient.PostItems.Add("name", name);
			httpClient.PostItems.Add("desc", desc);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


		/// <summary>
		/// Only the ID is sent, and the integer reply is returned unchanged.
		/// </summary>
		public static int DeleteToken(String ip, int port, String webPath, int tokenID)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "DeleteToken");
			httpClient.PostItems.Add("tokenid", tokenID + "");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Uses the same id;name parsing as ListTokenNames, including the duplicate-ID and
		/// missing-';' exceptions. The local names say token, but the keys come from the
		/// ListSecuLvlNames reply.
		/// </summary>
		public static Hashtable ListSecuLvlNames(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListSecuLvlNames");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String msg = protocol.GetResultMsg();
					Hashtable ret = new Hashtable();
					String[] result = msg.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						result = null;
					}
					if (result != null)
					{
						for (int i = 0; i < result.Length; i++)
						{
							int idAndNameSeperatorPos = result[i].IndexOf(";");
							int tokenId = Convert.ToInt32(result[i].Substring(0, idAndNameSeperatorPos));
							String tokenName = result[i].Substring(idAndNameSeperatorPos + 1);
							ret.Add(tokenId, tokenName);
						}
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Uploads files as a hand-built multipart/form-data POST through WebRequest rather than
		/// CHttpClient. The reply text is returned unless it is empty or "1".
		/// </summary>
		public static String UploadFilesByUploadID(String ip, int port, String webPath, String[] filenames, String uploadId)
        {

			NameValueCollection nvc = new NameValueCollection();
			String url = "http://" + ip + ":" + port + webPath;
			// The boundary is a run of dashes followed by the current tick count in hex, so it
			// changes on every call. It is not checked against the file contents.
			String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

			System.Net.WebRequest request = System.Net.WebRequest.Create(url);
			// A null Proxy makes the request connect directly, bypassing any configured proxy.
			request.Proxy = null;
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + boundary;

			// Add request data
			nvc.Clear();
			nvc.Add("method", "UploadFile");
			nvc.Add("uploadid", uploadId);
			// The whole body, file bytes included, is built in memory before sending. Total upload
			// size is therefore limited by available memory.
			Stream postData = GetPostStream(filenames, nvc, boundary);
			// ContentLength has to be set before GetRequestStream is called. It comes from the
			// finished in-memory stream.
			request.ContentLength = postData.Length;
			Stream requestStream = request.GetRequestStream();
			try
			{
				// GetPostStream leaves the position at the end of what it wrote, so the stream is
				// rewound before copying.
				postData.Position = 0;
				byte[] buffer = new byte[1024];
				int bytesRead = 0;
				// Copies 1024-byte chunks until Read returns 0.
				while ((bytesRead = postData.Read(buffer, 0, buffer.Length)) != 0)
				{
					requestStream.Write(buffer, 0, bytesRead);
				}
			}
			finally
			{
				// Closing the request stream finishes the body; GetResponse below relies on it
				// being complete. The finally closes both streams even if a write fails.
				postData.Close();
				requestStream.Close();
			}

			// upload and receive response
			using (System.Net.WebResponse webResponse = request.GetResponse())
			using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
			{
				String response = sr.ReadToEnd();
				// An empty reply or the exact text "1" means failure. Any other text, such as an
				// identifier the server assigns, is returned to the caller.
				if ((response == null) || (response.Equals("")) || (response.Equals("1")))
				{
					throw(new Exception("Upload failed!"));
				}
				return response;
			}
		}

		/// <summary>
		/// Writes the form fields first and then each file, each part introduced by a newline and
		/// "--" plus the boundary, and finishes with the closing boundary. The text parts are
		/// UTF-8.
		/// </summary>
		private static Stream GetPostStream(String[] filePaths, NameValueCollection formData, String boundary)
		{
			Stream formDataStream = new MemoryStream(); 

			// {0} receives the field name and {1} its value, with a blank line between the part
			// header and the value.
			String template = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\";" + Environment.NewLine + Environment.NewLine + "{1}";
			foreach (String key in formData.Keys)
			{
				byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(String.Format(template, key, formData[key]));
				formDataStream.Write(formItemBytes, 0, formItemBytes.Length);
			}

			foreach (String path in filePaths)
			{
				FileInfo fileinfo = new FileInfo(path);
				// Every file part uses the field name "DSFILE". The filename is the full local
				// path, not only the file name, and each part is labeled application/octet-stream.
				String header = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + Environment.NewLine + "Content-Type: application/octet-stream" + Environment.NewLine + Environment.NewLine;
				byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(String.Format(header, "DSFILE", fileinfo.FullName));
				formDataStream.Write(headerbytes, 0, headerbytes.Length);
				// File bytes are copied raw in 1024-byte chunks, with no encoding applied.
				FileStream fileStream = fileinfo.OpenRead();
				byte[] buffer = new byte[1024];
				int bytesRead = 0;
				while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
				{
					formDataStream.Write(buffer, 0, bytesRead);
				}
				fileStream.Close();
			}
			// The final boundary ends with "--", which closes the multipart body. Without it the
			// parts would be left unterminated.
			byte[] endBoundaryBytes = System.Text.Encoding.UTF8.GetBytes(Environment.NewLine + "--" + boundary + "--");
			formDataStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

			// Returned with its position at the end. Callers must rewind before reading, as
			// UploadFilesByUploadID does.
			return formDataStream;
		}



		/// <summary>
		/// Delegates with an empty upload ID. The uploadid field is still posted, just with no
		/// value.
		/// </summary>
		public static String UploadFiles(String ip, int port, String webPath, String[] filenames)
        {

			return UploadFilesByUploadID(ip, port, webPath, filenames, "");
		}



		/// <summary>
		/// Integer count of pending decrypt requests for this client, parsed from the whole result
		/// message.
		/// </summary>
		public static int GetReqDecryptFileCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReqDecryptFileCount");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// One DecryptFileItemInfo per reply line. A sole "null" line returns null, and an empty
		/// message returns an empty array.
		/// </summary>
		public static DecryptFileItemInfo[] ListReqDecryptFiles(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListReqDecryptFiles");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					DecryptFileItemInfo[] ret = new DecryptFileItemInfo[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						DecryptFileItemInfo current = new DecryptFileItemInfo();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// ackType is posted as its decimal string alongside the file item ID. The reply is not
		/// checked, so only transport errors surface.
		/// </summary>
		public static void FireDecryptFileAck(String ip, int port, String webPath, CClientInfo clientInfo, String fileItemId, int ackType)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "FireDecryptFileAck");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("fileitem_id", fileItemId);
			httpClient.PostItems.Add("ack_type", ackType + "");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Integer count of free-viewer requests for this client.
		/// </summary>
		public static int GetReqFreeViewerFileCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReqFreeViewerFileCount");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same per-line parsing as ListReqDecryptFiles, producing FreeViewerFileItemInfo records.
		/// A sole "null" line returns null.
		/// </summary>
		public static FreeViewerFileItemInfo[] ListReqFreeViewerFiles(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "ListReqFreeViewerFiles");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (result != null)
					{
						if (result.Length == 1)
						{
							result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
					{
						return null;
					}
					FreeViewerFileItemInfo[] ret = new FreeViewerFileItemInfo[result.Length];
					for (int i = 0; i < result.Length; i++)
					{
						FreeViewerFileItemInfo current = new FreeViewerFileItemInfo();
						current.Parse(result[i]);
						ret[i] = current;
					}
					return ret;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

        /// <summary>
        /// Calls the ListReqFreeViewerFiles2 operation but parses the reply with the same
        /// FreeViewerFileItemInfo.Parse, so both replies must share a line format.
        /// </summary>
        public static FreeViewerFileItemInfo[] ListReqFreeViewerFiles2(String ip, int port, String webPath, CClientInfo clientInfo)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "ListReqFreeViewerFiles2");
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (result != null)
                    {
                        if (result.Length == 1)
                        {
                            result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                    }
                    if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
                    {
                        return null;
                    }
                    FreeViewerFileItemInfo[] ret = new FreeViewerFileItemInfo[result.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        FreeViewerFileItemInfo current = new FreeViewerFileItemInfo();
                        current.Parse(result[i]);
                        ret[i] = current;
                    }
                    return ret;
                }
                else
                {
                    throw (new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }


		/// <summary>
		/// Same fields as FireDecryptFileAck, sent under the FireFreeViewerFileAck operation. The
		/// reply is not inspected.
		/// </summary>
		public static void FireFreeViewerFileAck(String ip, int port, String webPath, CClientInfo clientInfo, String fileItemId, int ackType)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "FireFreeViewerFileAck");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.PostItems.Add("fileitem_id", fileItemId);
			httpClient.PostItems.Add("ack_type", ackType + "");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the result message unchanged as the version text. No comparison or parsing
		/// happens here.
		/// </summary>
		public static String GetClientVersion(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetClientVersion");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same as GetClientVersion, via the X64-named operation.
		/// </summary>
		public static String GetClientVersionX64(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetClientVersionX64");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the server's relative download path as text. DownloadDSFile prefixes it with the
		/// http host and port.
		/// </summary>
		public static String GetDownloadClientUrl(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadClientUrl");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// X64-named counterpart of GetDownloadClientUrl, used by DownloadDSFileX64.
		/// </summary>
		public static String GetDownloadClientUrlX64(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadClientUrlX64");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Two steps: ask for the relative path, then download it to destPath under a fixed file
		/// name, overwriting any existing file. It returns the full local path, or throws if the
		/// path is empty or the file is missing.
		/// </summary>
		public static String DownloadDSFile(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadClientUrl(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				// Same as above: direct connection with no proxy.
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			// Reached both when the server returns no path and when the file is missing after the
			// download, so the message doesn't say which happened.
			throw(new Exception("Download DS file error!"));
		}

        

		/// <summary>
		/// Same flow as DownloadDSFile, and it saves under the same fixed file name. Calling both
		/// into the same destPath leaves only the later file.
		/// </summary>
		public static String DownloadDSFileX64(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadClientUrlX64(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download DS file error!"));
		}



		/// <summary>
		/// Sends the config file name and returns the signature text unchanged. Comparing it
		/// against a local file is left to the caller.
		/// </summary>
		public static String GetClientConfigFileSignature(String ip, int port, String webPath, String filename)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetClientConfigFileSignature");
			httpClient.PostItems.Add("filename", filename);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


		/// <summary>
		/// Returns the server path prefix that DownloadDSConfigFile puts in front of the file name.
		/// </summary>
		public static String GetDownloadConfigUrlPath(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadConfigUrlPath");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

        

        /// <summary>
        /// Downloads one named config file. It creates destPath if needed and throws separately for
        /// a missing server path and for a missing local file.
        /// </summary>
        public static void DownloadDSConfigFile(String ip, int port, String webPath, String destPath, String filename)
        {

			String url = GetDownloadConfigUrlPath(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;
				// CreateDirectory does nothing if the folder already exists, so repeated calls are
				// fine.
				System.IO.Directory.CreateDirectory(destPath);

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + filename;
				// filename is appended straight to the server path with no separator added, so the
				// path returned by GetDownloadConfigUrlPath must already end where the name
				// begins.
				wc.DownloadFile("http://" + ip + ":" + port + url + filename, fullpath);
				if (!File.Exists(fullpath))
				{
					throw(new Exception("Download DS file error!"));
				}
			}
			else
			{
				// Raised only when the server gives no path; no download is attempted in that
				// case.
				throw (new Exception("Download DS config file error!"));
			}
		}

        

		/// <summary>
		/// Asks for the reg file's relative path inline instead of through a helper, then downloads
		/// it under a fixed name in destPath and returns the full path.
		/// </summary>
		public static String DownloadDSConfigRegFile(String ip, int port, String webPath, String destPath)
        {

			// first, get the reg url 
			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadClientConfigRegUrl");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			// Starts empty so that if the protocol call fails to set it, the check below falls
			// through to the final throw.
			String url = "";
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					url = protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}

			// second, download the reg file
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;
				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "ds_config.reg";
				// Like the other downloads, the path is placed right after host and port over
				// plain http, and any existing file at fullpath is overwritten.
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download DS config reg file error!"));
		}


		/// <summary>
		/// Returns the viewer's relative download path, which DownloadViewerFile uses.
		/// </summary>
		public static String GetDownloadViewerUrl(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadViewerUrl");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// X64-named counterpart of GetDownloadViewerUrl, used by DownloadViewerFileX64.
		/// </summary>
		public static String GetDownloadViewerUrlX64(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadViewerUrlX64");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}


		/// <summary>
		/// Unlike DownloadDSFile, the caller picks the local file name and nothing is returned.
		/// Both failure cases throw the same message.
		/// </summary>
		public static void DownloadViewerFile(String ip, int port, String webPath, String destPath, String filename)
        {

			String url = GetDownloadViewerUrl(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + filename;
				// The server path is used as is here; filename only names the local copy and is
				// not appended to the URL.
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (!File.Exists(fullpath))
				{
					throw(new Exception("Download DS Viewer file error!"));
				}
			}
			else
			{
				throw (new Exception("Download DS Viewer file error!"));
			}
		}

       

		/// <summary>
		/// Same as DownloadViewerFile, but takes its path from the X64-named operation.
		/// </summary>
		public static void DownloadViewerFileX64(String ip, int port, String webPath, String destPath, String filename)
        {

			String url = GetDownloadViewerUrlX64(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + filename;
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (!File.Exists(fullpath))
				{
					throw(new Exception("Download DS Viewer file error!"));
				}
			}
			else
			{
				throw (new Exception("Download DS Viewer file error!"));
			}
		}


		/// <summary>
		/// Version text for the read-only client, returned unchanged.
		/// </summary>
		public static String GetReadOnlyClientVersion(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReadOnlyClientVersion");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// X64-named counterpart of GetReadOnlyClientVersion.
		/// </summary>
		public static String GetReadOnlyClientVersionX64(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReadOnlyClientVersionX64");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

        /// <summary>
        /// Relative path that DownloadReadOnlyDSFile fetches from.
        /// </summary>
        public static String GetDownloadReadOnlyClientUrl(String ip, int port, String webPath)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "GetDownloadReadOnlyClientUrl");
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    return protocol.GetResultMsg();
                }
                else
                {
                    throw (new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }



		/// <summary>
		/// Relative path that DownloadReadOnlyDSFileX64 fetches from.
		/// </summary>
		public static String GetDownloadReadOnlyClientUrlX64(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadReadOnlyClientUrlX64");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same two-step download as DownloadDSFile, and it writes the same fixed local file name,
		/// so it replaces any full-client file in the same folder.
		/// </summary>
		public static String DownloadReadOnlyDSFile(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadReadOnlyClientUrl(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download ReadOnly DS file error!"));
		}

        

		/// <summary>
		/// X64-named read-only download. It shares the fixed local file name with the other
		/// installer downloads.
		/// </summary>
		public static String DownloadReadOnlyDSFileX64(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadReadOnlyClientUrlX64(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download ReadOnly DS file error!"));
		}


		/// <summary>
		/// Looks up an account by host_id alone; no client info is sent. The text is returned
		/// unchanged.
		/// </summary>
		public static String GetUserAccountByHost(String ip, int port, String webPath, String hostID)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserAccountByHost");
			httpClient.PostItems.Add("host_id", hostID);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Sends the agent description as agent_info and ignores the reply body.
		/// </summary>
		public static void AckClientAgentInfo(String ip, int port, String webPath, CClientAgentInfo agentInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "AckClientAgentInfo");
			httpClient.PostItems.Add("agent_info", agentInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// MAC address, host name and agent version are posted as separate fields. The whole reply
		/// is parsed into a new CEOAgentEndTime.
		/// </summary>
		public static CEOAgentEndTime UpdateCEOAgentEndTime(String ip, int port, String webPath, String macAddress, String hostName, String agentVersion)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "UpdateCEOAgentEndTime");
			httpClient.PostItems.Add("mac_address", macAddress);
			httpClient.PostItems.Add("host_name", hostName);
			httpClient.PostItems.Add("agent_version", agentVersion);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					CEOAgentEndTime result = new CEOAgentEndTime();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same fields as UpdateCEOAgentEndTime, sent to the thin-client operation and parsed into
		/// ThinClientAgentEndTime.
		/// </summary>
		public static ThinClientAgentEndTime UpdateThinClientAgentEndTime(String ip, int port, String webPath, String macAddress, String hostName, String agentVersion)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "UpdateThinClientAgentEndTime");
			httpClient.PostItems.Add("mac_address", macAddress);
			httpClient.PostItems.Add("host_name", hostName);
			httpClient.PostItems.Add("agent_version", agentVersion);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					ThinClientAgentEndTime result = new ThinClientAgentEndTime();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Sends client_version in place of agent_version. The whole reply becomes a
		/// DSMonitorEndTime.
		/// </summary>
		public static DSMonitorEndTime UpdateDSMonitorEndTime(String ip, int port, String webPath, String macAddress, String hostName, String clientVersion)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "UpdateDSMonitorEndTime");
			httpClient.PostItems.Add("mac_address", macAddress);
			httpClient.PostItems.Add("host_name", hostName);
			httpClient.PostItems.Add("client_version", clientVersion);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					DSMonitorEndTime result = new DSMonitorEndTime();
					result.Parse(protocol.GetResultMsg());
					return result;
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same behavior as LogClientIOs, but with category "9": entries joined without a trailing
		/// newline, and nothing sent for a null or empty array.
		/// </summary>
		public static void LogDSMonitorEvents(String ip, int port, String webPath, LogInfoForDSMonitor[] logInfos)
        {

			String tmp = "";
			CHttpClient httpClient;
			if ((logInfos != null) && (logInfos.Length > 0))
			{
				for (int i = 0; i < logInfos.Length; i++)
				{
					tmp += logInfos[i].ToString();
					if (i != logInfos.Length - 1)
					{
						tmp += "\n";
					}
				}
			}
			else
			{
				return;
			}
			httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "LogClientEvents");
			httpClient.PostItems.Add("log_category", (9) + "");
			httpClient.PostItems.Add("log_infos", tmp);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				httpClient.Post();
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

        /// <summary>
        /// Integer count of role tokens for the given client, parsed from the whole result message.
        /// </summary>
        public static int GetUserRoleTokenCount(String ip, int port, String webPath, CClientInfo clientInfo)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "GetUserRoleTokenCount");
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    return Int32.Parse(protocol.GetResultMsg());
                }
                else
                {
                    throw(new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw(ex);
            }
        }

        /// <summary>
        /// Each reply line is converted to an int. A sole "null" line returns an empty array; a
        /// line that is not numeric makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static int[] ListUserRoleTokens(String ip, int port, String webPath, CClientInfo clientInfo)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "ListUserRoleTokens");
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (result != null)
                    {
                        if (result.Length == 1)
                        {
                            result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                    }

                    if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
                    {
                        return new int[0];
                    }
                    int[] ret = new int[result.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        ret[i] = Convert.ToInt32(result[i]);
                    }
                    return ret;
                }
                else
                {
                    throw(new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw(ex);
            }
        }

        /// <summary>
        /// Same behavior as LogClientFreeViewers, but with category "10": a trailing newline per
        /// entry, and a request even when the array is empty.
        /// </summary>
        public static void LogClientSetFileRoleToken(String ip, int port, String webPath, LogInfoForSetFileRoleToken[] logInfos)
        {

            String tmp = "";
            CHttpClient httpClient;
            if ((logInfos != null) && (logInfos.Length > 0))
            {
                for (int i = 0; i < logInfos.Length; i++)
                {
                    tmp += logInfos[i].ToString() + "\n";
                }
            }
            httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "LogClientEvents");
            httpClient.PostItems.Add("log_category", (10) + "");
            httpClient.PostItems.Add("log_infos", tmp);
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                httpClient.Post();
            }
            catch (Exception ex)
            {
                throw(ex);
            }
        }


        /// <summary>
        /// Returns folder strings unchanged. A sole "null" line gives null, and an empty message
        /// gives an empty array.
        /// </summary>
        public static String[] ListNetworkWorkingFolders(String ip, int port, String webPath)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "ListNetworkWorkingFolders");
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    String[] result = protocol.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (result != null)
                    {
                        if (result.Length == 1)
                        {
                            result = result[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                    }
                    if ((result != null) && (result.Length == 1) && (result[0].Equals("null")))
                    {
                        result = null;
                    }
                    return result;
                }
                else
                {
                    throw(new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw(ex);
            }
        }


		/// <summary>
		/// Returns the integer UI mode for this client unchanged; this method does not map the
		/// value.
		/// </summary>
		public static int GetUIMode(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUIMode");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

		/// <summary>
		/// Version text for the operation named GetFullClient5Version, returned unchanged.
		/// </summary>
		public static String GetFullClient5Version(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetFullClient5Version");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Relative path used by DownloadFullDS5File.
		/// </summary>
		public static String GetDownloadFullClient5Url(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadFullClient5Url");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same two-step download, saved under the shared fixed local file name.
		/// </summary>
		public static String DownloadFullDS5File(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadFullClient5Url(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download Full DS5 file error!"));
		}



		/// <summary>
		/// Version text from the GetAdvanceClient5Version operation.
		/// </summary>
		public static String GetAdvanceClient5Version(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetAdvanceClient5Version");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Relative path used by DownloadAdvanceDS5File.
		/// </summary>
		public static String GetDownloadAdvanceClient5Url(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadAdvanceClient5Url");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same pattern as DownloadFullDS5File, using the advance-client path. It also writes the
		/// shared fixed file name.
		/// </summary>
		public static String DownloadAdvanceDS5File(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadAdvanceClient5Url(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download Advance DS5 file error!"));
		}

        

		/// <summary>
		/// Version text from the GetReadOnlyClient5Version operation.
		/// </summary>
		public static String GetReadOnlyClient5Version(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetReadOnlyClient5Version");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Relative path used by DownloadReadOnlyDS5File.
		/// </summary>
		public static String GetDownloadReadOnlyClient5Url(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadReadOnlyClient5Url");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Two-step download of the path from GetDownloadReadOnlyClient5Url to the shared fixed
		/// file name.
		/// </summary>
		public static String DownloadReadOnlyDS5File(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadReadOnlyClient5Url(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download ReadOnly DS5 file error!"));
		}



		/// <summary>
		/// Relative path used by DownloadViewer5File.
		/// </summary>
		public static String GetDownloadViewer5Url(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadViewer5Url");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Unlike DownloadViewerFile, this saves under the fixed file name and returns the full
		/// path.
		/// </summary>
		public static String DownloadViewer5File(String ip, int port, String webPath, String destPath)
        {

			String url = GetDownloadViewer5Url(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + "oblevia_inst.exe";
				wc.DownloadFile("http://" + ip + ":" + port + url, fullpath);
				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			throw(new Exception("Download Viewer5 file error!"));
		}



		/// <summary>
		/// Same as GetClientConfigFileSignature, via the Config5 operation.
		/// </summary>
		public static String GetClientConfig5FileSignature(String ip, int port, String webPath, String filename)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetClientConfig5FileSignature");
			httpClient.PostItems.Add("filename", filename);
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Path prefix that DownloadDSConfig5File places directly in front of the file name.
		/// </summary>
		public static String GetDownloadConfig5UrlPath(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetDownloadConfig5UrlPath");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Mirrors DownloadDSConfigFile: it creates destPath, appends filename to the server path
		/// with no separator, and checks that the file exists.
		/// </summary>
		public static void DownloadDSConfig5File(String ip, int port, String webPath, String destPath, String filename)
        {

			String url = GetDownloadConfig5UrlPath(ip, port, webPath);
			if ((url != null) && (!url.Equals("")))
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;
				System.IO.Directory.CreateDirectory(destPath);

				String fullpath = destPath + System.IO.Path.DirectorySeparatorChar + filename;
				wc.DownloadFile("http://" + ip + ":" + port + url + filename, fullpath);
				if (!File.Exists(fullpath))
				{
					throw(new Exception("Download DS file error!"));
				}
			}
			else
			{
				throw (new Exception("Download DS5 config file error!"));
			}
		}



		/// <summary>
		/// No client info is sent, so the answer is the same for every caller. Only the exact "N"
		/// yields false.
		/// </summary>
		public static bool CanScreenWatermark(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "CanScreenWatermark");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					if (protocol.GetResultMsg().Equals("N"))
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Parsing here is a static WatermarkInfo.Parse that returns the object, not an instance
		/// method filling a new object.
		/// </summary>
		public static WatermarkInfo GetScreenWatermarkSetting(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetScreenWatermarkSetting");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return WatermarkInfo.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the account text for the given client info, unchanged.
		/// </summary>
		public static String GetUserAccountByClientInfo(String ip, int port, String webPath, CClientInfo clientInfo)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetUserAccountByClientInfo");
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Returns the result message as is. No client info goes with the request.
		/// </summary>
		public static String GetAgentUninstallPassword(String ip, int port, String webPath)
        {

			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetAgentUninstallPassword");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					return protocol.GetResultMsg();
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}



		/// <summary>
		/// Same two-step SSL flow as ModifyPassword: GetSSLPort over plain http, then AdminLogin to
		/// https on the SSL port when it is positive, otherwise to the original http port.
		/// </summary>
		public static int AdminLogin(String ip, int port, String webPath, String username, String passwd, CClientInfo clientInfo)
        {

			// Assigned on every path that continues past the first try, because the other paths
			// throw.
			long sslPort;

			// try get SSL port
			CHttpClient httpClient = new CHttpClient();
			httpClient.Url = "http://" + ip + ":" + port + webPath;
			httpClient.PostItems.Add("method", "GetSSLPort");
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					sslPort = Int64.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}

			// try send AdminLogin
			httpClient = new CHttpClient();
			if (sslPort > 0)
			{
				httpClient.Url = "https://" + ip + ":" + sslPort + webPath;
			}
			else
			{
				httpClient.Url = "http://" + ip + ":" + port + webPath;
			}
			httpClient.PostItems.Add("method", "AdminLogin");
			httpClient.PostItems.Add("username", username);
			httpClient.PostItems.Add("passwd", passwd);
			httpClient.PostItems.Add("client_info", clientInfo.ToString());
			httpClient.Type = CHttpClient.PostTypeEnum.Post;
			try
			{
				ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
				if (protocol.GetErrorCode() == 0)
				{
					// The server's integer login result is returned unchanged.
					return Int32.Parse(protocol.GetResultMsg());
				}
				else
				{
					throw(new Exception("Parse DS protocol error!"));
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string where Int32.Parse would throw, but malformed
        /// text still throws FormatException.
        /// </summary>
        public static int GetADDomainType(String ip, int port, String webPath)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "GetADDomainType");
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    return Convert.ToInt32(protocol.GetResultMsg());
                }
                else
                {
                    throw (new Exception("Parse DS protocol error!"));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Records here are separated by '|' rather than newlines, with empty pieces dropped. An
        /// empty message therefore returns an empty list, never null.
        /// </summary>
        public static List<UserInfo> ListAdmin(String ip, int port, String webPath)
        {

            CHttpClient httpClient = new CHttpClient();
            httpClient.Url = "http://" + ip + ":" + port + webPath;
            httpClient.PostItems.Add("method", "ListAdmin");
            httpClient.Type = CHttpClient.PostTypeEnum.Post;
            try
            {
                ProtocolVerifier protocol = new ProtocolVerifier(httpClient.Post());
                if (protocol.GetErrorCode() == 0)
                {
                    List<UserInfo> arrayList = new List<UserInfo>();

                    String[] user_list = protocol.GetResultMsg().Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (String line in user_list)
                    {
                        UserInfo userInfo = new UserInfo();
                        userInfo.Parse(line);
                        arrayList.Add(userInfo);
                    }

                    // Sorts by upper-cased AccountID, so order ignores case: "bob","Alice" becomes
                    // "Alice","bob".
                    arrayList.Sort(delegate(UserInfo group1, UserInfo group2) { return group1.AccountID.ToUpper().CompareTo(group2.AccountID.ToUpper()); });

                    return arrayList;
                }
                else
                {
                    throw (new Exception("Parse DS protocol error!"));
                }

            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
        #region Recover Feature
        /// <summary>
        /// Posts through RecoverFileAPI and returns its resultMsg text after doPost, unparsed.
        /// </summary>
        public static String Recover_RecoverFile(String ip, int port, String webPath, String fileID, String fileName, String recoverAccountID)
        {
            com.lanmeno.clientstub.recover.RecoverFileAPI api = new com.lanmeno.clientstub.recover.RecoverFileAPI(ip,port,webPath,fileID, fileName, recoverAccountID);
            api.doPost();
            return api.resultMsg;

        }
        #endregion


        #region Recover Feature
        /// <summary>
        /// Returns retCode from GenerateExpireFileListAPI after doPost.
        /// </summary>
        public static int Recover_GenerateExpireFileList(String ip, int port, String webPath)
        {
            com.lanmeno.clientstub.recover.GenerateExpireFileListAPI api = new com.lanmeno.clientstub.recover.GenerateExpireFileListAPI(ip, port, webPath);
            api.doPost();
            return api.retCode;
        }
        #endregion


        #region Recover Feature
        /// <summary>
        /// Sends the file ID and cancelling account through CancelRecoverFileAPI and returns the
        /// raw resultMsg.
        /// </summary>
        public static String Recover_CancelRecoverFile(String ip, int port, String webPath, String fileID, String cancelAccountID)
        {
            com.lanmeno.clientstub.recover.CancelRecoverFileAPI api = new com.lanmeno.clientstub.recover.CancelRecoverFileAPI(ip, port, webPath, fileID, cancelAccountID);
            api.doPost();
            return api.resultMsg;

        }
        #endregion


        #region Recover Feature
        /// <summary>
        /// Returns the resultMsg string from GetExpireFileListMD5API unchanged.
        /// </summary>
        public static String Recover_GetExpireFileListMD5(String ip, int port, String webPath)
        {
            com.lanmeno.clientstub.recover.GetExpireFileListMD5API api = new com.lanmeno.clientstub.recover.GetExpireFileListMD5API(ip,port,webPath);
            api.doPost();
            return api.resultMsg;
        }
        #endregion


        #region Recover Feature
        /// <summary>
        /// The time bounds are passed as strings, as the caller gives them, along with the filename
        /// filter. resultMsg comes back raw.
        /// </summary>
        public static String Recover_QueryRecoverFile(String ip, int port, String webPath, String startTimeLong, String endTimeLong, String filename_filter)
        {
            com.lanmeno.clientstub.recover.QueryRecoverFileAPI api = new com.lanmeno.clientstub.recover.QueryRecoverFileAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter);
            api.doPost();
            return api.resultMsg;
        }
        #endregion




        #region Recover Feature
        /// <summary>
        /// Single-file lookup through QueryRecoverFileByFileIDAPI; the reply text is returned as
        /// is.
        /// </summary>
        public static String Recover_QueryRecoverFileByFileID(String ip, int port, String webPath, String fileID)
        {
            com.lanmeno.clientstub.recover.QueryRecoverFileByFileIDAPI api = new com.lanmeno.clientstub.recover.QueryRecoverFileByFileIDAPI(ip,port,webPath,fileID);
            api.doPost();
            return api.resultMsg;
            
        }
        #endregion

        

        #region Recover Feature
        /// <summary>
        /// Called by DownloadMethodFile after a successful download. It returns retCode from
        /// CleanFileMethodAPI.
        /// </summary>
        public static int CleanFileMethod(String ip, int port, String webPath, String filename)
        {
            com.lanmeno.clientstub.CleanFileMethodAPI api = new com.lanmeno.clientstub.CleanFileMethodAPI(ip, port, webPath, filename);
            api.doPost();
            return api.retCode;
        }

        
        /// <summary>
        /// Returns the expire-list file name text from the API object after doPost.
        /// </summary>
        public static String Recover_GetExpireFileListFilename(String ip, int port, String webPath)
        {
            com.lanmeno.clientstub.recover.GetExpireFileListFilenameAPI api = new com.lanmeno.clientstub.recover.GetExpireFileListFilenameAPI(ip,port,webPath);
            api.doPost();
            return api.resultMsg;
        }
        #endregion

        #region Recover Feature
        /// <summary>
        /// Forwards time bounds, filter and account to QueryRecoverFileLogAPI in that order and
        /// returns resultMsg.
        /// </summary>
        public static String Recover_QueryRecoverFileLog(String ip, int port, String webPath, String startTimeLong, String endTimeLong, String filename_filter, String recoverAccountID)
        {
            com.lanmeno.clientstub.recover.QueryRecoverFileLogAPI api = new com.lanmeno.clientstub.recover.QueryRecoverFileLogAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter, recoverAccountID);
            api.doPost();
            return api.resultMsg;
        }

        #endregion




        #region Recover Feature
        /// <summary>
        /// Forwards seven query values in the constructor's order; swapping any two string
        /// arguments would still compile, so order must match exactly.
        /// </summary>
        public static String Recover_QueryCancelRecoverFileLog(String ip, int port, String webPath, String cancelStartTimeLong, String cancelEndTimeLong, String cancelRecoverAccountID, String startTimeLong, String endTimeLong, String recoverAccountID, String filename_filter)
        {
            com.lanmeno.clientstub.recover.QueryCancelRecoverFileLogAPI api = new com.lanmeno.clientstub.recover.QueryCancelRecoverFileLogAPI(ip, port, webPath, cancelStartTimeLong,cancelEndTimeLong,cancelRecoverAccountID,startTimeLong,endTimeLong,recoverAccountID,filename_filter);
            api.doPost();
            return api.resultMsg;
        }
        #endregion




        #region Recover Feature
        /// <summary>
        /// Same argument order as Recover_QueryRecoverFileLog, via QueryTraceRecoverFileLogAPI.
        /// </summary>
        public static String Recover_QueryTraceRecoverFileLog(String ip, int port, String webPath, String startTimeLong, String endTimeLong, String filename_filter, String recoverAccountID)
        {
            com.lanmeno.clientstub.recover.QueryTraceRecoverFileLogAPI api = new com.lanmeno.clientstub.recover.QueryTraceRecoverFileLogAPI(ip, port, webPath, startTimeLong, endTimeLong, filename_filter, recoverAccountID);
            api.doPost();
            return api.resultMsg;
        }
        #endregion


        #region OfflineAgent Feature
        /// <summary>
        /// Returns protocolVersion from the API object after doPost, as an int.
        /// </summary>
        public static int GetClientStubProtocolVersion(String ip, int port, String webPath)
        {
            com.lanmeno.clientstub.GetClientStubProtocolVersionAPI api = new com.lanmeno.clientstub.GetClientStubProtocolVersionAPI(ip, port, webPath);
            api.doPost();
            return api.protocolVersion ;
        }
        #endregion


        #region Common Methods
        
        /// <summary>
        /// Deletes the local file, downloads the replacement from webRoot plus filename, then asks
        /// the server to clean that file with CleanFileMethod. A download failure is logged and
        /// rethrown; a cleanup failure is only logged.
        /// </summary>
        public static void DownloadMethodFile(String ip, int port, String webPath,String webRoot, String filename, String local_filename)
        {
            try{
                System.Net.WebClient wc = new System.Net.WebClient();
				wc.Proxy = null;
                // webRoot and filename are joined with no separator, and the result goes straight
                // after host and port, so webRoot must start with a slash and end where the name
                // begins.
                String url = webRoot + filename;
                String fullpath = "http://" + ip + ":" + port + url;
                // The old copy is removed first. File.Delete does not throw when the file is
                // absent, but after a failed download no local copy remains.
                System.IO.File.Delete(local_filename);
                wc.DownloadFile(fullpath, local_filename);
            }catch( Exception ex){
                ClientStub.log(ex);
                throw ex;
            }
            
            try{
                // Runs only after a successful download, because the first catch rethrows. Its
                // failure is swallowed so the newly downloaded file still counts as success.
                CleanFileMethod(ip, port, webPath,filename);
            }catch( Exception ex){
                ClientStub.log(ex);
            }
        }
        #endregion
    }
}
