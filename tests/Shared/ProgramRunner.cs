using System;
using System.Diagnostics;
using System.IO;

namespace DSClient.Tests
{
    /// <summary>Starts a built program from out/ the way README does: mono with MONO_IOMAP=all.</summary>
    public static class ProgramRunner
    {
        public static string OutDir
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "DSClient.sln")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "out");
            }
        }

        public static int Run(string program, out string stdout, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(OutDir, program) + "\"";
            foreach (string a in args)
                psi.Arguments += " \"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                stdout = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
