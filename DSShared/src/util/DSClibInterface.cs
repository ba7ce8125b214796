using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// The client's calls into the product's native libraries: the vault kernel's lists
    /// (DSVault) and the virtual-machine checks (DSUtil), each through the 32- or 64-bit library
    /// that matches the process; and the file MD5 that the policies and uploads compare.
    /// </summary>
    public class DSClibInterface
    {
        public static DSClibInterface thisInstance = null;
        public static DSClibInterface getInstance()
        {
            if (thisInstance == null)
                thisInstance = new DSClibInterface();
            return thisInstance;
        }

        /// <summary>
        /// Request code that the vault library expects beside a process id.
        /// </summary>
        private const uint SECU_PID_REQ_ADD = 0x05CAFFD5;

        private static bool isX86()
        {
            return Marshal.SizeOf(IntPtr.Zero) == 4;
        }

        /// <summary>
        /// The MD5 of the file as upper-case hex.
        /// </summary>
        public String DSClib_GetFileMD5(String filename)
        {
            return GUtilCtrl.getInstance().getMD5FromFile(filename);
        }

        public bool DSCLib_IsinsideVMWare()
        {
            return (isX86() ? x86.DSUtil_IsInsideVMWare() : x64.DSUtil_IsInsideVMWare()) != 0;
        }

        public bool DSClib_IsInsideVPC()
        {
            return (isX86() ? x86.DSUtil_IsInsideVPC() : x64.DSUtil_IsInsideVPC()) != 0;
        }

        public bool DSClib_IsInsideXEN()
        {
            return (isX86() ? x86.DSUtil_IsInsideXEN() : x64.DSUtil_IsInsideXEN()) != 0;
        }

        public bool DSClib_IsInsideHyperV()
        {
            return (isX86() ? x86.DSUtil_IsInsideHyperV() : x64.DSUtil_IsInsideHyperV()) != 0;
        }

        public int DSVault_KernelAlive()
        {
            return isX86() ? x86.DSVault_KernelAlive() : x64.DSVault_KernelAlive();
        }

        public int DSVault_SecuPidAdd(int pid)
        {
            return isX86() ? x86.DSVault_SecuPidAdd(SECU_PID_REQ_ADD, (uint)pid) : x64.DSVault_SecuPidAdd(SECU_PID_REQ_ADD, (uint)pid);
        }

        public int DSVault_SecuAppsClear()
        {
            return isX86() ? x86.DSVault_SecuAppsClear() : x64.DSVault_SecuAppsClear();
        }

        public int DSVault_SecuAppsAdd(String name)
        {
            return isX86() ? x86.DSVault_SecuAppsAdd(name) : x64.DSVault_SecuAppsAdd(name);
        }

        public int DSVault_ProtectIPsClear()
        {
            return isX86() ? x86.DSVault_ProtectIPsClear() : x64.DSVault_ProtectIPsClear();
        }

        public int DSVault_ProtectIPsAdd(String ip)
        {
            return isX86() ? x86.DSVault_ProtectIPsAdd(ip) : x64.DSVault_ProtectIPsAdd(ip);
        }

        public int DSVault_ProtectPathClear()
        {
            return isX86() ? x86.DSVault_ProtectPathClear() : x64.DSVault_ProtectPathClear();
        }

        public int DSVault_ProtectPathAdd(String path)
        {
            return isX86() ? x86.DSVault_ProtectPathAdd(path) : x64.DSVault_ProtectPathAdd(path);
        }

        private class x86
        {
            [DllImport("DSUtil.x86.dll")]
            public static extern int DSUtil_IsInsideVMWare();
            [DllImport("DSUtil.x86.dll")]
            public static extern int DSUtil_IsInsideVPC();
            [DllImport("DSUtil.x86.dll")]
            public static extern int DSUtil_IsInsideXEN();
            [DllImport("DSUtil.x86.dll")]
            public static extern int DSUtil_IsInsideHyperV();

            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_KernelAlive();
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_SecuPidAdd(uint magic_number, uint pid);
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_SecuAppsClear();
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_SecuAppsAdd([MarshalAs(UnmanagedType.LPWStr)] String name);
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_ProtectIPsClear();
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_ProtectIPsAdd([MarshalAs(UnmanagedType.LPWStr)] String ip);
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_ProtectPathClear();
            [DllImport("DSVault-x86.dll")]
            public static extern int DSVault_ProtectPathAdd([MarshalAs(UnmanagedType.LPWStr)] String path);
        }

        private class x64
        {
            [DllImport("DSUtil.x64.dll")]
            public static extern int DSUtil_IsInsideVMWare();
            [DllImport("DSUtil.x64.dll")]
            public static extern int DSUtil_IsInsideVPC();
            [DllImport("DSUtil.x64.dll")]
            public static extern int DSUtil_IsInsideXEN();
            [DllImport("DSUtil.x64.dll")]
            public static extern int DSUtil_IsInsideHyperV();

            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_KernelAlive();
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_SecuPidAdd(uint magic_number, uint pid);
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_SecuAppsClear();
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_SecuAppsAdd([MarshalAs(UnmanagedType.LPWStr)] String name);
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_ProtectIPsClear();
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_ProtectIPsAdd([MarshalAs(UnmanagedType.LPWStr)] String ip);
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_ProtectPathClear();
            [DllImport("DSVault-x64.dll")]
            public static extern int DSVault_ProtectPathAdd([MarshalAs(UnmanagedType.LPWStr)] String path);
        }
    }
}
