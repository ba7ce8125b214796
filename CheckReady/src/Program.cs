/*
 * Checks whether a window path exists and belongs to a given process, reporting through console
 * text and the exit code. The first backslash-separated class name is found as a top-level window,
 * and its owning process is compared with the given ID. Each later name is then sought among the
 * children of the window found before it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CheckReady
{
    class Program
    {

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(
            string lpClassName, 
            string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        private static extern IntPtr FindWindowEx(
            IntPtr hwndParent,
            IntPtr hwndChildAfter, 
            string lpszClass,
            string lpszWindow);

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        /// <summary>
        /// Exit codes are 1 for a wrong argument count, 2 when no window on the path is found, 3 when
        /// another process owns it, and 0 otherwise.
        /// </summary>
        static int Main(string[] args)
        {
            if(args.Length != 2)
            {
                Console.WriteLine("參數錯誤");
                return 1;
            }
            Debug.WriteLine(String.Format("CheckReady.exe {0} {1}", args[0], args[1]));
            // Non-numeric input makes Convert.ToInt32 throw instead of returning an exit code.
            int nProcessId = Convert.ToInt32(args[0]);
            string szWinodwTreePath = args[1];
            // For example "Main\Panel" gives two class names; a path with no backslash leaves only
            // the top-level check.
            string[] aryWinodwTree = szWinodwTreePath.Split('\\');

            IntPtr hObject = IntPtr.Zero;
            hObject = FindWindow(aryWinodwTree[0], null);
            if (hObject == IntPtr.Zero)
            {
                Console.WriteLine("找不到主視窗 {0}", aryWinodwTree[0]);
                return 2;
            }

            // 檢查視窗是否為來源行程
            uint nWindowProcessId = 0;
            GetWindowThreadProcessId(hObject, out nWindowProcessId);
            // Only the owning process ID is compared; the returned thread ID is ignored.
            if (nProcessId != nWindowProcessId)
            {
                // 此處主體視窗非來源行程
                Console.WriteLine("非工作行程");
                return 3;
            }

            for (int i = 1; i < aryWinodwTree.Length; i++)
            {
                // Only direct children of the previous window are searched, and the first match is
                // taken.
                hObject = FindWindowEx(hObject, IntPtr.Zero, aryWinodwTree[i], null);
                if (hObject == IntPtr.Zero)
                {
                    Console.WriteLine("找不到子視窗 {0}", aryWinodwTree[i]);
                    return 2;
                }
            }

            Console.WriteLine("成功");
            return 0;
        }
    }
}
