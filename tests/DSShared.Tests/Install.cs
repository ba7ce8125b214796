using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DSClient.Tests;

namespace DSShared.Tests
{
    /// <summary>
    /// A copy of the client's programs and libraries from out/ in a folder of its own, with its own
    /// DSSetting.ini, so a test's settings and .config stay apart from out/. The programs run with
    /// TMPDIR set to a folder of their own (their start clears tmp*.tmp there).
    /// </summary>
    public class Install
    {
        private static readonly string TempBase = Path.GetTempPath();
        private static readonly string[] Files = { "DSUILauncher.exe", "DSValidateCmd.exe", "DSShared.dll", "DSShared.dll.config",
            "ClientStub_CSharp.dll", "Newtonsoft.Json.dll", "libkernel32.so" };

        public readonly string Dir = Path.Combine(TempBase, "dsshared-tests-" + Path.GetRandomFileName());

        public Install(int serverPort)
        {
            Directory.CreateDirectory(Dir);
            foreach (string f in Files)
                File.Copy(Path.Combine(ProgramRunner.OutDir, f), Path.Combine(Dir, f));
            if (serverPort > 0)
                File.WriteAllText(Path.Combine(Dir, "DSSetting.ini"), "[PolicyServer]\nIP0=127.0.0.1\nPORT0=" + serverPort + "\nPROTOCOL=http\n");
            string tmp = Path.Combine(Dir, "tmp");
            Directory.CreateDirectory(tmp);
            Environment.SetEnvironmentVariable("TMPDIR", tmp);
        }

        public int Run(string program, out string stdout, params string[] args)
        {
            return ProgramRunner.Run(Path.Combine(Dir, program), out stdout, args);
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>The management-server stand-in, started as README starts it, on a free loopback port.</summary>
    public class DLPServerFixture : IDisposable
    {
        public readonly int Port = Install.FreePort();
        /// <summary>The servlet methods the server was called with, as it prints them.</summary>
        public readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        private readonly Process server;

        public DLPServerFixture()
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.OutDir, "DLPServer.exe") + "\" " + Port);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            server = Process.Start(psi);
            server.StandardOutput.ReadLine(); // "DLPServer listening on ..."
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = server.StandardOutput.ReadLine()) != null)
                    lock (Calls) Calls.Add(line);
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
