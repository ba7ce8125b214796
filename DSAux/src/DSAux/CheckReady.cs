/*
 * Confirms from the console that a given process owns a top-level window of a given class and that
 * a chain of nested child windows exists under it. The second argument is a backslash-separated
 * list of window class names. The first name is looked up as a top-level window, its owning
 * process id is compared with the first argument, and each further name is searched as a child of
 * the window found just before it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSAux
{
    class CheckReady
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


        //Win32: WHND WINAPI FindWindowEx(  WinHandle hwndParent,WinHandle hwndChildAfter,LPCSTR lpszClass,LPCSTR lpszWindow);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        public static int Run(string[] args)
        {
            // Exit codes: 1 bad arguments, 2 main or child window not found, 3 owned by another process, 0
            // success.
            if (args.Length != 2)
            {
                Console.WriteLine("參數錯誤");
                return 1;
            }
            Console.WriteLine(string.Format("CheckReady.exe {0} {1}", args[0], args[1]));

            // Convert.ToInt32 throws on non-numeric text, and no handler here catches it.
            int pid = Convert.ToInt32(args[0]);

            // For example, "Main\Panel\Edit" yields three class names: "Main" is the top-level
            // window, "Panel" is its child, and "Edit" is a child of "Panel".
            string[] clses = args[1].Split(new char[]{'\\'});

            // The title is passed as null, so only the class name decides the match, and the first
            // matching window is used.
            IntPtr hWnd = FindWindow(clses[0], null);
            if (hWnd == IntPtr.Zero)
            {
                Console.WriteLine("找不到主視窗 {0}",clses[0]);
                return 2;
            }

            uint _pid = 0;
            // Only the process id out value is used; the returned thread id is ignored.
            GetWindowThreadProcessId(hWnd, out _pid);
            if (pid != Convert.ToInt64(_pid))
            {
                Console.WriteLine("非工作行程");
                return 3;
            }

            for (int i = 1; i < clses.Length; i++)
            {
                // Starting after IntPtr.Zero takes the first matching child, and hWnd moves down
                // one level per name.
                hWnd = FindWindowEx(hWnd, IntPtr.Zero, clses[i], null);
                if (hWnd == IntPtr.Zero)
                {
                    Console.WriteLine("找不到視窗 {0}", clses[i]);
                    return 2;
                }
            }

            Console.WriteLine("成功");
            return 0;
        }
    }
}
