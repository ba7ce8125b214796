using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DSClient.Tests;

namespace DSUI.Tests
{
    /// <summary>
    /// The management-server stand-in (out/DLPServer.exe) on a copy of its data folder, so a test
    /// can change the login method, accounts, policies and config files it hands out, queue server
    /// events, and stop it and start it again on the same port. The agent keeps alive every second
    /// and asks for a setting check at every first or second keep-alive (the server's ConfigList,
    /// which the client takes over at login).
    /// </summary>
    public partial class LoginServer : IDisposable
    {
        public readonly int Port = Install.FreePort();
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "dlpserver-data-" + Path.GetRandomFileName());
        public readonly string StateTmp = Path.Combine(Path.GetTempPath(), "dlpserver-" + Path.GetRandomFileName());
        private readonly List<string> calls = new List<string>();
        private Process server;

        public LoginServer()
        {
            Install.Copy(Path.Combine(ProgramRunner.OutDir, "DLPServerData"), DataDir);
            File.AppendAllText(Path.Combine(DataDir, "config5", "ConfigList.ini"),
                "CheckNetworkAliveInterval=1000\nPolicyCheckMinTimes=1\nPolicyCheckMaxTimes=2\n");
            Directory.CreateDirectory(StateTmp);
            Start();
        }

        public void Start()
        {
            server = DLPServerFixture.StartServer(Port, DataDir, StateTmp, calls);
        }

        public void Stop()
        {
            if (!server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>How often the server was called with the method since the test began.</summary>
        public int Count(string method)
        {
            lock (calls)
                return calls.FindAll(c => c == "[DLPServer] " + method || c.StartsWith("[DLPServer] " + method + "(")).Count;
        }

        /// <summary>1: by account (or NT domain), 2: by host ID.</summary>
        public void SetLoginMethod(int method)
        {
            string file = Path.Combine(DataDir, "login.txt");
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(file))
                lines.Add(line.StartsWith("LoginMethod=") ? "LoginMethod=" + method : line);
            File.WriteAllLines(file, lines.ToArray());
        }

        public string Users
        {
            get { return File.ReadAllText(Path.Combine(DataDir, "users.txt")); }
        }

        /// <summary>An account as user1's, of another name (an NT domain user named as the Windows user).</summary>
        public void AddAccountLike(string name, string password)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(DataDir, "users.txt")))
            {
                if (line.StartsWith("user1|"))
                {
                    string[] f = line.Split('|');
                    f[0] = name;
                    f[1] = password;
                    File.AppendAllText(Path.Combine(DataDir, "users.txt"), String.Join("|", f) + "\n");
                    return;
                }
            }
        }

        /// <summary>Sets one flag (0-based, users.txt's order: CanLogout;CanFreeViewer;...) of an account's user setting.</summary>
        public void SetUserFlag(string account, int flag, bool on)
        {
            string file = Path.Combine(DataDir, "users.txt");
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split('|');
                if (f[0] == account && f.Length > 3)
                {
                    int comma = f[3].IndexOf(',');
                    string[] flags = f[3].Substring(0, comma).Split(';');
                    flags[flag] = on ? "1" : "0";
                    f[3] = string.Join(";", flags) + f[3].Substring(comma);
                }
                lines.Add(string.Join("|", f));
            }
            File.WriteAllLines(file, lines.ToArray());
        }

        public void AddPolicy(string line)
        {
            File.AppendAllText(Path.Combine(DataDir, "policys.txt"), line + "\n");
        }

        public void PutConfig5(string name, string text)
        {
            File.WriteAllText(Path.Combine(DataDir, "config5", name), text);
        }

        /// <summary>A file of the server's state folder ("logs/encryptfiles.txt", "requests.txt"); empty when missing.</summary>
        public string State(string name)
        {
            string file = Path.Combine(StateTmp, "DLPServer-" + Port, name);
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>A servlet method called as the server's administrator pages would (AdminReview); its reply.</summary>
        public string Post(string method, params string[] fields)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                System.Collections.Specialized.NameValueCollection form = new System.Collections.Specialized.NameValueCollection();
                form["method"] = method;
                for (int i = 0; i + 1 < fields.Length; i += 2)
                    form[fields[i]] = fields[i + 1];
                return System.Text.Encoding.UTF8.GetString(client.UploadValues("http://127.0.0.1:" + Port + "/DLP/servlet/SecurityFSSafeServlet", form));
            }
        }

        /// <summary>Replaces the key's line of a data file ("update.txt", "smtp.txt"), or adds it.</summary>
        public void SetData(string file, string key, string value)
        {
            string path = Path.Combine(DataDir, file);
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int i = lines.FindIndex(l => l.StartsWith(key + "="));
            if (i < 0)
                lines.Add(key + "=" + value);
            else
                lines[i] = key + "=" + value;
            File.WriteAllLines(path, lines.ToArray());
        }

        /// <summary>Queues a server event for the next keep-alive of a signed-in client.</summary>
        public void QueueEvent(int type, string message)
        {
            string dir = Path.Combine(StateTmp, "DLPServer-" + Port);
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "events.txt"), type + ";" + message + "\n");
        }
    }
}
