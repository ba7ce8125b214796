using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace DSClient.Tests
{
    /// <summary>
    /// A copy of out/ (programs, libraries, stand-ins, settings and .config) in a folder of its own, so
    /// a test's settings and files stay apart from out/ and from other tests. DSSetting.ini points the
    /// management server at the given port (0: no DSSetting.ini). The programs run with TMPDIR set to a
    /// folder of their own (their start clears tmp*.tmp there).
    /// </summary>
    public class Install
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "dsclient-tests-" + Path.GetRandomFileName());
        public readonly string Tmp;

        public Install(int serverPort)
        {
            Copy(ProgramRunner.OutDir, Dir);
            string ini = Path.Combine(Dir, "DSSetting.ini");
            if (serverPort > 0)
                File.WriteAllText(ini, "[PolicyServer]\nIP0=127.0.0.1\nPORT0=" + serverPort + "\nPROTOCOL=http\n");
            else
                File.Delete(ini);
            Tmp = Path.Combine(Dir, "tmp");
            Directory.CreateDirectory(Tmp);
            Environment.SetEnvironmentVariable("TMPDIR", Tmp);
        }

        /// <summary>Copies a folder with everything in it.</summary>
        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>Appends lines (a section and its keys) to the copy's DSSetting.ini.</summary>
        public void AddSetting(string text)
        {
            File.AppendAllText(Path.Combine(Dir, "DSSetting.ini"), "\n" + text + "\n");
        }

        public int Run(string program, out string stdout, params string[] args)
        {
            return ProgramRunner.Run(Path.Combine(Dir, program), out stdout, args);
        }

        private static readonly HashSet<int> givenPorts = new HashSet<int>();

        /// <summary>A loopback port that nothing listens on, never the same twice in a test run (a
        /// released port can come back at once: an agent's AgentPort and DeployPort were one).</summary>
        public static int FreePort()
        {
            lock (givenPorts)
                while (true)
                {
                    TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                    l.Start();
                    int port = ((IPEndPoint)l.LocalEndpoint).Port;
                    l.Stop();
                    if (givenPorts.Add(port))
                        return port;
                }
        }

        /// <summary>A free loopback port below 50000 (the agent's socket service takes no higher one).</summary>
        public static int LowPort()
        {
            while (true)
            {
                int port = FreePort();
                if (port < 50000)
                    return port;
            }
        }
    }

    /// <summary>The management-server stand-in, started as README starts it, on a free loopback port.</summary>
    public class DLPServerFixture : IDisposable
    {
        public readonly int Port = Install.FreePort();
        /// <summary>Where the server keeps its state (uploads): its TMPDIR.</summary>
        public readonly string TempDir = Path.Combine(Path.GetTempPath(), "dlpserver-" + Path.GetRandomFileName());
        /// <summary>The servlet methods the server was called with, as it prints them.</summary>
        public readonly List<string> Calls = new List<string>();
        private readonly Process server;

        public DLPServerFixture() : this(null)
        {
        }

        /// <param name="dataDir">the server's data folder; null for out/DLPServerData</param>
        protected DLPServerFixture(string dataDir)
        {
            server = StartServer(Port, dataDir, TempDir, Calls);
        }

        /// <summary>
        /// DLPServer.exe as README starts it, on the port, with the data folder (null for
        /// out/DLPServerData) and its TMPDIR (made here); the methods it prints go to calls.
        /// </summary>
        public static Process StartServer(int port, string dataDir, string tempDir, List<string> calls)
        {
            Directory.CreateDirectory(tempDir);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.OutDir, "DLPServer.exe") + "\" " + port +
                (dataDir == null ? "" : " \"" + dataDir + "\""));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = tempDir;
            Process server = Process.Start(psi);
            server.StandardOutput.ReadLine(); // "DLPServer listening on ..."
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = server.StandardOutput.ReadLine()) != null)
                    lock (calls) calls.Add(line);
            }) { IsBackground = true }.Start();
            return server;
        }

        public virtual void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
