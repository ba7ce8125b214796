/*
 * Loads, holds and saves a versioned name=value settings file for an upload service, and exposes
 * it as one shared instance created under a lock. readIni checks the version line, then fills the
 * typed fields and a raw entry list from the remaining lines. writeIni rebuilds that list from the
 * fields and writes it back under the version header. Include and exclude patterns are kept twice:
 * as written in the file, and as expanded regular-expression strings for matching. The generic
 * getters and setters work on the raw entry list only.
 */
using System;
using System.Collections.Generic;

using DSShared.com.lanmeno.dsclient.util;

/**
 * 
 * GALTEVIO IP Config
 * */
namespace DSShared.com.lanmeno.dsclient.property.config
{
	public class WJIPCtrl : ConfigCtrl
	{
		/// <summary>
		/// Holds every parsed entry with a non-empty name, duplicates included, in file order.
		/// prepareForWriteIni replaces the whole list before each write.
		/// </summary>
		public List<ConfigNameClass> configList = new List<ConfigNameClass>();

		/******************/
		public static object WJIPCtrl_GetInstance_Lock = new Object();
		public static WJIPCtrl thisInstance = null;

		public WJIPCtrl ()
		{
			this.iniFileName = lanmeno.dsclient.util.Global.WJIP_Path;
		}

		/// <summary>
		/// Builds and reads the file only on the first call. Later calls return the same object
		/// even if reading failed, in which case the field defaults stay in place.
		/// </summary>
		public static WJIPCtrl getInstance () {
			lock (WJIPCtrl_GetInstance_Lock) {
				if (WJIPCtrl.thisInstance == null) {
					WJIPCtrl.thisInstance = new WJIPCtrl();
					WJIPCtrl.thisInstance.readIni();
				}
				return WJIPCtrl.thisInstance;
			}
		}
		/// <summary>
		/// Replaces the shared object with a freshly read one. Callers that kept the previous
		/// reference go on seeing its old values.
		/// </summary>
		public static WJIPCtrl reloadInstance() {
			lock (WJIPCtrl_GetInstance_Lock) {
				WJIPCtrl.thisInstance = new WJIPCtrl();
				WJIPCtrl.thisInstance.readIni();
				return WJIPCtrl.thisInstance;
			}
		}

		/// <summary>
		/// Works like reloadInstance() but reads from the given path, which also becomes the path
		/// that later writes use.
		/// </summary>
		public static WJIPCtrl reloadInstance( string configFilename ) {
			lock (WJIPCtrl_GetInstance_Lock) {
				WJIPCtrl.thisInstance = new WJIPCtrl();
				WJIPCtrl.thisInstance.iniFileName = configFilename;
				WJIPCtrl.thisInstance.readIni();
				return WJIPCtrl.thisInstance;
			}
		}

		public string WJIPUrl = "http://192.168.3.106:8080/WJIP";
		public long WJIPThreadCheckInterval = 300000;
		public int WJIPFailRetryCount = 5;
		public int WJIPFailRetryInterval = 5;
		public int WJIPBatchUploadSize = 10;
		public long CheckWJIPLabelTimeout = 180000;
		public bool RESTTrace = false;

		public bool EnableWJIP = false;
		public bool Trace = false;

		/// <summary>
		/// The Raw lists hold patterns as written in the file and the other two hold their
		/// converted forms. Both are filled in pairs, so index i in each list refers to the same
		/// pattern.
		/// </summary>
		public List<string> RawIncludePatterns = new List<string>();
		public List<string> RawExcludePatterns = new List<string>();
		public List<string> IncludePatterns = new List<string>();
		public List<string> ExcludePatterns = new List<string>();
		/******************/

		public void readIni()
		{
			DESFileCtrl fileCtrl = new DESFileCtrl ();
			this.readIni (fileCtrl);
		}
		public void saveIni() {
			FileCtrl fileCtrl = new FileCtrl ();
			this.writeIni (fileCtrl);
		}

		/// <summary>
		/// Keeps the text unchanged for saving, then expands environment variables and converts the
		/// result to a regular-expression string for matching.
		/// </summary>
		protected void addPattern(List<string> rawPatterns, List<string> patterns, string pattern) {
			rawPatterns.Add (pattern);
			pattern = GUtilCtrl.expandEnvironmentStrings (pattern);
			pattern = GUtilCtrl.getInstance ().convertToRegString (pattern);
			patterns.Add (pattern);
		}

		/// <summary>
		/// Returns null or empty input as is. Otherwise the DES cipher text is tagged with a prefix
		/// that DecryptStr recognizes.
		/// </summary>
		protected string EncryptStr(string str) {
			if (str == null || str.Length == 0) {
				return str;
			}
			return "_Encrypt_" + DESCrypt.Encrypt (str);
		}
		/// <summary>
		/// Returns untagged text, and any text whose decryption throws, unchanged.
		/// </summary>
		protected string DecryptStr(string str) {
			try {
				if (str == null || str.Length == 0) {
					return str;
				}
				if (str.StartsWith ("_Encrypt_")) {
					return DESCrypt.Decrypt (str.Substring ("_Encrypt_".Length));
				}
				return str;
			} catch (Exception) {
				return str;
			}
		}
	
		/// <summary>
		/// Returns -1 if the file cannot be opened or its first line is missing or differs from the
		/// expected version, and 0 otherwise.
		/// </summary>
		public int readIni( FileCtrl fileCtrl) {
			if (fileCtrl.initForRead (iniFileName) != 0) {
				return -1;
			}
			fileType = fileCtrl.fileType;

			// init value 
			this.configList = new List<ConfigNameClass> ();
			// Only the lists are reset here. Scalar fields keep their current values when their
			// key is absent from the file.
			this.RawIncludePatterns = new List<string> ();
			this.RawExcludePatterns = new List<string> ();
			this.IncludePatterns = new List<string> ();
			this.ExcludePatterns = new List<string> ();

			string line;
			line = fileCtrl.readLineSource ();
			if (line == null) {
				fileCtrl.close ();
				return -1;
			}
			if (line != Global.WJIP_Version) {
				fileCtrl.close ();
				return -1;
			}
			line = fileCtrl.readLine ();
			while (line != null) {
				try {
					if (line.Length == 1) {	// 0x0d empty line
						line = fileCtrl.readLine ();
						continue;
					}
					if (line.StartsWith ("\\\\") || line.StartsWith ("//")) {
						line = fileCtrl.readLine ();
						continue;
					}
					// The entry joins configList before its value is converted. A value that fails
					// conversion therefore stays in the list while the field keeps its earlier
					// value; the exception is logged and the next line is read. A later duplicate
					// of a key overwrites the field, except for patterns, which accumulate.
					ConfigNameClass nameValue = new ConfigNameClass (line);
					if (nameValue.name != null && nameValue.name.Length > 0) {
						this.configList.Add (nameValue);
					}

					if (nameValue.name == "WJIPUrl") {
						WJIPUrl = nameValue.value;
					} else if (nameValue.name == "EnableWJIP") {
						EnableWJIP = Convert.ToBoolean(nameValue.value);
					} else if (nameValue.name == "RESTTrace") {
						RESTTrace = Convert.ToBoolean(nameValue.value);
					} else if (nameValue.name == "Trace") {
						Trace = Convert.ToBoolean(nameValue.value);
					} else if (nameValue.name == "WJIPThreadCheckInterval") {
						WJIPThreadCheckInterval = Convert.ToInt64(nameValue.value);
					} else if (nameValue.name == "WJIPFailRetryCount") {
						WJIPFailRetryCount = Convert.ToInt32(nameValue.value);
					} else if (nameValue.name == "WJIPFailRetryInterval") {
						WJIPFailRetryInterval = Convert.ToInt32(nameValue.value);
					} else if (nameValue.name == "WJIPBatchUploadSize") {
						WJIPBatchUploadSize = Convert.ToInt32 (nameValue.value);
					} else if (nameValue.name == "CheckWJIPLabelTimeout") {
						CheckWJIPLabelTimeout = Convert.ToInt64 (nameValue.value);

					} else if(nameValue.name == "IncludePattern") {
						this.addPattern (this.RawIncludePatterns, this.IncludePatterns, nameValue.value);
					} else if(nameValue.name == "ExcludePattern") {
						this.addPattern (this.RawExcludePatterns, this.ExcludePatterns, nameValue.value);
					}
				} catch (Exception ex) {
					Logger.getInstance ().logException (ex);
				}

				line = fileCtrl.readLine ();
			}

			fileCtrl.close ();
			return 0;
		}

		public void prepareForWriteIni () {
			this.configList = new List<ConfigNameClass> ();
			this.configList.Add (new ConfigNameClass ("EnableWJIP", EnableWJIP.ToString ()));
			this.configList.Add (new ConfigNameClass ("WJIPUrl", WJIPUrl));
			this.configList.Add (new ConfigNameClass ("RESTTrace", RESTTrace.ToString ()));
			this.configList.Add (new ConfigNameClass ("Trace", Trace.ToString ()));
			this.configList.Add (new ConfigNameClass ("WJIPThreadCheckInterval", WJIPThreadCheckInterval.ToString ()));
			this.configList.Add (new ConfigNameClass ("WJIPFailRetryCount", WJIPFailRetryCount.ToString ()));
			this.configList.Add (new ConfigNameClass ("WJIPFailRetryInterval", WJIPFailRetryInterval.ToString ()));
			this.configList.Add (new ConfigNameClass ("WJIPBatchUploadSize", WJIPBatchUploadSize.ToString ()));
			this.configList.Add (new ConfigNameClass ("CheckWJIPLabelTimeout", CheckWJIPLabelTimeout.ToString ()));
			foreach (string pattern in this.RawIncludePatterns) {
				this.configList.Add (new ConfigNameClass ("IncludePattern", pattern ?? ""));
			}
			foreach (string pattern in this.RawExcludePatterns) {
				this.configList.Add (new ConfigNameClass ("ExcludePattern", pattern ?? ""));
			}
		}

		public int writeIni() {
			// Keeps the format the file was read in: plain text when it was plain or never read,
			// DES-encrypted otherwise.
			if (this.fileType == null || this.fileType == Text_Data) {
				return this.writeIni (new FileCtrl ());
			} else {
				return this.writeIni (new DESFileCtrl ());
			}
		}

		public int writeIni(FileCtrl fileCtrl) {
			if (fileCtrl.initForWrite (iniFileName) != 0) {
				return -1;
			}
			// The header is written through writeLineSource so that readIni can compare it with
			// the version before reading the rest. A blank line follows it.
			fileCtrl.writeLineSource (Global.WJIP_Version);
			fileCtrl.writeLine ("");
			// Rebuilds configList from the typed fields, so entries added with setConfigValue
			// under any other name are not written.
			this.prepareForWriteIni ();
			foreach (ConfigNameClass nameValue in this.configList) {
				string line = @"{0}={1}";
				fileCtrl.writeLine (string.Format (line, nameValue.name, nameValue.value));
			}
			fileCtrl.close ();
			return 0;
		}

		public void setConfigValue( string name, string value) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					nameValue.value = value;
					return;
				}
			}
			// Adds a missing name by parsing "name=value" through ConfigNameClass, the same way a
			// file line is parsed.
			ConfigNameClass newNameValueItem = new ConfigNameClass (name +"=" + value);
			this.configList.Add (newNameValueItem);
		}
		public void removeConfigValue(string name) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					// Removes only the first match. Returning at once also stops the enumeration
					// after the list has changed.
					this.configList.Remove (nameValue);
					return;
				}
			}
		}
		public int getConfigValue_Int( string name, int defaultValue ) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					return Convert.ToInt32 (nameValue.value);
				}
			}
			return defaultValue;
		}
		public long getConfigValue_Long( string name, long defaultValue) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					return Convert.ToInt64 (nameValue.value);
				}
			}
			return defaultValue;
		}
		public string getConfigValue_String( string name, string defaultValue ) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					return nameValue.value;
				}
			}
			return defaultValue;
		}
		/// <summary>
		/// Returns true only when the value parses to 1; for example, "0" or "2" give false. A
		/// non-numeric value throws.
		/// </summary>
		public bool getConfigValue_IntBool( string name, bool defaultValue) {
			foreach (ConfigNameClass nameValue in this.configList) {
				if (nameValue.name == name) {
					return Convert.ToInt32 (nameValue.value) == 1;
				}
			}
			return defaultValue;
		}
	}
}
