using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using DSClient.Tests;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;

namespace DSDeploy.Tests
{
    /// <summary>
    /// DSDeployService started as README starts it: under mono-service from a copy of out/, with
    /// DeployPort a free port and its user folders (logs, WJIP.db) under the copy.
    /// </summary>
    public class DeployService : IDisposable
    {
        public readonly Install Install = new Install(Install.FreePort());
        public readonly int Port = Install.FreePort();
        public readonly string Home;
        public DSDeployInterface Iface;
        private Process service;

        /// <param name="configFiles">name, text pairs written to .config before the start</param>
        public DeployService(params string[] configFiles)
        {
            Install.AddSetting("[Deploy]\nDeployPort=" + Port);
            Home = Path.Combine(Install.Dir, "home");
            Directory.CreateDirectory(Home);
            for (int i = 0; i + 1 < configFiles.Length; i += 2)
                File.WriteAllText(ConfigFile(configFiles[i]), configFiles[i + 1]);

            // Its output (a crash report, an unhandled exception) goes to service.out for a failing test's message.
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c 'exec mono-service -l:\"" + Path.Combine(Install.Dir, "service.lock") + "\" -d:\"" +
                Install.Dir + "\" -m:DSDeployService --no-daemon DSDeployService.exe >\"" + Path.Combine(Install.Dir, "service.out") + "\" 2>&1'");
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Home;
            psi.EnvironmentVariables["TZ"] = "UTC";
            service = Process.Start(psi);

            DSDeployUtil.createRemoteChannel("tcp_DSDeploy_Tests");
            Iface = (DSDeployInterface)DSDeployUtil.getRemoteObj("127.0.0.1", "" + Port);
            Hosts.WaitFor(() => { try { return Iface.isAlive(); } catch (Exception) { return false; } }, 60);
        }

        public string ConfigFile(string name)
        {
            return Path.Combine(Install.Dir, ".config", name);
        }

        /// <summary>The service's own log and its output (its end, a crash report), for a failing test's message.</summary>
        public string Log()
        {
            string dir = Path.Combine(Home, "Lanmeno", "DS", "Log");
            string output = Path.Combine(Install.Dir, "service.out");
            string text = (service.HasExited ? "DSDeployService ended (" + service.ExitCode + ")\n" : "") + (File.Exists(output) ? File.ReadAllText(output) : "");
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir))
                    text += File.ReadAllText(f);
            return text;
        }

        public void Dispose()
        {
            if (!service.HasExited)
                service.Kill();
            service.WaitForExit();
        }
    }

    /// <summary>The FTP backup server: Debian's pyftpdlib on a free port, serving a folder of its own.</summary>
    public class FtpHost : IDisposable
    {
        public readonly int Port = Install.FreePort();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ftphost-" + Path.GetRandomFileName());
        public const string User = "tester";
        public const string Password = "secret";
        private Process server;

        public FtpHost()
        {
            Directory.CreateDirectory(Dir);
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -d \"" + Dir +
                "\" -u " + User + " -P " + Password);
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["TZ"] = "UTC";
            server = Process.Start(psi);
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            Hosts.WaitFor(() => Hosts.Listening(Port), 30);
        }

        /// <summary>BackupServer.ini for this server, with further "name=value" lines.</summary>
        public string BackupServerIni(string more)
        {
            return "(Text)\nLanmeno_BackupServer_1.0\nFtpHost=127.0.0.1\nFtpPort=" + Port + "\nFtpUser=" + User + "\nFtpPassword=" + Password +
                "\nFtpRoot=/backup\nEnableBackupServer=true\nBackupPlainText=true\nTrace=true\n" + more;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    public static class Hosts
    {
        public static bool WaitFor(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public static bool Listening(int port)
        {
            try
            {
                using (TcpClient c = new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Compiles C# source into an assembly (Mono's compiler), referencing the given ones.</summary>
        public static string Compile(string source, string output, params string[] references)
        {
            CompilerParameters p = new CompilerParameters(references, output);
            p.GenerateExecutable = output.EndsWith(".exe");
            CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p, source);
            if (r.Errors.HasErrors)
            {
                string msg = "";
                foreach (CompilerError e in r.Errors)
                    msg += e + "\n";
                throw new Exception(msg);
            }
            return output;
        }
    }
}
