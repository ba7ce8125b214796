// Stand-in for the WJIP document-labelling server (a classification service), which is not part
// of this project. It listens on 127.0.0.1:<port> under /WJIP/ and answers the REST calls of
// ClientStub_CSharp's rest.wjip classes: rest/v1/common/state (running), rest/v1/aip/uploadDoc and
// uploadDocs (multipart upload: the label of each document), rest/v1/aip/checkingDocReadyService
// (the label of a document uploaded before, by its SHA-256). A document is labelled by the first
// rule of the labels file whose text its content holds, else "Not set".
//
//   mono out/WJIPServer.exe <port> [labelsFile]     (labelsFile defaults to WJIPServerData/labels.txt)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WJIPServer
{
    public class Program
    {
        public const string LabelNotSet = "Not set";

        private List<KeyValuePair<string, string>> rules = new List<KeyValuePair<string, string>>();
        // sha256 -> label of the documents uploaded so far
        private Dictionary<string, string> labels = new Dictionary<string, string>();

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: WJIPServer.exe <port> [labelsFile]");
                return 1;
            }
            string labelsFile = args.Length > 1 ? args[1]
                : Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WJIPServerData"), "labels.txt");
            new Program(labelsFile).Run(port);
            return 0;
        }

        public Program(string labelsFile)
        {
            foreach (string line in File.ReadAllLines(labelsFile, Encoding.UTF8))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq <= 0)
                    continue;
                rules.Add(new KeyValuePair<string, string>(line.Substring(0, eq), line.Substring(eq + 1).Trim()));
            }
        }

        public void Run(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("WJIPServer listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    Console.WriteLine("[WJIPServer] " + path);
                    object response;
                    if (path.EndsWith("/rest/v1/common/state"))
                        response = new { runningState = 1 };
                    else if (path.EndsWith("/rest/v1/aip/uploadDocs"))
                        response = new { batchWJIPFile = new { wjipFileList = Upload(ctx.Request) } };
                    else if (path.EndsWith("/rest/v1/aip/uploadDoc"))
                        response = new { wjipFile = Upload(ctx.Request)[0] };
                    else if (path.EndsWith("/rest/v1/aip/checkingDocReadyService"))
                        response = new { wjipFile = Check(ctx.Request) };
                    else
                        response = null;
                    if (response == null)
                        Send(ctx.Response, 404, "");
                    else
                        Send(ctx.Response, 200, JsonConvert.SerializeObject(new { response = response }));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    Send(ctx.Response, 200, JsonConvert.SerializeObject(new { error = new { errorMsg = ex.Message } }));
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        private string Label(byte[] content)
        {
            string text = Encoding.UTF8.GetString(content);
            foreach (KeyValuePair<string, string> rule in rules)
            {
                if (text.Contains(rule.Key))
                    return rule.Value;
            }
            return LabelNotSet;
        }

        private object Labelled(string clientFullPath, byte[] content)
        {
            string sha256;
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(content))
                    sb.Append(b.ToString("x2"));
                sha256 = sb.ToString();
            }
            string label = Label(content);
            lock (labels)
                labels[sha256] = label;
            return new { clientFullPath = clientFullPath, sha256 = sha256, wjipLabel = label, wjipLabelState = 1, wjipLabelStateStr = "Labeled" };
        }

        /// <summary>
        /// The multipart upload: "filePaths" fields (the client's paths, in order) and one file
        /// part a document.
        /// </summary>
        private List<object> Upload(HttpListenerRequest req)
        {
            string boundary = null;
            foreach (string part in (req.ContentType ?? "").Split(';'))
            {
                if (part.Trim().StartsWith("boundary="))
                    boundary = part.Trim().Substring("boundary=".Length).Trim('"');
            }
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            List<string> paths = new List<string>();
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                    break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                int dataStart = headerEnd + 4;
                int dataEnd = next - 2; // the CRLF before the delimiter
                byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                string filename = Param(headers, "filename");
                if (filename != null)
                    files.Add(new KeyValuePair<string, byte[]>(filename, data));
                else if (Param(headers, "name") == "filePaths")
                    paths.Add(Encoding.UTF8.GetString(data));
                pos = next;
            }
            List<object> result = new List<object>();
            for (int i = 0; i < files.Count; i++)
                result.Add(Labelled(i < paths.Count ? paths[i] : null, files[i].Value));
            return result;
        }

        private object Check(HttpListenerRequest req)
        {
            string json;
            using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
                json = sr.ReadToEnd();
            string sha256 = (string)JObject.Parse(json)["request"]["sha256"];
            string label;
            lock (labels)
            {
                if (sha256 == null || !labels.TryGetValue(sha256, out label))
                    return null;
            }
            return new { sha256 = sha256, wjipLabel = label, wjipLabelState = 1, wjipLabelStateStr = "Labeled" };
        }

        private static string Param(string headers, string name)
        {
            string key = " " + name + "=\"";
            int p = headers.IndexOf(key);
            if (p < 0)
                key = ";" + name + "=\"";
            p = headers.IndexOf(key);
            if (p < 0)
                return null;
            int s = p + key.Length;
            int e = headers.IndexOf('"', s);
            return e < 0 ? null : headers.Substring(s, e - s);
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

        private static void Send(HttpListenerResponse resp, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            resp.StatusCode = status;
            resp.ContentType = "application/json; charset=UTF-8";
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
