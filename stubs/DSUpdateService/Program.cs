// Stand-in for the "DS Update Service 1.0", a Windows service of the installed product that is in
// no part of this project. DSShared's SessionFileMgr asks it to start a program in the user's
// session (DSAgent: DSAux.exe "VDisk MountAll|UnmountAll", DSPatcher.exe --auto|--pdb) by writing a
// request file .config/agent/<program>_<session id>.create (line 1 the program's full path, line 2
// its arguments, optional lines 3-4 "CreateWithProcess" and a process token) and then sending the
// service its custom command 150, which Mono's ServiceController can't send. So this stand-in looks
// for request files itself, twice a second: it takes each one away and starts its program (a .NET
// program under mono) in the install folder, printing what it started and how it ended.
//
//   cd out && MONO_IOMAP=all mono DSUpdateService.exe [install folder, default: the current one]
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DSUpdateService
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string dir = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            string agentDir = Path.Combine(Path.Combine(dir, ".config"), "agent");
            Console.WriteLine("DSUpdateService watching " + agentDir);
            Console.Out.Flush();
            while (true)
            {
                if (Directory.Exists(agentDir))
                {
                    foreach (string request in Directory.GetFiles(agentDir, "*.create"))
                    {
                        try
                        {
                            Start(dir, request);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("DSUpdateService: " + Path.GetFileName(request) + ": " + e.Message);
                        }
                        Console.Out.Flush();
                    }
                }
                Thread.Sleep(500);
            }
        }

        private static void Start(string dir, string request)
        {
            string[] lines = File.ReadAllLines(request);
            File.Delete(request);
            if (lines.Length < 1 || lines[0].Trim().Length == 0)
                return;
            string exe = lines[0].Trim().Replace('\\', '/');
            string arguments = lines.Length > 1 ? lines[1] : "";

            ProcessStartInfo psi;
            if (exe.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            else
                psi = new ProcessStartInfo(exe, arguments);
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            Process p = Process.Start(psi);
            Console.WriteLine("DSUpdateService started " + exe + " " + arguments + " (pid " + p.Id + ")");
            new Thread(() =>
            {
                p.WaitForExit();
                Console.WriteLine("DSUpdateService " + Path.GetFileName(exe) + " " + arguments + " ended (" + p.ExitCode + ")");
                Console.Out.Flush();
            }) { IsBackground = true }.Start();
        }
    }
}
