/*
 * Lets the shell context menu reach a separate service through .NET Remoting and ask it to act on
 * files or answer permission and lookup questions. SetupChannel registers one TCP or IPC client
 * channel per process and builds the service URL. GetRemoteObj hands out a proxy for that URL, and
 * each public DS_ method forwards one call through it. Every method first checks DSRuntime.IsLogin
 * and returns a neutral default when not logged in, and any remote failure is logged and turned
 * into that same default. The encrypt, compress, restore and security-level checks are decided
 * locally from DSRuntime.WorkingMode. The vault list and the extension list are kept in static
 * fields between calls.
 */
using System;
using D_Interface;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using LorviTo.FileOP;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels.Tcp;

namespace LorviTo.ContextMenu
{
    public class D_InterfaceBroker
    {
        /// <summary>
        /// Set once by SetupChannel and then reused. A non-null value is what stops a second
        /// channel from being built and registered, which ChannelServices would reject for a
        /// channel with the same name.
        /// </summary>
        private static IChannel mChannel = null;
		/// <summary>
		/// Service URL, written together with mChannel, so it holds a value only after SetupChannel
		/// has run.
		/// </summary>
		private static string mConnURL;

		/// <summary>
		/// These values are sent as plain ints to addOutofVault and canOutofVault, so the numbers
		/// must stay as they are.
		/// </summary>
		public enum EncryptMode {
			en_ENCRYPT = 0,
			en_DECRYPT = 1,
			en_INDEX = 2
			}

		/// <summary>
		/// Last vault list returned by DSGetVaulList. It is reset to an empty array on every
		/// failure, so it is never null.
		/// </summary>
		private static string[] m_VaultLis = new string[0];

		/// <summary>
		/// Only the first call does any work. DSRuntime.DSCommPort chooses the transport: a number
		/// other than 0 selects TCP, and anything else selects IPC.
		/// </summary>
		private static void SetupChannel()
		{
			if (mChannel == null) {
				// The session id goes into the port or pipe name, so each Windows session talks to
				// its own service endpoint.
				int mySessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
				int port = 0;
				try {
					port = Convert.ToInt32(DSRuntime.DSCommPort);
				} catch (Exception) {
					DebugMgr.Warning("Convert DSCommPort Error.. it seems IPC Port...");
					port = 0;
				}

				if (port != 0)	// Use TCP port
				{
					mChannel = new TcpChannel();
					mConnURL = "tcp://127.0.0.1:" + (port + mySessionId) + "/CysatoDSInterface";
				}
				else //Use IPC port
				{
					BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
					// Low limits which types the binary formatter will deserialize on this
					// channel's server side.
					provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
					System.Collections.IDictionary props = new System.Collections.Hashtable();
					// The channel name includes the session id. This keeps the name distinct from
					// any other remoting channel that might be registered.
					props["name"] = "CysatoDSClient_Ipc_D_Interface_" + mySessionId;
					props["authorizedGroup"] = "Everyone";

					mChannel = new IpcChannel(props, null, provider);
					mConnURL = "ipc://" + DSRuntime.DSCommPort + "_" + mySessionId + "/CysatoDSInterface";
				}

				ChannelServices.RegisterChannel(mChannel, false);
			}
		}

        /// <summary>
        /// Returns null if channel setup throws. Activator.GetObject only builds a proxy and does
        /// not contact the service, so an unreachable service shows up only when the first method
        /// is called. Callers make that call inside their own try, so an exception or a null proxy
        /// ends in their catch, which logs it and returns the default.
        /// </summary>
        public static CysatoDSInterface GetRemoteObj()
        {
			try {
				SetupChannel();

				Type t = typeof(CysatoDSInterface);
				return (CysatoDSInterface)Activator.GetObject(t, mConnURL);
			}
			catch(Exception e)
			{
				 DebugMgr.Error(e);
				 return null;
			}
        }

		/// <summary>
		/// This is the pattern the other fire-and-forget wrappers share: nothing is sent when not
		/// logged in, and a remote failure is logged and swallowed, so callers get no signal that
		/// the request was lost.
		/// </summary>
		public static void DS_EncryptFiles(string[] files)
		{
            if (!DSRuntime.IsLogin)
                return;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.addEncryptFiles(files);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
		}

		public static void DS_AuthorizeFiles(string[] files)
		{
            if (!DSRuntime.IsLogin)
                return;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.addAuthorizeFiles(files);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
		}

		public static void DS_DecryptFiles(string[] files)
		{
            if (!DSRuntime.IsLogin)
                return;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.addDecryptFiles(files);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }

        }

		/// <summary>
		/// Maps the remote int result to a bool: 0 becomes false and any other value becomes true.
		/// Not logged in, or any exception, also gives false.
		/// </summary>
		public static bool DS_OutofVault(string[] files, EncryptMode encryptType)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                if (mDSDispatcher.addOutofVault(files, (int)encryptType) == 0)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
        }

		public static void DS_RequestDecryptFiles(string[] files)
		{
            if (!DSRuntime.IsLogin)
                return;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.addRequestDecryptFile(files);
            }
            catch(Exception e)
            {
                DebugMgr.Error(e);
            }
		}

		/// <summary>
		/// Returns an empty string when not logged in or when the remote call fails, so callers
		/// cannot tell a failure from an empty name.
		/// </summary>
		public static string DS_GetTokenName(int tokenId)
		{
            if (!DSRuntime.IsLogin)
                return "";

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.getUserTokenName(tokenId);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return "";
            }
		}

        public static string DS_GetRoleName(int roleId)
        {
            if (!DSRuntime.IsLogin)
                return "";

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.getRoleTokenName(roleId);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return "";
            }
        }

        public static string DS_GetSecurityLevelName(int level)
        {
            if (!DSRuntime.IsLogin)
                return "";

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.getSecureLevelName(level);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return "";
            }
        }

        public static bool DS_IsPolicyProcess(string appName)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.isPolicyProcess(appName);
            }
            catch (System.Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
		}

		public static bool DS_IsFreeViewerProcess(string appName)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();
            try
            {
                return mDSDispatcher.isFreeViewerProcess(appName);
            }
            catch (System.Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
		}
        
		/// <summary>
		/// The path is used only for the local vault check. The remote question takes no path, so
		/// its answer is the same for every file outside a vault.
		/// </summary>
		public static bool DS_CanDecryptFile(string path)
		{
            if (!DSRuntime.IsLogin)
                return false;

            //no decrypt file in vault;
            if (Vault.IsVaultPath(path))
                return false;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();
            try
            {
                return mDSDispatcher.canDecryptFile();
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
		}

		public static bool DS_CanRequestDecryptFile(string path)
		{
            if (!DSRuntime.IsLogin)
                return false;

            //no decrypt file in vault;
            if (Vault.IsVaultPath(path))
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.canRequestDecryptFile();
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
		}
		
		/// <summary>
		/// No local vault check here. The path goes to the service together with en_DECRYPT (1),
		/// while DS_CanOutofVault sends en_ENCRYPT (0) for the same question.
		/// </summary>
		public static bool DS_CanOutofVaultDecrypt(string path)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.canOutofVault(path, (int)EncryptMode.en_DECRYPT);                
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }

		}

		public static bool DS_CanOutofVault(string path)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {   
                return mDSDispatcher.canOutofVault(path, (int)EncryptMode.en_ENCRYPT);
                
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }

        }

		public static bool DS_CanAuthorizeFile(string path)
		{
            if (!DSRuntime.IsLogin)
                return false;

            if (Vault.IsVaultPath(path))
                return false;


			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.canAuthorizeFile();
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
		}

        /// <summary>
        /// Decided without any remote call. The result is true only for WorkingMode 0, 2, 3 or 8
        /// and a path outside any vault. Any other mode gives false.
        /// </summary>
        public static bool DS_CanEncryptFile(string path)
        {
            if (!DSRuntime.IsLogin)
                return false;

			if (Vault.IsVaultPath(path))
				return false;
			
            switch (DSRuntime.WorkingMode)
            {
                case 0:
                    return true;

                case 2:
                case 3:
                    return true;

                case 8:
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Uses the same mode set as DS_CanEncryptFile and DS_CanRestoreFile, so a change to one
        /// set usually belongs in all three.
        /// </summary>
        public static bool DS_CanCompressFile(string path)
        {
            if (!DSRuntime.IsLogin)
                return false;

			if (Vault.IsVaultPath(path))
				return false;
			
            switch (DSRuntime.WorkingMode)
            {
                case 0:
                    return true;

                case 2:
                case 3:
                    return true;

                case 8:
                    return true;
            }

            return false;
        }
        
        public static bool DS_CanRestoreFile(string path)
        {
            if (!DSRuntime.IsLogin)
                return false;

			if (Vault.IsVaultPath(path))
				return false;
			
            switch (DSRuntime.WorkingMode)
            {
                case 0:
                    return true;

                case 2:
                case 3:
                    return true;

                case 8:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the encrypt, compress and restore checks, mode 2 gives false here. For example,
        /// WorkingMode 2 allows encryption but not a security level.
        /// </summary>
        public static bool DS_CanSecurityLevel(string path)
        {
            if (!DSRuntime.IsLogin)
                return false;

            if (Vault.IsVaultPath(path))
                return false;

            switch (DSRuntime.WorkingMode)
            {
                case 0:
                    return true;

                case 3:
                    return true;

                case 8:
                    return true;

                case 2:
                    return false;
            }

            return false;
        }

        public static bool DS_CanChangeKey()
        {
            if (!DSRuntime.IsLogin)
                return false;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.canChangeKey();
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
        }

		/// <summary>
		/// The inner try turns a remote failure into an empty list. The outer try catches anything
		/// else, and both paths leave m_VaultLis as an empty array.
		/// </summary>
		public static string[] DSGetVaulList()
		{
            if (!DSRuntime.IsLogin)
                return new string[0];

            try
            {
                string[] vaults;
			    CysatoDSInterface mDSDispatcher = GetRemoteObj();
                try
                {
                    vaults = mDSDispatcher.queryVaultList();
                }
                catch (Exception ee)
                {
                    vaults = new string[0];
                    DebugMgr.Error(ee);
                }

			    if (vaults == null || vaults.Length == 0)
				    m_VaultLis = new string[0];
			    else
				    m_VaultLis = vaults;

                // Returns the stored array itself, so every caller shares the same instance until
                // the next query replaces it.
                return m_VaultLis;
            }
            catch (Exception e)
            {
                DebugMgr.Error(e.Message);
                m_VaultLis = new string[0];
                return m_VaultLis;
            }
            
		}

		/// <summary>
		/// Starting at MinValue ensures the first call after startup always queries the service.
		/// </summary>
		static DateTime mEncryptExtLastQuery = DateTime.MinValue;
		static string[] mEncryptExts = new string[0];
		public static string[] DS_ListEncryptExt()
		{
			if (!DSRuntime.IsLogin)
                return new string[0];

			try
			{
				// The remote query runs at most once every two seconds. For example, calls at t
				// and t+1s both return the cached array, and a call at t+3s queries again.
				if ((DateTime.Now - mEncryptExtLastQuery) > new TimeSpan(0, 0, 2))
				{
					CysatoDSInterface mDSDispatcher = GetRemoteObj();
					string[] exts;
                    try
                    {
                        exts = mDSDispatcher.listEncryptExt();
                    }
                    catch (System.Exception e)
                    {
                        DebugMgr.Error(e);
                        exts = new string[0];
                    }

					if (exts == null || exts.Length == 0)
						mEncryptExts = new string[0];
					else
					{
						System.Collections.Generic.List<string> eexts = new System.Collections.Generic.List<string>();
						for (int i = 0; i < exts.Length; i++)
						{
							// Drops the first character and lowercases the rest, so ".DOCX"
							// becomes "docx". An empty entry would make Substring throw, which
							// ends in the outer catch.
							eexts.Add(exts[i].Substring(1).ToLower());
						}

						mEncryptExts = eexts.ToArray();
					}

					// Not reached when the outer catch runs, so after such a failure the next call
					// queries again instead of waiting two seconds.
					mEncryptExtLastQuery = DateTime.Now;
				}

				return mEncryptExts;
			}
			catch (Exception e)
			{
				DebugMgr.Error(e.Message);
				mEncryptExts = new string[0];
				return mEncryptExts;
			}
		}

		public static bool DS_IsFileArchived(string archiveId)
		{
            if (!DSRuntime.IsLogin)
                return false;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                return mDSDispatcher.isExpireArchiveID(archiveId);
            }
            catch (System.Exception e)
            {
                DebugMgr.Error(e);
                return false;
            } 
		}

		public static void DS_FireCustomizeLog(int category, int type, string filename, string description)
		{
            if (!DSRuntime.IsLogin)
                return;

			CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.fireCustomizeLog(category, type, filename, description);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
		}

        public static int DS_GetWorkingMode()
        {
            // -1 is returned both when not logged in and when the remote call fails.
            int rtn = -1;

            if (!DSRuntime.IsLogin)
                return rtn;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                rtn = mDSDispatcher.getUIMode();
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            } 

            return rtn;
        }

		/// <summary>
		/// Returns true when not logged in, unlike the other checks, and in that case json_str is
		/// left as the caller passed it. A remote failure returns false.
		/// </summary>
		public static bool DS_CanMassCopyFiles(ref string json_str)
        {
            if (!DSRuntime.IsLogin)
                return true;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                // Cleared before the call so that, if the call throws, the caller sees null rather
                // than its old value.
                json_str = null;
                return mDSDispatcher.canDoCopy(ref json_str);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
        }

		public static bool DS_CanMassDeleteFiles(ref string json_str)
        {
            if (!DSRuntime.IsLogin)
                return true;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                json_str = null;
                return mDSDispatcher.canDoDelete(ref json_str);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
        }

        /// <summary>
        /// This is the only method here with no login check, so it is forwarded even when no one is
        /// logged in.
        /// </summary>
        public static void DS_TriggerSyncLog()
        {
            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.triggerSyncLog();                
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }

        public static void DS_SendTaskbarMsg(string msg)
        {
            if (!DSRuntime.IsLogin)
                return;

            CysatoDSInterface mDSDispatcher = GetRemoteObj();

            try
            {
                mDSDispatcher.sendTaskbarMsg(msg);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }
    }
}
