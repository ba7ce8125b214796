/*
 * Runs a process or attaches to a running one, streams its standard output and error line by line
 * into a caller's list or to the console, and returns the exit code once the process ends.
 */
namespace DSShared.com.lanmeno.dsclient.util
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class CmdDumpUtil
    {
        public static int dumpProcessOutput(string processName, string args, List<string> outputList)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = processName;
            startInfo.Arguments = args;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            // Redirecting the streams requires UseShellExecute to be false, otherwise
            // Process.Start throws.
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            return dumpProcessOutput(Process.Start(startInfo), outputList);
        }

        /// <summary>
        /// proc must already be started with both streams redirected, or the Begin...ReadLine calls
        /// throw.
        /// </summary>
        public static int dumpProcessOutput(Process proc, List<string> outputList)
        {
            OutputReader reader = new OutputReader(outputList);
            // Both streams feed one list, so their lines are interleaved in arrival order and
            // cannot be told apart.
            proc.ErrorDataReceived += new DataReceivedEventHandler(reader.proc_OutputDataReceived);
            proc.OutputDataReceived += new DataReceivedEventHandler(reader.proc_OutputDataReceived);
            proc.BeginErrorReadLine();
            proc.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the asynchronous readers to reach end
            // of stream, so the list is complete on return.
            proc.WaitForExit();
            return proc.ExitCode;
        }

        public static int dumpProcessConsoleOutput(Process proc)
        {
            Console.WriteLine("");
            ConsoleOutputReader reader = new ConsoleOutputReader();
            proc.ErrorDataReceived += new DataReceivedEventHandler(reader.proc_OutputDataReceived);
            proc.OutputDataReceived += new DataReceivedEventHandler(reader.proc_OutputDataReceived);
            proc.BeginErrorReadLine();
            proc.BeginOutputReadLine();
            proc.WaitForExit();
            Console.WriteLine("Process Exit Code:" + proc.ExitCode);
            return proc.ExitCode;
        }
    }

    public class OutputReader
    {
        private List<string> outputList;

        public OutputReader(List<string> list)
        {
            outputList = list;
        }

        public void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // At each stream's end the event fires with null Data, and that null is added too.
            outputList.Add(e.Data);
        }
    }

    public class ConsoleOutputReader
    {
        public void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
        }
    }
}
