using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DSClient.Tests;

namespace DSAgent.Tests
{
    /// <summary>
    /// The management-server stand-in on a free port with a data folder of its own (a copy of
    /// out/DLPServerData to change), recording the servlet methods it is called with.
    /// </summary>
    public class JobServer : IDisposable
    {
        public readonly int Port = Install.FreePort();
        public readonly string Data = ServerProcess.CopyData();
        public readonly string TempDir = Path.Combine(Path.GetTempPath(), "dlpserver-" + Path.GetRandomFileName());
        public readonly List<string> Calls = new List<string>();
        private Process server;

        public JobServer Start()
        {
            server = DLPServerFixture.StartServer(Port, Data, TempDir, Calls);
            return this;
        }

        public string DataFile(string name)
        {
            return Path.Combine(Data, name);
        }

        /// <summary>A file the server keeps ($TMPDIR/DLPServer-&lt;port&gt;/...).</summary>
        public string StateFile(params string[] names)
        {
            string path = Path.Combine(TempDir, "DLPServer-" + Port);
            foreach (string n in names)
                path = Path.Combine(path, n);
            return path;
        }

        public int Count(string method)
        {
            lock (Calls)
                return Calls.FindAll(c => c.StartsWith("[DLPServer] " + method)).Count;
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
            try { Directory.Delete(Data, true); } catch (Exception) { }
            try { Directory.Delete(TempDir, true); } catch (Exception) { }
        }
    }

    public static class JobSetup
    {
        /// <summary>
        /// ConfigList.ini keys for the agent: in the copy's .config (read at the start) and in the
        /// server's config5 copy (which the agent's config sync brings down).
        /// </summary>
        public static void ConfigList(AgentHost host, JobServer server, params string[] lines)
        {
            string text = String.Join("", Array.ConvertAll(lines, l => l + "\r\n"));
            File.AppendAllText(host.ConfigFile("ConfigList.ini"), text);
            File.AppendAllText(Path.Combine(Path.Combine(server.Data, "config5"), "ConfigList.ini"), text);
        }

        /// <summary>Runs a program of the copy in its folder and returns its output lines as they come.</summary>
        public static Process StartTool(AgentHost host, List<string> output, string program, params string[] args)
        {
            return StartTool(host, null, output, program, args);
        }

        public static Process StartTool(AgentHost host, Dictionary<string, string> environment, List<string> output, string program, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(host.Install.Dir, program) + "\" " + String.Join(" ", args));
            psi.WorkingDirectory = host.Install.Dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = host.Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = host.Home;
            if (environment != null)
                foreach (KeyValuePair<string, string> v in environment)
                    psi.EnvironmentVariables[v.Key] = v.Value;
            Process p = Process.Start(psi);
            new Thread(() =>
            {
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                    lock (output) output.Add(line);
            }) { IsBackground = true }.Start();
            return p;
        }

        public static void Stop(Process p)
        {
            try
            {
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit(5000);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The environment of the product's programs installed in the copy: %ProgramFiles%\D-Security
        /// is the copy (a link), %windir% its Windows folder.
        /// </summary>
        public static Dictionary<string, string> InstalledEnvironment(AgentHost host)
        {
            string pf = Path.Combine(host.Install.Tmp, "pf");
            Directory.CreateDirectory(pf);
            if (!Directory.Exists(Path.Combine(pf, "D-Security")))
                Process.Start("ln", "-s \"" + host.Install.Dir + "\" \"" + Path.Combine(pf, "D-Security") + "\"").WaitForExit();
            Dictionary<string, string> env = new Dictionary<string, string>();
            env["ProgramFiles"] = pf;
            env["windir"] = Path.Combine(host.Install.Dir, "Windows");
            return env;
        }

        /// <summary>DSDeployService as README starts it (mono-service), from the agent's copy (its DeployPort, .config).</summary>
        public static Process StartDeployService(AgentHost host)
        {
            string home = Path.Combine(host.Install.Dir, "deployhome");
            Directory.CreateDirectory(home);
            // Its output (a crash report, an unhandled exception) goes to deploy.out in the copy.
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c 'exec mono-service -l:\"" + Path.Combine(host.Install.Dir, "deploy.lock") + "\" -d:\"" +
                host.Install.Dir + "\" -m:DSDeployService --no-daemon DSDeployService.exe >\"" + Path.Combine(host.Install.Dir, "deploy.out") + "\" 2>&1'");
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = host.Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            psi.EnvironmentVariables["TZ"] = "UTC";
            Process p = Process.Start(psi);
            AgentHost.WaitUntil(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", host.DeployPort))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 60000);
            return p;
        }

        /// <summary>Whether the process runs with the given environment entry ("NAME=value").</summary>
        public static bool HasEnvironment(int pid, string entry)
        {
            try
            {
                return Array.IndexOf(File.ReadAllText("/proc/" + pid + "/environ").Split('\0'), entry) >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Command lines of the running processes that contain all the given texts.</summary>
        public static List<int> FindProcesses(params string[] texts)
        {
            List<int> found = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    string cmd = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    if (Array.TrueForAll(texts, t => cmd.Contains(t)))
                        found.Add(pid);
                }
                catch (Exception)
                {
                }
            }
            return found;
        }
    }

    /// <summary>The FTP backup server of DSDeployService: Debian's pyftpdlib on a free port, serving a folder of its own.</summary>
    public class FtpServer : IDisposable
    {
        public readonly int Port = Install.FreePort();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ftpserver-" + Path.GetRandomFileName());
        private readonly Process server;

        public FtpServer()
        {
            Directory.CreateDirectory(Dir);
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -d \"" + Dir + "\" -u tester -P secret");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            server = Process.Start(psi);
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            AgentHost.WaitUntil(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 30000);
        }

        /// <summary>.config/BackupServer.ini for this server.</summary>
        public string BackupServerIni()
        {
            return "(Text)\nLanmeno_BackupServer_1.0\nFtpHost=127.0.0.1\nFtpPort=" + Port +
                "\nFtpUser=tester\nFtpPassword=secret\nFtpRoot=/backup\nEnableBackupServer=true\nBackupPlainText=true\nTrace=true\n";
        }

        /// <summary>Where DSDeployService keeps the current backup of a client file.</summary>
        public string Repo(string file)
        {
            return Path.Combine(Path.Combine(Dir, "backup/repo"), file.TrimStart('/'));
        }

        public void Dispose()
        {
            JobSetup.Stop(server);
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// A process named as a policy application of the server ("notepad"): a copy of sleep, as a
    /// protected application's process stands to the agent.
    /// </summary>
    public class FakeApp : IDisposable
    {
        public readonly Process Process;

        public FakeApp(AgentHost host, string name)
        {
            string exe = Path.Combine(host.Install.Tmp, name);
            if (!File.Exists(exe))
                File.Copy("/bin/sleep", exe);
            Process = Process.Start(new ProcessStartInfo(exe, "600") { UseShellExecute = false });
        }

        public int Id
        {
            get { return Process.Id; }
        }

        public void Dispose()
        {
            JobSetup.Stop(Process);
        }
    }

    /// <summary>
    /// A desktop application with one window: a WinForms program run by a copy of the runtime named
    /// as the policy application ("notepad"), whose top-level window says whose it is
    /// (_NET_WM_PID), as desktop programs' windows do.
    /// </summary>
    public class WindowApp : IDisposable
    {
        public const int X = 520, Y = 420, Width = 600, Height = 400;
        private static readonly string Source = @"
using System; using System.Drawing; using System.Runtime.InteropServices; using System.Windows.Forms;
class WindowApp {
  [DllImport(""libX11.so.6"")] static extern IntPtr XOpenDisplay(IntPtr name);
  [DllImport(""libX11.so.6"")] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int n);
  [DllImport(""libX11.so.6"")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
  [DllImport(""libX11.so.6"")] static extern int XChangeProperty(IntPtr d, IntPtr w, IntPtr prop, IntPtr type, int format, int mode, ref IntPtr data, int n);
  [DllImport(""libX11.so.6"")] static extern int XFlush(IntPtr d);
  [STAThread] static void Main(string[] args) {
    Form f = new Form(); f.Text = args[0]; f.StartPosition = FormStartPosition.Manual; f.FormBorderStyle = FormBorderStyle.None;
    f.Location = new Point(" + X + ", " + Y + "); f.Size = new Size(" + Width + ", " + Height + @"); f.BackColor = Color.White;
    f.Shown += (s, e) => {
      IntPtr d = XOpenDisplay(IntPtr.Zero), w = f.Handle, root, parent, children; int n;
      while (XQueryTree(d, w, out root, out parent, out children, out n) != 0 && parent != root) w = parent;
      IntPtr pid = (IntPtr)System.Diagnostics.Process.GetCurrentProcess().Id;
      XChangeProperty(d, w, XInternAtom(d, ""_NET_WM_PID"", false), (IntPtr)6, 32, 0, ref pid, 1);
      XFlush(d);
      Console.WriteLine(""shown""); Console.Out.Flush();
    };
    Application.Run(f);
  }
}";
        public readonly Process Process;

        public WindowApp(AgentHost host, string name, string title)
        {
            string exe = Path.Combine(host.Install.Tmp, "WindowApp.exe");
            System.CodeDom.Compiler.CompilerParameters p = new System.CodeDom.Compiler.CompilerParameters(
                new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, exe);
            p.GenerateExecutable = true;
            System.CodeDom.Compiler.CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p, Source);
            if (r.Errors.HasErrors)
                throw new Exception(r.Errors[0].ToString());
            string runtime = Path.Combine(host.Install.Tmp, name);
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, runtime, true);
            Process.Start("chmod", "+x \"" + runtime + "\"").WaitForExit();
            ProcessStartInfo psi = new ProcessStartInfo(runtime, "\"" + exe + "\" \"" + title + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process = Process.Start(psi);
            if (Process.StandardOutput.ReadLine() != "shown")
                throw new Exception("the window app did not show its window");
        }

        public int Id
        {
            get { return Process.Id; }
        }

        /// <summary>
        /// The pixels of the screen (a screenshot) in the server's colour (200,0,0), inside the
        /// app's window or outside it.
        /// </summary>
        public int MarkedPixels(bool inside)
        {
            System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds, window = new System.Drawing.Rectangle(X, Y, Width, Height);
            using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(screen.Width, screen.Height))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(shot))
                    g.CopyFromScreen(0, 0, 0, 0, shot.Size);
                int marked = 0;
                for (int y = 0; y < screen.Height; y += 2)
                    for (int x = 0; x < screen.Width; x += 2)
                    {
                        System.Drawing.Color c = shot.GetPixel(x, y);
                        if (c.R > 150 && c.G < 60 && c.B < 60 && window.Contains(x, y) == inside)
                            marked++;
                    }
                return marked;
            }
        }

        public void Dispose()
        {
            JobSetup.Stop(Process);
        }
    }

    /// <summary>
    /// A hooked process's side of the agent's socket service (AgentPort + session id): int32
    /// command, the agent's int32 answer (0 known), the command's request struct, its reply struct.
    /// </summary>
    public class CommandClient : IDisposable
    {
        private readonly TcpClient client;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public CommandClient(int port)
        {
            client = new TcpClient("127.0.0.1", port);
            // A reply that never comes fails the test instead of hanging it.
            client.ReceiveTimeout = 60000;
            reader = new BinaryReader(client.GetStream());
            writer = new BinaryWriter(client.GetStream());
        }

        public byte[] Send(int cmd, byte[] request, int replySize)
        {
            writer.Write(cmd);
            writer.Flush();
            int known = reader.ReadInt32();
            if (known != 0)
                throw new Exception("the agent does not know command " + cmd);
            writer.Write(request);
            writer.Flush();
            byte[] reply = reader.ReadBytes(replySize);
            if (reply.Length != replySize)
                throw new EndOfStreamException("reply of command " + cmd);
            return reply;
        }

        public void Dispose()
        {
            client.Close();
        }
    }

    /// <summary>
    /// A hooked process's side of the agent's file-command transport (filemapping/FileCmd): the
    /// command file &lt;process&gt;.&lt;pid&gt;.&lt;sid&gt;.&lt;tid|uid&gt;.&lt;state&gt; in the user's Cmd folder, renamed
    /// from state to state, with the request and reply in its content; the named events
    /// __FileMappingServerMgr_FileCmdEvent_&lt;sid&gt; and __FileCmdHandler_&lt;sid&gt;_&lt;uid&gt; wake the agent,
    /// __FileCmd_&lt;pid&gt;_&lt;sid&gt;_&lt;tid&gt; (this side's) wakes the client. Session id 0 (Mono).
    /// </summary>
    public class FileCommandClient : IDisposable
    {
        private const int Sid = 0;
        private readonly string dir;
        private readonly string prefix;
        private readonly string tid = "t1";
        private readonly System.Threading.AutoResetEvent wake;
        private string uid;
        private string file;

        public FileCommandClient(string cmdDir, string processName, int pid)
        {
            dir = cmdDir;
            prefix = processName + "." + pid + "." + Sid + ".";
            IntPtr h = DSShared.com.lanmeno.dsclient.util.NativeMethods.CreateEvent(IntPtr.Zero, false, false, "__FileCmd_" + pid + "_" + Sid + "_" + tid);
            wake = new System.Threading.AutoResetEvent(false);
            wake.Close();
            GC.ReRegisterForFinalize(wake);
#pragma warning disable 618
            wake.Handle = h;
#pragma warning restore 618

            file = Path.Combine(dir, prefix + tid + ".Connecting");
            File.WriteAllText(file, "");
            signal("__FileMappingServerMgr_FileCmdEvent_" + Sid);
            string connect = Path.Combine(dir, prefix + tid + ".Connect");
            waitFor(connect);
            uid = File.ReadAllText(connect).Trim();
            file = rename(connect, "Connected");
            waitFor(Path.Combine(dir, prefix + uid + ".Waiting"));
            file = Path.Combine(dir, prefix + uid + ".Waiting");
        }

        private void signal(string name)
        {
            IntPtr h = DSShared.com.lanmeno.dsclient.util.NativeMethods.OpenEvent(0x1F0003u, false, name);
            if (h != IntPtr.Zero)
                DSShared.com.lanmeno.dsclient.util.NativeMethods.SetEvent(h);
        }

        private void waitFor(string path)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!File.Exists(path))
            {
                if (sw.ElapsedMilliseconds > 30000)
                    throw new TimeoutException("the agent did not answer with " + Path.GetFileName(path));
                wake.WaitOne(200);
            }
        }

        private string rename(string from, string state)
        {
            string to = Path.Combine(dir, prefix + uid + "." + state);
            File.Move(from, to);
            signal("__FileCmdHandler_" + Sid + "_" + uid);
            return to;
        }

        /// <summary>One request: the command number (answered 0 when known), then its request struct.</summary>
        public byte[] Send(int cmd, byte[] request, int replySize)
        {
            File.WriteAllBytes(file, BitConverter.GetBytes(cmd));
            file = rename(file, "Request");
            string response = Path.Combine(dir, prefix + uid + ".Response");
            waitFor(response);
            file = response;
            if (BitConverter.ToInt32(File.ReadAllBytes(file), 0) != 0)
                throw new Exception("the agent does not know command " + cmd);
            File.WriteAllBytes(file, request);
            file = rename(file, "Request");
            waitFor(response);
            file = response;
            byte[] reply = File.ReadAllBytes(file);
            if (reply.Length != replySize)
                throw new EndOfStreamException("reply of command " + cmd + ": " + reply.Length + " bytes");
            return reply;
        }

        public void Dispose()
        {
            try
            {
                rename(file, "Close");
            }
            catch (Exception)
            {
            }
            wake.Close();
        }
    }

    /// <summary>
    /// A hooked process's side of the agent's shared-memory transport (sharedmemory/ChannelContext):
    /// the client makes its channel's blocks __SharedMem_0_&lt;cid&gt;_Info and _Server and its events
    /// _Event_Client and _Event_Server_Ack, puts the channel id into a free slot of the agent's
    /// __SharedMem_0_Context and sets __SharedMem_0_Connect; once the agent serves the channel, a
    /// command is the command number at offset 0 and the request from offset 4 of _Server, then
    /// _Event_Server; the reply is at offset 0 when _Event_Server_Ack is set. Session id 0 (Mono).
    /// </summary>
    public class SharedMemoryClient : IDisposable
    {
        [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect, uint sizeHigh, uint sizeLow, string lpName);
        [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);
        [System.Runtime.InteropServices.DllImport("kernel32", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr h, uint access, uint offHigh, uint offLow, UIntPtr bytes);
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern bool CloseHandle(IntPtr h);

        private readonly string prefix;
        private readonly IntPtr infoMapping, serverMapping;
        private readonly IntPtr info, server, context;
        private readonly System.Threading.AutoResetEvent clientEvent;
        private readonly System.Threading.AutoResetEvent ack;
        private readonly IntPtr serverEvent;

        private static IntPtr Map(IntPtr mapping)
        {
            return mapping == IntPtr.Zero ? IntPtr.Zero : MapViewOfFile(mapping, 0xF001F, 0, 0, UIntPtr.Zero);
        }

        private static System.Threading.AutoResetEvent Wrap(IntPtr h)
        {
            System.Threading.AutoResetEvent e = new System.Threading.AutoResetEvent(false);
            e.Close();
            GC.ReRegisterForFinalize(e);
#pragma warning disable 618
            e.Handle = h;
#pragma warning restore 618
            return e;
        }

        public SharedMemoryClient(int cid)
        {
            prefix = "__SharedMem_0_" + cid;
            infoMapping = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, 4, 0, 8, prefix + "_Info");
            serverMapping = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, 4, 0, 64 * 1024, prefix + "_Server");
            info = Map(infoMapping);
            server = Map(serverMapping);
            System.Runtime.InteropServices.Marshal.WriteInt32(info, 0, 1);
            clientEvent = Wrap(DSShared.com.lanmeno.dsclient.util.NativeMethods.CreateEvent(IntPtr.Zero, false, false, prefix + "_Event_Client"));
            ack = Wrap(DSShared.com.lanmeno.dsclient.util.NativeMethods.CreateEvent(IntPtr.Zero, false, false, prefix + "_Event_Server_Ack"));

            context = Map(OpenFileMapping(0xF001F, false, "__SharedMem_0_Context"));
            if (context == IntPtr.Zero)
                throw new Exception("the agent has no shared context");
            bool queued = false;
            for (int i = 0; i < 64 && !queued; i++)
                unsafe { queued = System.Threading.Interlocked.CompareExchange(ref *(int*)(context.ToInt64() + i * 4), cid, 0) == 0; }
            IntPtr connect = DSShared.com.lanmeno.dsclient.util.NativeMethods.OpenEvent(0x1F0003u, false, "__SharedMem_0_Connect");
            DSShared.com.lanmeno.dsclient.util.NativeMethods.SetEvent(connect);
            if (!AgentHost.WaitUntil(() => System.Runtime.InteropServices.Marshal.ReadInt32(info, 4) == 1, 30000))
                throw new TimeoutException("the agent did not serve channel " + cid);
            serverEvent = DSShared.com.lanmeno.dsclient.util.NativeMethods.OpenEvent(0x1F0003u, false, prefix + "_Event_Server");
        }

        public byte[] Send(int cmd, byte[] request, int replySize)
        {
            System.Runtime.InteropServices.Marshal.WriteInt32(server, 0, cmd);
            System.Runtime.InteropServices.Marshal.Copy(request, 0, new IntPtr(server.ToInt64() + 4), request.Length);
            DSShared.com.lanmeno.dsclient.util.NativeMethods.SetEvent(serverEvent);
            if (!ack.WaitOne(30000))
                throw new TimeoutException("no reply to command " + cmd);
            byte[] reply = new byte[replySize];
            System.Runtime.InteropServices.Marshal.Copy(server, reply, 0, replySize);
            return reply;
        }

        public void Dispose()
        {
            System.Runtime.InteropServices.Marshal.WriteInt32(info, 0, 2);
            DSShared.com.lanmeno.dsclient.util.NativeMethods.SetEvent(serverEvent);
            ack.Close();
            clientEvent.Close();
            CloseHandle(infoMapping);
            CloseHandle(serverMapping);
        }
    }

    /// <summary>The request structs of the agent's command classes (socket/command), packed.</summary>
    public static class Commands
    {
        public const int InitProcess = 100;
        public const int GetProcessPolicy = 103;
        public const int UpdateProcessInfo = 101;
        public const int LogIO = 104;
        public const int Trigger = 105;
        public const int GetProcessPolicy2 = 116;
        public const int IsVaultExplorer = 113;

        /// <summary>GetProcessPolicyCommand.PaketTail: mode, acl, policyMode, ext[8192], extLen, ...</summary>
        public const int PolicyReplySize = 12 + 8192 + 4 + 260 + 260 + 8 + 400 + 4 + 1024 + 16 + 256 + 12 + 1024 + 4;

        /// <summary>UTF-16 text in a buffer of size bytes, then its length in bytes.</summary>
        public static void Text(BinaryWriter w, string s, int size)
        {
            byte[] b = Encoding.Unicode.GetBytes(s);
            byte[] buff = new byte[size];
            Array.Copy(b, buff, b.Length);
            w.Write(buff);
            w.Write(b.Length);
        }

        public static byte[] Build(Action<BinaryWriter> write)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            write(w);
            w.Flush();
            return ms.ToArray();
        }

        public static byte[] InitProcessRequest(int pid, string processName)
        {
            return Build(w => { w.Write(pid); Text(w, processName, 256); });
        }

        public static byte[] PolicyRequest(int pid)
        {
            return Build(w => w.Write(pid));
        }

        public static byte[] Policy2Request(int pid, string user, string module)
        {
            return Build(w => { w.Write(pid); w.Write(-1); Text(w, user, 256); Text(w, module, 1024); });
        }

        /// <summary>TriggerCommand: type 0 encrypt, 1 backup; the file's name and long name.</summary>
        public static byte[] TriggerRequest(int type, int pid, string app, string file)
        {
            return Build(w => { w.Write(type); w.Write(pid); Text(w, app, 128); Text(w, file, 1024); Text(w, file, 1024); });
        }

        /// <summary>UpdateProcessInfoCommand: the active file's acl, token, level and name; no file watermark.</summary>
        public static byte[] UpdateProcessInfoRequest(int acl, string file)
        {
            return Build(w =>
            {
                w.Write(acl); w.Write(1); w.Write(0); Text(w, file, 1024);
                w.Write(0); w.Write(0); w.Write(0); w.Write(0); Text(w, "", 256);
                w.Write(0); w.Write(0); w.Write(0); Text(w, "", 1024); w.Write(0);
            });
        }

        public static byte[] LogIORequest(int type, int pid, string app, string file)
        {
            DateTime t = DateTime.Now;
            return Build(w =>
            {
                w.Write(type); w.Write(pid); Text(w, app, 128); Text(w, file, 1024); Text(w, "", 1024);
                foreach (int v in new int[] { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond })
                    w.Write(v);
            });
        }

        /// <summary>The ext text of a GetProcessPolicy reply.</summary>
        public static string Ext(byte[] reply)
        {
            int len = BitConverter.ToInt32(reply, 12 + 8192);
            return Encoding.Unicode.GetString(reply, 12, len);
        }
    }
}
