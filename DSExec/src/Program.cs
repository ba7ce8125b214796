/*
 * Opens the one file path given on the command line through the operating system shell, then
 * prints how long the launch call took, or the exception text if it failed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DSExec
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Wrong argument counts and missing files exit silently, with no output.
                if (args.Length != 1)
                {
                    return;
                }
                if (!File.Exists(args[0]))
                {
                    return;
                }
                DateTime beginTime = DateTime.Now;
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = args[0];
                // The shell opens the file with its associated program, so non-executable
                // documents can be launched too.
                psi.UseShellExecute = true;
                Process.Start(psi);
                // The elapsed time covers only starting the process, since the code never waits
                // for it to exit.
                Console.Write("ShellExecuteOK {0}", DateTime.Now - beginTime);
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
        }
    }
}
