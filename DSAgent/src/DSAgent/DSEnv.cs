/*
 * Expands a string the way the agent needs: standard Windows %VAR% expansion first, then five
 * agent placeholders are replaced with the working directory, the config directory, the session
 * private key, the current user's SID and the write token. The key and token are read from the
 * AgentMgr session manager on every call, so they follow the current session. The SID is looked up
 * once and then cached in a static field.
 */
using System;
using System.Security.Principal;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent {
	public class DSEnv {
		/// <summary>
		/// Null until the first getDSUserSid call; after that it holds the SID for the rest of the
		/// process.
		/// </summary>
		public static String Value_DSUserSid = null;
		public static String GetDSHome() {
			return DSShared.com.lanmeno.dsclient.util.Global.getWorkingDirFile("");
		}
		
		public static String GetDSConfig() {
			return DSShared.com.lanmeno.dsclient.util.Global.getWorkingConfigDirFile("");
		}
		
		public static String GetDSPrivateKey() {
			return AgentMgr.getInstance().sessionMgr.privateKey;
		}
		
		public static String GetDSWriteToken() {
			// With no user tokens loaded the placeholder expands to "0" rather than failing.
			if (AgentMgr.getInstance().sessionMgr.userTokens == null) {
				return "0";
			}
			return "" + AgentMgr.getInstance().sessionMgr.userTokens.WriteToken;
		}
		
		public static String getDSUserSid() {
			if (Value_DSUserSid != null) {
				return Value_DSUserSid;
			}
			Value_DSUserSid = WindowsIdentity.GetCurrent().User.Value;
			return Value_DSUserSid;
		}
		
		public const String SpecialEnv_DSHome       = "%DSHome%";
		public const String SpecialEnv_DSConfig     = "%DSConfig%";
		public const String SpecialEnv_DSPrivateKey = "%DSPrivateKey%";
		public const String SpeicalEnv_DSWriteToken = "%DSWriteToken%";
		public const String SpecialEnv_DSUserSid    = "%DSUserSid%";
		
		/// <summary>
		/// Replaces every occurrence of key with value, searching again from the start of the
		/// string after each replacement. Example: name "a%DSHome%b", value "C:\x" gives "aC:\xb".
		/// When the key ends the string, the tail is empty.
		/// </summary>
		public static String expandSpecialVariables(String name, String key, String value) {
			String ret = name;
			int index = ret.IndexOf(key);
			while (index != -1) {
				int end = index + key.Length;
				ret = ret.Substring(0, index) + value
				    + ((end >= ret.Length) ? "" : ret.Substring(index + key.Length));
				index = ret.IndexOf(key);
			}
			return ret;
		}
		
		public static String expandEnvironmentVariables(String name) {
			if (name == null || name.Length == 0) {
				return name;
			}
			// Windows expansion runs first and leaves unknown %NAME% tokens unchanged, so the
			// agent placeholders survive it unless a real environment variable has the same name.
			String ret = Environment.ExpandEnvironmentVariables(name);
			ret = expandSpecialVariables(ret, SpecialEnv_DSHome, GetDSHome());
			ret = expandSpecialVariables(ret, SpecialEnv_DSConfig, GetDSConfig());
			ret = expandSpecialVariables(ret, SpecialEnv_DSPrivateKey, GetDSPrivateKey());
			ret = expandSpecialVariables(ret, SpecialEnv_DSUserSid, getDSUserSid());
			ret = expandSpecialVariables(ret, SpeicalEnv_DSWriteToken, GetDSWriteToken());
			return ret;
		}
	}
}
