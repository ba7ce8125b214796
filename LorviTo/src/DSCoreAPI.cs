/*
 * Forwards managed calls to a set of native DLLs, picking the 32-bit or 64-bit build at each call
 * by checking the pointer size of the running process. Each public method repeats the same branch
 * and hands its arguments to the matching extern in the private x86 or x64 class, which declare
 * the same entry points against differently named DLL files. Some wrappers add managed handling:
 * fixed-size buffers for header and watermark reads, exceptions for nonzero native status, joining
 * a split 64-bit size, and guard checks before encryption. IsSecuFile and IsFreeViewFile build on
 * GetPayloadType, and EncryptFile builds on FileExists and IsSecuFile.
 */
using MINOZA.Headers;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace LorviTo
{
    /// <summary>
    /// Static facade only; it holds no state, so every call is decided afresh by the pointer-size
    /// test and goes straight to native code.
    /// </summary>
    class DSCoreAPI
    {
        public static int DSUtilMain()
        {
            // IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this picks the DLL
            // whose bitness matches the process; loading the other build would fail.
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.DSUtilMain();
            }
            else
            {
                return DSCoreAPI.x64.DSUtilMain();
            }
        }

        /// <summary>
        /// The IntPtr is handed to native code unchanged; the caller owns whatever memory it points
        /// to.
        /// </summary>
        public static void DSUtil_VC_GetUILanguage(IntPtr lang)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                DSCoreAPI.x86.DSUtil_VC_GetUILanguage(lang);
            }
            else
            {
                DSCoreAPI.x64.DSUtil_VC_GetUILanguage(lang);
            }
        }

        /// <summary>
        /// Maps to the native export DSUtil_VC_IAmVExplorer, not to an export of the same name; the
        /// int status is returned as is.
        /// </summary>
        public static int IsVaultExploreNotifcation()
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.IsVaultExploreNotifcation();
            }
            else
            {
                return DSCoreAPI.x64.IsVaultExploreNotifcation();
            }
        } //IsVaultExploreNotifcation

        /// <summary>
        /// The native result comes back twice: the int return value and the flag written through
        /// isVaultPath, which is marshaled as a 4-byte Win32 BOOL by default.
        /// </summary>
        public static int IsVaultPath(string path, ref bool isVaultPath)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.IsVaultPath(path, ref isVaultPath);
            }
            else
            {
                return DSCoreAPI.x64.IsVaultPath(path, ref isVaultPath);
            }
        } //IsVaultPath

        public static int DSVault_SecuPidAdd(uint pid)
        {
            // Passed as the first native argument, which the extern declaration names
            // magic_number; the pid follows it.
            const uint SECU_PID_REQ_ADD = 0x05CAFFD5;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.DSVault_SecuPidAdd(SECU_PID_REQ_ADD, pid);
            }
            else
            {
                return DSCoreAPI.x64.DSVault_SecuPidAdd(SECU_PID_REQ_ADD, pid);
            }
        } //DSVault_SecuPidAdd

        /// <summary>
        /// Calls the export named DSMain in the DSWndHook DLL; DSUtilMain and DSCoreMain reach
        /// exports with that same name in other DLLs.
        /// </summary>
        public static int DSWndHookMain()
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.DSWndHookMain();
            }
            else
            {
                return DSCoreAPI.x64.DSWndHookMain();
            }
        }

        /// <summary>
        /// Both values go to native code unchanged; nothing is returned.
        /// </summary>
        public static void WJExpHok_SetAsVault(int isVault, bool bIntegrateEPDM)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                DSCoreAPI.x86.WJExpHok_SetAsVault(isVault, bIntegrateEPDM);
            }
            else
            {
                DSCoreAPI.x64.WJExpHok_SetAsVault(isVault, bIntegrateEPDM);
            }
        } //WJExpHok_SetAsVault

        public static int DSCoreMain()
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                return DSCoreAPI.x86.DSCoreMain();
            }
            else
            {
                return DSCoreAPI.x64.DSCoreMain();
            }
        }

        /// <summary>
        /// The native declaration returns an int, which this wrapper drops.
        /// </summary>
        public static void DumpNativeCallStack()
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                DSCoreAPI.x86.DumpNativeCallStack();
            }
            else
            {
                DSCoreAPI.x64.DumpNativeCallStack();
            }
        }

        public static void SetConsoleHandle(IntPtr handle)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                DSCoreAPI.x86.SetConsoleHandle(handle);
            }
            else
            {
                DSCoreAPI.x64.SetConsoleHandle(handle);
            }
        }

        /// <summary>
        /// Returns whatever the native check reports for the path; EncryptFile and DecryptFile use
        /// it as an early-exit guard.
        /// </summary>
        public static bool FileExists(String path)
        {
            bool ret = false;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.FileExists(path);
            }
            else
            {
                ret = DSCoreAPI.x64.FileExists(path);
            }
            return ret;
        }

        /// <summary>
        /// The raw native value is returned; callers treat values below -1 as negated error codes
        /// and compare the rest against DT_PAYLOAD_TYPE.
        /// </summary>
        public static int GetPayloadType(String fullname)
        {
            int ret = -1;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.GetPayloadType(fullname);
            }
            else
            {
                ret = DSCoreAPI.x64.GetPayloadType(fullname);
            }
            return ret;
        }

        /// <summary>
        /// Returns a 512-byte buffer filled by native code, or throws when the native status is
        /// nonzero.
        /// </summary>
        public static Byte[] GetRawHeader(String fullname)
        {
            // Native code receives the array with no length, so 512 bytes is the size both sides
            // must agree on; the native side must not write past it.
            Byte[] raw_header = new Byte[512];
            // Bytes that native code leaves unwritten stay zero in the result.
            for (var i = 0; i < raw_header.Length; i++)
            {
                raw_header[i] = 0;
            }

            int ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.GetRawHeader(fullname, raw_header);
            }
            else
            {
                ret = DSCoreAPI.x64.GetRawHeader(fullname, raw_header);
            }

            // Any nonzero status is an error; the code is put into the message and no partial
            // buffer is returned.
            if (ret != 0)
            {
                throw new Exception("GetRawHeader() error=" + ret);
            }
            return raw_header;
        }

        /// <summary>
        /// Writes the token id into the file through native code and throws on any nonzero status,
        /// so a return means the native call reported success.
        /// </summary>
        public static void SetSecuLvlTokenId(String fullname, uint secu_lvl_token_id)
        {
            int ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.SetSecuLvlTokenId(fullname, secu_lvl_token_id);
            }
            else
            {
                ret = DSCoreAPI.x64.SetSecuLvlTokenId(fullname, secu_lvl_token_id);
            }

            if (ret != 0)
            {
                throw new Exception("SetSecuLvlTokenId() error=" + ret);
            }
        }

        /// <summary>
        /// Same pattern as GetRawHeader, but with a 1024-byte buffer that native code fills without
        /// being told its length.
        /// </summary>
        public static Byte[] GetRawWatermark(String fullname)
        {
            Byte[] raw_wm = new Byte[1024];
            for (var i = 0; i < raw_wm.Length; i++)
            {
                raw_wm[i] = 0;
            }

            int ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.GetRawWatermark(fullname, raw_wm);
            }
            else
            {
                ret = DSCoreAPI.x64.GetRawWatermark(fullname, raw_wm);
            }

            if (ret != 0)
            {
                throw new Exception("GetRawWatermark() error=" + ret);
            }
            return raw_wm;
        }

        /// <summary>
        /// Example: size_high = 1 and a return of -1 (0xFFFFFFFF) give 0x1FFFFFFFF = 8589934591
        /// bytes. Because the return value doubles as the low part, no error status can be told
        /// apart from a size here.
        /// </summary>
        public static long GetRealSize(String fullname)
        {
            int size_high = 0;
            int ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.GetRealSize(fullname, out size_high);
            }
            else
            {
                ret = DSCoreAPI.x64.GetRealSize(fullname, out size_high);
            }
            // The native call returns one part of the size and fills the other through size_high.
            // The high part is shifted into the upper 32 bits and the low part is taken as unsigned.
            return (((long)size_high << 32) | (uint)ret);
        }

        /// <summary>
        /// Reads a second size through the same split-size convention as GetRealSize.
        /// </summary>
        public static long GetRawSize(String fullname)
        {
            int size_high = 0;
            var ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.GetRawSize(fullname, out size_high);
            }
            else
            {
                ret = DSCoreAPI.x64.GetRawSize(fullname, out size_high);
            }
            
            // Example: size_high = 0 and ret = 1000 give 1000; a negative ret still becomes a
            // large positive low part because of the uint cast.
            return (((long)size_high << 32) | (uint)ret);
        } //GetRawSize

        /// <summary>
        /// Directories are answered false without touching native code; otherwise the result rests
        /// only on the payload type.
        /// </summary>
        public static bool IsSecuFile(String fullname)
        {
            if (Directory.Exists(fullname))
            {
                return false;
            }

            var payloadType = GetPayloadType(fullname);
            // Values below -1 carry a negated error code, so -5 is reported as error=5; -1 is not
            // treated as an error and goes on to the comparison.
            if (payloadType < -1)
            {
                throw new Exception(String.Format("[IsSecuFile]{0}, error={1}", fullname, (-payloadType)));
            }
            // Any payload type other than DT_PAYLOAD_TYPE_INVALID counts as a secure file.
            return (payloadType == (int)DT_PAYLOAD_TYPE.DT_PAYLOAD_TYPE_INVALID) ? false : true;
        } //IsSecuFile

        // Determines whether the specified file is a secure document of View category
        // return: True if the specified file is a secure document of View category otherwise False
        public static bool IsFreeViewFile(String fullname)
        {
            // Same directory and error handling as IsSecuFile, so both methods agree on which
            // paths they reject or throw for.
            if (Directory.Exists(fullname))
            {
                return false;
            }

            var payloadType = GetPayloadType(fullname);
            if (payloadType < -1)
            {
                throw new Exception(String.Format("[IsFreeViewFile]{0}, error={1}", fullname, (-payloadType)));
            }

            if (payloadType == (int)DT_PAYLOAD_TYPE.DT_PAYLOAD_TYPE_INVALID)
            {
                return false;
            }

            // The payload type is fetched from native code again here and cast; the result is true
            // only for the SECUMEM, VIEWMEM and VIEWMEM_REMOTE types.
            DT_PAYLOAD_TYPE dt = (DT_PAYLOAD_TYPE)GetPayloadType(fullname);
            var result = (dt == DT_PAYLOAD_TYPE.DT_PAYLOAD_TYPE_SECUMEM ||
                dt == DT_PAYLOAD_TYPE.DT_PAYLOAD_TYPE_VIEWMEM ||
                dt == DT_PAYLOAD_TYPE.DT_PAYLOAD_TYPE_VIEWMEM_REMOTE);
            return result;
        }

        /// <summary>
        /// Encrypts in place through native code using DSRuntime.PrivateKey as it stands at call
        /// time; every guard below returns silently, and a native failure is logged, not thrown.
        /// </summary>
        public static void EncryptFile(String fullname, long real_size)
        {
            if (fullname == null)
            {
                return;
            }

            // Returns before the skip-path and payload checks, so a missing file never reaches
            // native encryption.
            if (!FileExists(fullname))
            {
                return;
            }
            // The path is lowercased before the check, so a skip list written in lowercase matches
            // regardless of how the caller cased the path.
            if (LorviTo.OverlayIcon.PathInfo.IsSkipPath(fullname.ToLower()))
            {
                return;
            }

            // Already secure files are left alone, so a file is not encrypted twice. IsSecuFile
            // can throw for a payload error, and that exception is not caught here.
            if (IsSecuFile(fullname))
            {
                return;
            }

            var ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.DSEncryptFile(DSRuntime.PrivateKey, fullname, real_size);
            }
            else
            {
                ret = DSCoreAPI.x64.DSEncryptFile(DSRuntime.PrivateKey, fullname, real_size);
            }
            // Unlike DecryptFile, a failure here only goes to the error log and the caller carries
            // on.
            if (ret != 0)
            {
                LorviTo.DebugMgr.Error(String.Format("[DSEncryptFile] {0} error={1}", fullname, ret));
            }
        } //EncryptFile

        /// <summary>
        /// Shares the null, existence and skip-path guards with EncryptFile but has no IsSecuFile
        /// check, so every file that passes them goes to native decryption.
        /// </summary>
        public static void DecryptFile(String fullname)
        {
            if (fullname == null)
            {
                return;
            } //if

            if (!FileExists(fullname))
            {
                return;
            } //if

            if (LorviTo.OverlayIcon.PathInfo.IsSkipPath(fullname.ToLower()))
            {
                return;
            }

            var ret = 0;
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                ret = DSCoreAPI.x86.DSDecryptFile(DSRuntime.PrivateKey, fullname);
            }
            else
            {
                ret = DSCoreAPI.x64.DSDecryptFile(DSRuntime.PrivateKey, fullname);
            }

            // A native failure throws with the file name and code, so callers must be ready to
            // catch it.
            if (ret != 0)
            {
                throw new Exception(String.Format("[DSDecryptFile] {0} error={1}", fullname, ret));
            }
        } //DecryptFile

        /// <summary>
        /// Passes the path to native code and returns nothing, so a caller gets no status back.
        /// </summary>
        public static void ActiveProgressFile(String fullname)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                DSCoreAPI.x86.ActiveProgressFile(fullname);
            }
            else
            {
                DSCoreAPI.x64.ActiveProgressFile(fullname);
            }
        } //ActiveProgressFile

        /// <summary>
        /// Both arrays are sent with their element counts; a null array throws a
        /// NullReferenceException on .Length before any native call is made.
        /// </summary>
        public static void InitAgentLessData(string private_key, uint secu_lvl_token_id, uint[] read_tokens, uint[] role_list)
        {
            if (Marshal.SizeOf(IntPtr.Zero) == 4)
            {
                // The key is marshaled as UTF-16 here, while DSEncryptFile and DSDecryptFile take
                // it as an ANSI string.
                DSCoreAPI.x86.InitAgentLessData(private_key, secu_lvl_token_id, read_tokens, read_tokens.Length, role_list, role_list.Length);
            }
            else
            {
                DSCoreAPI.x64.InitAgentLessData(private_key, secu_lvl_token_id, read_tokens, read_tokens.Length, role_list, role_list.Length);
            }
        } //InitAgentLessData

        #region Dll Wrapper

        /// <summary>
        /// Extern declarations for the 32-bit DLL builds; the public wrappers call into this class
        /// only when pointers are 4 bytes.
        /// </summary>
        private class x86
        {
            /// <summary>
            /// EntryPoint lets several managed names bind to exports called DSMain in different
            /// DLLs.
            /// </summary>
            [DllImport("DSUtil.x86.dll", EntryPoint = "DSMain")]
            public static extern int DSUtilMain();
            [DllImport("DSUtil.x86.dll")]
            public static extern void DSUtil_VC_GetUILanguage(IntPtr lang);
            [DllImport("DSWndHook.x86.dll", EntryPoint = "DSMain")]
            public static extern int DSWndHookMain();
            [DllImport("DSUtil.x86.dll", EntryPoint = "DSUtil_VC_IAmVExplorer")]
            public static extern int IsVaultExploreNotifcation();
            [DllImport("DSUtil.x86.dll", EntryPoint = "DSUtil_VC_IsVaultPath")]
            public static extern int IsVaultPath([MarshalAs(UnmanagedType.LPWStr)]String path, ref bool isVaultPath);
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_SecuPidAdd(uint magic_number, uint pid);
            [DllImport("WJExpHok.x86.dll")]
            public static extern void WJExpHok_SetAsVault(int isVault, bool bIntegrateEPDM);
            [DllImport("DSCore.x86.dll", EntryPoint = "DSMain")]
            public static extern int DSCoreMain();
            [DllImport("DSCore.x86.dll")]
            public static extern int DumpNativeCallStack();
            [DllImport("DSCore.x86.dll")]
            public static extern void SetConsoleHandle(IntPtr handle);
            /// <summary>
            /// The return is marshaled as a 4-byte Win32 BOOL by default.
            /// </summary>
            [DllImport("DSCore.x86.dll")]
            public static extern Boolean FileExists([MarshalAs(UnmanagedType.LPWStr)]string fullname);
            [DllImport("DSCore.x86.dll")]
            public static extern int GetPayloadType([MarshalAs(UnmanagedType.LPWStr)]string fullname);
            /// <summary>
            /// Blittable byte arrays are pinned for the call, so bytes written by native code show
            /// up in the managed buffer.
            /// </summary>
            [DllImport("DSCore.x86.dll")]
            public static extern int GetRawHeader([MarshalAs(UnmanagedType.LPWStr)]string fullname, Byte[] raw_header);
            [DllImport("DSCore.x86.dll")]
            public static extern int SetSecuLvlTokenId([MarshalAs(UnmanagedType.LPWStr)]string fullname, uint secu_lvl_token_id);
            [DllImport("DSCore.x86.dll")]
            public static extern int GetRawWatermark([MarshalAs(UnmanagedType.LPWStr)]string fullname, Byte[] raw_wm);
            /// <summary>
            /// The low part of the size is the return value and the high part comes through
            /// size_high.
            /// </summary>
            [DllImport("DSCore.x86.dll")]
            public static extern int GetRealSize([MarshalAs(UnmanagedType.LPWStr)]string fullname, out int size_high);
            [DllImport("DSCore.x86.dll")]
            public static extern int GetRawSize([MarshalAs(UnmanagedType.LPWStr)]string fullname, out int size_high);
            /// <summary>
            /// The size is passed as a 64-bit value.
            /// </summary>
            [DllImport("DSCore.x86.dll")]
            public static extern int DSEncryptFile([MarshalAs(UnmanagedType.LPStr)]String private_key, [MarshalAs(UnmanagedType.LPWStr)]String fullname, long real_size);
            [DllImport("DSCore.x86.dll")]
            public static extern int DSDecryptFile([MarshalAs(UnmanagedType.LPStr)]String private_key, [MarshalAs(UnmanagedType.LPWStr)]String fullname);
            [DllImport("DSCore.x86.dll")]
            public static extern void ActiveProgressFile([MarshalAs(UnmanagedType.LPWStr)]String fullname);
            [DllImport("DSCore.x86.dll")]
            public static extern void InitAgentLessData([MarshalAs(UnmanagedType.LPWStr)]string private_key, uint secu_lvl_token_id, uint[] read_tokens, int read_tokens_count, uint[] role_list, int role_list_count);
        };

        /// <summary>
        /// Extern declarations for the 64-bit DLL builds; every signature matches its x86
        /// counterpart so the wrappers can call either with the same arguments.
        /// </summary>
        private class x64
        {
            /// <summary>
            /// Declaration order differs from the x86 class, which has no effect because each
            /// extern is bound by name.
            /// </summary>
            [DllImport("DSUtil.x64.dll", EntryPoint = "DSMain")]
            public static extern int DSUtilMain();
            [DllImport("DSCore.x64.dll", EntryPoint = "DSMain")]
            public static extern int DSCoreMain();
            [DllImport("DSUtil.x64.dll")]
            public static extern void DSUtil_VC_GetUILanguage(IntPtr lang);
            [DllImport("DSWndHook.x64.dll", EntryPoint = "DSMain")]
            public static extern int DSWndHookMain();
            [DllImport("DSUtil.x64.dll", EntryPoint = "DSUtil_VC_IAmVExplorer")]
            public static extern int IsVaultExploreNotifcation();
            [DllImport("DSUtil.x64.dll", EntryPoint = "DSUtil_VC_IsVaultPath")]
            public static extern int IsVaultPath([MarshalAs(UnmanagedType.LPWStr)]String path, ref bool isVaultPath);
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_SecuPidAdd(uint magic_number, uint pid);
            [DllImport("WJExpHok.x64.dll")]
            public static extern void WJExpHok_SetAsVault(int isVault, bool bIntegrateEPDM);
            [DllImport("DSCore.x64.dll")]
            public static extern int DumpNativeCallStack();
            [DllImport("DSCore.x64.dll")]
            public static extern void SetConsoleHandle(IntPtr handle);
            [DllImport("DSCore.x64.dll")]
            public static extern Boolean FileExists([MarshalAs(UnmanagedType.LPWStr)]string fullname);
            [DllImport("DSCore.x64.dll")]
            public static extern int GetPayloadType([MarshalAs(UnmanagedType.LPWStr)]string fullname);
            [DllImport("DSCore.x64.dll")]
            public static extern int GetRawHeader([MarshalAs(UnmanagedType.LPWStr)]string fullname, Byte[] raw_header);
            [DllImport("DSCore.x64.dll")]
            public static extern int SetSecuLvlTokenId([MarshalAs(UnmanagedType.LPWStr)]string fullname, uint secu_lvl_token_id);
            [DllImport("DSCore.x64.dll")]
            public static extern int GetRawWatermark([MarshalAs(UnmanagedType.LPWStr)]string fullname, Byte[] raw_wm);
            [DllImport("DSCore.x64.dll")]
            public static extern int GetRealSize([MarshalAs(UnmanagedType.LPWStr)]string fullname, out int size_high);
            [DllImport("DSCore.x64.dll")]
            public static extern int GetRawSize([MarshalAs(UnmanagedType.LPWStr)]string fullname, out int size_high);
            [DllImport("DSCore.x64.dll")]
            public static extern int DSEncryptFile([MarshalAs(UnmanagedType.LPStr)]String private_key, [MarshalAs(UnmanagedType.LPWStr)]String fullname, long real_size);
            [DllImport("DSCore.x64.dll")]
            public static extern int DSDecryptFile([MarshalAs(UnmanagedType.LPStr)]String private_key, [MarshalAs(UnmanagedType.LPWStr)]String fullname);
            [DllImport("DSCore.x64.dll")]
            public static extern void ActiveProgressFile([MarshalAs(UnmanagedType.LPWStr)]String fullname);
            [DllImport("DSCore.x64.dll")]
            public static extern void InitAgentLessData([MarshalAs(UnmanagedType.LPWStr)]string private_key, uint secu_lvl_token_id, uint[] read_tokens, int read_tokens_count, uint[] role_list, int role_list_count);
        };

        #endregion

    }
}
