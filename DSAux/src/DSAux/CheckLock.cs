/*
 * Checks a file given on the command line and reports, in a message box, which running processes
 * hold it locked. It validates the argument count, the Windows major version and the file's
 * existence before asking FileUseCtrl_Win7.WhoIsLocking for the list of processes. Every result,
 * including failures and exceptions, is shown to the user in a dialog rather than on the console;
 * the return value is 0 when the check completes and -1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSAux
{
    class CheckLock
    {
        /*
            Summary: 顯示指定檔案被哪些程序鎖定中

            Parameter:
                args[0]: file       - 完整檔名
        */
        public static int Run(string[] args)
        {
            try
            {
                if (args.Length != 1)
                {
                    MessageBox.Show(string.Format("參數錯誤 : DSAux.exe CheckLock <filename>"), "Check Lock");
                    return -1;
                }
                // Major version 6 or higher is required before the lookup is attempted.
                if (System.Environment.OSVersion.Version.Major < 6)
                {
                    MessageBox.Show(string.Format("本功能僅支援Win7之後的作業系統"), "Check Lock");
                    return -1;
                }
                if (!System.IO.File.Exists(args[0]))
                {
                    MessageBox.Show(string.Format("{0}\n檔案不存在", args[0]), "Check Lock");
                    return -1;
                }
                // An empty list means no locker was found, and that is reported as success (0).
                List<System.Diagnostics.Process> locked_processes = FileUseCtrl_Win7.WhoIsLocking(args[0]);

                if (locked_processes.Count == 0)
                {
                    MessageBox.Show(string.Format("{0}\n檔案沒有被任何行程鎖定", args[0]), "Check Lock");
                    return 0;
                }

                // Builds one line per process as "name (pid)", each starting with a newline, and
                // appends them after the header text.
                string msg = "";
                foreach (System.Diagnostics.Process process in locked_processes)
                {
                    msg += string.Format("\n{0} ({1})", process.ProcessName, process.Id);

                }
                MessageBox.Show(string.Format("{0}\n檔案正被下列行程鎖定中{1}", args[0], msg), "Check Lock");
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the lookup ends up here and is shown in full.
                MessageBox.Show(string.Format("執行發生例外\n{0}", ex.ToString()), "Check Lock");
                return -1;
            }
        }
    }
}
