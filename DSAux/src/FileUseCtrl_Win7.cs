using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace DSAux
{
    /// <summary>
    /// Which processes hold a file open, from the Restart Manager (Windows 7 and later): a session
    /// with the file registered lists the processes that use it.
    /// </summary>
    class FileUseCtrl_Win7
    {
        const int ERROR_MORE_DATA = 234;
        const int CCH_RM_SESSION_KEY = 32;

        [StructLayout(LayoutKind.Sequential)]
        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, StringBuilder strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
            uint nApplications, RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        public static List<Process> WhoIsLocking(string path)
        {
            uint handle;
            StringBuilder key = new StringBuilder(CCH_RM_SESSION_KEY + 1);
            int res = RmStartSession(out handle, 0, key);
            if (res != 0)
                throw new Exception("Could not begin restart session. error=" + res);

            List<Process> processes = new List<Process>();
            try
            {
                res = RmRegisterResources(handle, 1, new string[] { path }, 0, null, 0, null);
                if (res != 0)
                    throw new Exception("Could not register resource. error=" + res);

                uint needed;
                uint count = 0;
                uint reasons = 0;
                res = RmGetList(handle, out needed, ref count, null, ref reasons);
                if (res == ERROR_MORE_DATA)
                {
                    RM_PROCESS_INFO[] infos = new RM_PROCESS_INFO[needed];
                    count = needed;
                    res = RmGetList(handle, out needed, ref count, infos, ref reasons);
                    if (res != 0)
                        throw new Exception("Could not list processes locking resource. error=" + res);
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            processes.Add(Process.GetProcessById(infos[i].Process.dwProcessId));
                        }
                        catch (ArgumentException)
                        {
                            // the process has ended since
                        }
                    }
                }
                else if (res != 0)
                {
                    throw new Exception("Could not list processes locking resource. error=" + res);
                }
            }
            finally
            {
                RmEndSession(handle);
            }
            return processes;
        }
    }
}
