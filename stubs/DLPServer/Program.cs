// Stand-in for the product's management server ("DLP server"), which is not part of this project.
// It listens on 127.0.0.1:<port> and answers, in the reply format that ClientStub_CSharp's
// ProtocolVerifier and API classes read, the methods that the client's starting and checking calls
// use, from a data folder (accounts, policies, config files) and the state it keeps (sessions,
// uploads). Offline-agent licence requests are always refused.
//
//   mono out/DLPServer.exe <port> [dataDir]     (dataDir defaults to DLPServerData beside the exe)
//
// Servlet reply: "<code>\n<result>"; code 0 = success, -1 = the handler failed ("message\nstack"),
// 501 = unknown method. Uploads go to $TMPDIR/DLPServer-<port>/uploads/<uploadid>/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DLPServer
{
    public partial class Program
    {
        public const int ProtocolVersion = 1018;
        public const int ComponentProtocolVersion = 1017;
        public const string ServerVersion = "DLPServer stand-in 1.0";
        public const string DBSchemaVersion = "1";

        public const int LOGIN_OK = 1024;
        public const int LOGIN_AUTHENTICATION_FAIL = 2;
        public const int LOGIN_DISABLED = 3;
        public const int REQUESTFORM_SEND_FAIL = 1;
        public const int LicenseCountOver = 520;

        public const string Config5UrlPath = "/DLP/config5/";

        private string dataDir;
        private string stateDir;
        // hostID of the logged-in client -> account
        private Dictionary<string, string> sessions = new Dictionary<string, string>();

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DLPServer.exe <port> [dataDir]");
                return 1;
            }
            string dataDir = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DLPServerData");
            new Program(dataDir, port).Run(port);
            return 0;
        }

        public Program(string dataDir, int port)
        {
            this.dataDir = dataDir;
            this.stateDir = Path.Combine(Path.GetTempPath(), "DLPServer-" + port);
            Directory.CreateDirectory(Path.Combine(stateDir, "uploads"));
        }

        public void Run(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("DLPServer listening on 127.0.0.1:" + port + " data " + dataDir);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod == "GET" && path.StartsWith(Config5UrlPath))
            {
                SendFile(ctx.Response, Path.Combine(dataDir, "config5", Path.GetFileName(Uri.UnescapeDataString(path.Substring(Config5UrlPath.Length)))));
            }
            else if (ctx.Request.HttpMethod == "GET" && path.StartsWith(MethodFileUrlPath))
            {
                SendFile(ctx.Response, Path.Combine(stateDir, "methodfiles", Path.GetFileName(Uri.UnescapeDataString(path.Substring(MethodFileUrlPath.Length)))));
            }
            else if (path.EndsWith("/UploadFileServlet"))
            {
                string reply;
                try
                {
                    reply = Upload(ctx.Request);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    reply = "1";
                }
                SendText(ctx.Response, 200, reply);
            }
            else if (path.EndsWith("Servlet") && ctx.Request.HttpMethod == "POST")
            {
                NameValueCollection form = ReadForm(ctx.Request);
                Servlet(ctx.Response, form);
            }
            else
            {
                SendText(ctx.Response, 404, "");
            }
        }

        private void Servlet(HttpListenerResponse resp, NameValueCollection form)
        {
            string method = form["method"] ?? "";
            string version = null;
            int p = method.IndexOf('(');
            if (p > 0 && method.EndsWith(")"))
            {
                version = method.Substring(p + 1, method.Length - p - 2);
                method = method.Substring(0, p);
            }
            Console.WriteLine("[DLPServer] " + form["method"]);

            if (method == "DownloadOfflineAgentLicFile")
            {
                // Offline-agent licences are never granted.
                SendText(resp, LicenseCountOver, "");
                return;
            }

            string result;
            try
            {
                result = Call(method, version, form);
            }
            catch (Exception ex)
            {
                SendText(resp, 200, "-1\n" + ex.Message + "\n" + ex.StackTrace);
                return;
            }
            if (result == null)
                SendText(resp, 200, "501\n");
            else
                SendText(resp, 200, "0\n" + result);
        }

        /// <summary>Result of one servlet method, or null for a method this server does not know.</summary>
        private string Call(string method, string version, NameValueCollection form)
        {
            switch (method)
            {
                case "GetClientStubProtocolVersion":
                    if (version == "1001")
                        return ProtocolVersion + "," + ComponentProtocolVersion;
                    return "" + ProtocolVersion;
                case "IsAlive":
                    return "1";
                case "GetBelroVioEnv":
                    return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds + ";" +
                        Environment.OSVersion.Platform + ";" + ProtocolVersion + ";" + ComponentProtocolVersion + ";" +
                        ServerVersion + ";" + DBSchemaVersion;
                case "GetSSLPort":
                    // No https listener: the client stays on plain http.
                    return "0";

                case "UserLogin":
                case "UserLoginSlave":
                case "UserLoginThinClient":
                    return "" + Login(Required(form, "username"), form["passwd"] ?? "", HostID(form));
                case "KeepAlive":
                    lock (sessions)
                        return sessions.ContainsKey(HostID(form)) ? "1" : "0";
                case "Logout":
                case "Logout2":
                    lock (sessions)
                        sessions.Remove(HostID(form));
                    return "1";

                case "GetUserSetting":
                    return SessionAccount(form)[3];
                case "GetUserTokens":
                    return SessionAccount(form)[4];
                case "GetUIMode":
                    return SessionAccount(form)[5];

                case "GetPolicyCount":
                    return "" + ReadPolicys().Count;
                case "ListPolicys":
                    {
                        List<string> policys = ReadPolicys();
                        long lastUpdate = (long)(File.GetLastWriteTimeUtc(Path.Combine(dataDir, "policys.txt")) -
                            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                        return lastUpdate + "\r\n" + (policys.Count == 0 ? "null" : String.Join("\r\n", policys.ToArray()));
                    }

                case "GetClientConfig5FileSignature":
                    {
                        string file = Path.Combine(dataDir, "config5", Path.GetFileName(Required(form, "filename")));
                        return File.Exists(file) ? MD5Hex(file) : "";
                    }
                case "GetDownloadConfig5UrlPath":
                    return Config5UrlPath;
                case "CleanFileMethod":
                    {
                        // Method files are not produced yet; cleaning one that is not there is not an error.
                        string file = Path.Combine(stateDir, "methodfiles", Path.GetFileName(Required(form, "filename")));
                        if (File.Exists(file))
                            File.Delete(file);
                        return "0";
                    }

                // Offline-agent licences are never granted.
                case "RequestOfflineAgent":
                case "RequestOfflineAgentLicFile":
                    return "" + REQUESTFORM_SEND_FAIL;
                case "GetOfflineAgentLicenseWithAppPacks":
                    return "-1";
                case "GetOfflineAgentLicense":
                    throw new Exception("No offline agent license is granted for host " + HostID(form));
            }
            // Further methods stand in the other files of this partial class, each as an instance
            // method named after the servlet method: string <Method>(string version, NameValueCollection form).
            System.Reflection.MethodInfo m = GetType().GetMethod(method, System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null,
                new Type[] { typeof(string), typeof(NameValueCollection) }, null);
            if (m == null)
                return null;
            try
            {
                return (string)m.Invoke(this, new object[] { version, form });
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private static string Required(NameValueCollection form, string name)
        {
            string value = form[name];
            if (value == null)
                throw new Exception("Missing parameter: " + name);
            return value;
        }

        /// <summary>HostID, the fifth field of client_info (WindowLoginName;WindowHostName;ClientIP;ClientMac;HostID).</summary>
        private static string HostID(NameValueCollection form)
        {
            string[] fields = Required(form, "client_info").Split(';');
            if (fields.Length != 5)
                throw new Exception("Bad client_info: " + form["client_info"]);
            return fields[4];
        }

        private int Login(string username, string passwd, string hostID)
        {
            string[] account = FindAccount(username);
            if (account == null || account[1] != passwd)
                return LOGIN_AUTHENTICATION_FAIL;
            if (account[2] != "1")
                return LOGIN_DISABLED;
            lock (sessions)
                sessions[hostID] = account[0];
            return LOGIN_OK;
        }

        private string[] SessionAccount(NameValueCollection form)
        {
            string hostID = HostID(form);
            string account;
            lock (sessions)
            {
                if (!sessions.TryGetValue(hostID, out account))
                    throw new Exception("No login session for host " + hostID);
            }
            return FindAccount(account);
        }

        private string[] FindAccount(string username)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "users.txt"), Encoding.UTF8))
            {
                if (line.StartsWith("#") || line.Trim().Length == 0)
                    continue;
                string[] fields = line.Split('|');
                if (fields.Length == 6 && fields[0].Equals(username, StringComparison.OrdinalIgnoreCase))
                    return fields;
            }
            return null;
        }

        private List<string> ReadPolicys()
        {
            List<string> policys = new List<string>();
            foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "policys.txt"), Encoding.UTF8))
            {
                if (!line.StartsWith("#") && line.Trim().Length > 0)
                    policys.Add(line.Trim());
            }
            return policys;
        }

        private static string MD5Hex(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(file))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(fs))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Upload servlet: multipart fields method=UploadFile, uploadid, and DSFILE parts whose filename
        /// is the client's full path. The files are kept under uploads/&lt;uploadid&gt;/; the reply is the
        /// upload id (a new one when none was given).
        /// </summary>
        private string Upload(HttpListenerRequest req)
        {
            string boundary = null;
            foreach (string part in (req.ContentType ?? "").Split(';'))
            {
                if (part.Trim().StartsWith("boundary="))
                    boundary = part.Trim().Substring("boundary=".Length).Trim('"');
            }
            if (boundary == null)
                return "1";

            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            NameValueCollection fields = new NameValueCollection();
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    break;
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                    break;
                // The part ends with the line break that comes before the next delimiter.
                int end = next;
                if (end > start && body[end - 1] == '\n') end--;
                if (end > start && body[end - 1] == '\r') end--;
                ParsePart(body, start, end, fields, files);
                pos = next;
            }

            if (fields["method"] != "UploadFile")
                return "1";
            string uploadId = fields["uploadid"];
            if (String.IsNullOrEmpty(uploadId))
                uploadId = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Path.Combine(stateDir, "uploads"), Path.GetFileName(uploadId));
            Directory.CreateDirectory(dir);
            foreach (KeyValuePair<string, byte[]> f in files)
            {
                string name = f.Key.Replace('\\', '/');
                File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(name)), f.Value);
            }
            return uploadId;
        }

        private static void ParsePart(byte[] body, int start, int end, NameValueCollection fields, List<KeyValuePair<string, byte[]>> files)
        {
            // Headers end at the first empty line; the client may write "\n" or "\r\n".
            int i = start;
            if (i < end && body[i] == '\r') i++;
            if (i < end && body[i] == '\n') i++;
            string name = null, filename = null;
            while (i < end)
            {
                int lineEnd = Array.IndexOf(body, (byte)'\n', i, end - i);
                if (lineEnd < 0) lineEnd = end;
                string line = Encoding.UTF8.GetString(body, i, lineEnd - i).TrimEnd('\r');
                i = lineEnd + 1;
                if (line.Length == 0)
                    break;
                if (line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                {
                    name = HeaderParam(line, "name");
                    filename = HeaderParam(line, "filename");
                }
            }
            if (name == null)
                return;
            int length = Math.Max(0, end - i);
            if (filename != null)
            {
                byte[] content = new byte[length];
                Array.Copy(body, i, content, 0, length);
                files.Add(new KeyValuePair<string, byte[]>(filename, content));
            }
            else
            {
                fields.Add(name, Encoding.UTF8.GetString(body, i, length));
            }
        }

        private static string HeaderParam(string line, string param)
        {
            string key = " " + param + "=\"";
            int p = line.IndexOf(key);
            if (p < 0)
                key = ";" + param + "=\"";
            p = line.IndexOf(key);
            if (p < 0)
                return null;
            int s = p + key.Length;
            int e = line.IndexOf('"', s);
            return e < 0 ? null : line.Substring(s, e - s);
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        private static NameValueCollection ReadForm(HttpListenerRequest req)
        {
            string body;
            using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
                body = sr.ReadToEnd();
            NameValueCollection form = new NameValueCollection();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form.Add(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
            return form;
        }

        private static void SendText(HttpListenerResponse resp, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            resp.StatusCode = status;
            resp.ContentType = "text/plain; charset=UTF-8";
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void SendFile(HttpListenerResponse resp, string file)
        {
            if (!File.Exists(file))
            {
                SendText(resp, 404, "");
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            resp.StatusCode = 200;
            resp.ContentType = "application/octet-stream";
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
