// Stand-in for the FiddlerCore library (namespace Fiddler): the proxy itself. It listens on
// 127.0.0.1 at the given port, forwards each HTTP request to the server its absolute URL names
// (one request per connection, Connection: close), tunnels CONNECT without looking inside, and
// raises AfterSessionComplete with the Session once the client has its answer.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fiddler
{
    public static class FiddlerApplication
    {
        public static event SessionStateHandler AfterSessionComplete;

        private static TcpListener listener;

        /// <summary>
        /// Starts listening. Registering as the system proxy and decrypting HTTPS are not done
        /// here: both flags must be false.
        /// </summary>
        public static void Startup(int iListenPort, bool bRegisterAsSystemProxy, bool bDecryptSSL)
        {
            if (bRegisterAsSystemProxy || bDecryptSSL)
                throw new NotSupportedException("the proxy stand-in neither registers as system proxy nor decrypts HTTPS");
            listener = new TcpListener(IPAddress.Loopback, iListenPort);
            listener.Start();
            TcpListener l = listener;
            new Thread(() => Accept(l)) { IsBackground = true, Name = "FiddlerCore accept" }.Start();
        }

        public static void Shutdown()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
        }

        public static bool IsStarted()
        {
            return listener != null;
        }

        private static void Accept(TcpListener l)
        {
            try
            {
                while (true)
                {
                    TcpClient client = l.AcceptTcpClient();
                    new Thread(() => Handle(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Shutdown stopped the listener.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void Handle(TcpClient client)
        {
            Session s = new Session();
            using (client)
            {
                NetworkStream c = client.GetStream();
                try
                {
                    string[] line = ReadHead(c, s.oRequest.headers);
                    if (line == null || line.Length != 3)
                        return;
                    s.oRequest.headers.HTTPMethod = line[0];
                    s.oRequest.headers.HTTPVersion = line[2];
                    s.LocalProcess = LocalProcesses.Find(((IPEndPoint)client.Client.RemoteEndPoint).Port);
                    if (line[0] == "CONNECT")
                    {
                        s.fullUrl = line[1];
                        Tunnel(c, s);
                    }
                    else
                    {
                        s.fullUrl = line[1];
                        s.requestBodyBytes = ReadBody(c, s.oRequest.headers, false);
                        Forward(c, s);
                    }
                }
                catch (Exception ex)
                {
                    if (s.responseCode == 0)
                        Answer(c, s, 502, "Bad Gateway", ex.Message);
                }
            }
            if (s.RequestMethod != "" && AfterSessionComplete != null)
                AfterSessionComplete(s);
        }

        /// <summary>Sends the request on, then the server's answer back to the client.</summary>
        private static void Forward(NetworkStream c, Session s)
        {
            Uri uri = new Uri(s.fullUrl);
            HTTPRequestHeaders rq = s.oRequest.headers;
            rq.RequestPath = uri.PathAndQuery;
            using (TcpClient server = new TcpClient(uri.Host, uri.Port))
            {
                NetworkStream sv = server.GetStream();
                StringBuilder head = new StringBuilder(rq.HTTPMethod + " " + rq.RequestPath + " " + rq.HTTPVersion + "\r\n");
                foreach (var h in rq.items)
                {
                    if (!IsHopHeader(h.Key) && !h.Key.Equals("Proxy-Connection", StringComparison.OrdinalIgnoreCase))
                        head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
                }
                if (s.requestBodyBytes.Length > 0 || rq.Exists("Content-Length") || rq.Exists("Transfer-Encoding"))
                    head.Append("Content-Length: ").Append(s.requestBodyBytes.Length).Append("\r\n");
                head.Append("Connection: close\r\n\r\n");
                Write(sv, Encoding.ASCII.GetBytes(head.ToString()));
                Write(sv, s.requestBodyBytes);

                HTTPResponseHeaders rs = s.oResponse.headers;
                string[] status = ReadHead(sv, rs);
                if (status == null || status.Length < 2)
                    throw new IOException("the server sent no answer");
                rs.HTTPVersion = status[0];
                rs.HTTPResponseCode = int.Parse(status[1]);
                rs.HTTPResponseStatus = status[1] + (status.Length > 2 ? " " + status[2] : "");
                bool noBody = rq.HTTPMethod == "HEAD" || rs.HTTPResponseCode / 100 == 1 || rs.HTTPResponseCode == 204 || rs.HTTPResponseCode == 304;
                s.responseBodyBytes = noBody ? new byte[0] : ReadBody(sv, rs, true);
            }
            HTTPResponseHeaders r = s.oResponse.headers;
            StringBuilder back = new StringBuilder(r.HTTPVersion + " " + r.HTTPResponseStatus + "\r\n");
            foreach (var h in r.items)
            {
                if (!IsHopHeader(h.Key))
                    back.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            }
            if (r.Exists("Transfer-Encoding") && !r.Exists("Content-Length"))
                back.Append("Content-Length: ").Append(s.responseBodyBytes.Length).Append("\r\n");
            back.Append("Connection: close\r\n\r\n");
            s.responseCode = r.HTTPResponseCode;
            Write(c, Encoding.ASCII.GetBytes(back.ToString()));
            Write(c, s.responseBodyBytes);
        }

        /// <summary>CONNECT: a blind tunnel between client and server until either side closes.</summary>
        private static void Tunnel(NetworkStream c, Session s)
        {
            string[] hostPort = s.fullUrl.Split(':');
            using (TcpClient server = new TcpClient(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 443))
            {
                NetworkStream sv = server.GetStream();
                s.oResponse.headers.HTTPResponseCode = s.responseCode = 200;
                s.oResponse.headers.HTTPResponseStatus = "200 Connection Established";
                Write(c, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                Thread up = new Thread(() => Pump(c, sv)) { IsBackground = true };
                up.Start();
                Pump(sv, c);
                up.Join(1000);
            }
        }

        private static void Pump(Stream from, Stream to)
        {
            byte[] buf = new byte[8192];
            try
            {
                int n;
                while ((n = from.Read(buf, 0, buf.Length)) > 0)
                    to.Write(buf, 0, n);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void Answer(NetworkStream c, Session s, int code, string reason, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            s.responseCode = code;
            s.oResponse.headers.HTTPResponseCode = code;
            s.oResponse.headers.HTTPResponseStatus = code + " " + reason;
            s.oResponse.headers.Add("Content-Type", "text/plain; charset=utf-8");
            s.oResponse.headers.Add("Content-Length", body.Length.ToString());
            s.responseBodyBytes = body;
            try
            {
                Write(c, Encoding.ASCII.GetBytes(s.oResponse.headers.ToString() + "Connection: close\r\n\r\n"));
                Write(c, body);
            }
            catch (IOException)
            {
            }
        }

        private static bool IsHopHeader(string name)
        {
            return name.Equals("Connection", StringComparison.OrdinalIgnoreCase)
                || name.Equals("Keep-Alive", StringComparison.OrdinalIgnoreCase)
                || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads the first line (split in three at spaces) and the header lines.</summary>
        private static string[] ReadHead(Stream st, HTTPHeaders headers)
        {
            string first = ReadLine(st);
            if (string.IsNullOrEmpty(first))
                return null;
            string h;
            while (!string.IsNullOrEmpty(h = ReadLine(st)))
            {
                int colon = h.IndexOf(':');
                if (colon > 0)
                    headers.Add(h.Substring(0, colon).Trim(), h.Substring(colon + 1).Trim());
            }
            return first.Split(new char[] { ' ' }, 3);
        }

        private static string ReadLine(Stream st)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = st.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    sb.Append((char)b);
            }
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }

        /// <summary>
        /// The body by Content-Length, by chunks, or (an answer without either) up to the end of
        /// the stream; a request without either has none.
        /// </summary>
        private static byte[] ReadBody(Stream st, HTTPHeaders headers, bool toEnd)
        {
            MemoryStream body = new MemoryStream();
            if (headers["Transfer-Encoding"].ToLowerInvariant().Contains("chunked"))
            {
                int size;
                while ((size = Convert.ToInt32(ReadLine(st).Split(';')[0].Trim(), 16)) > 0)
                {
                    Copy(st, body, size);
                    ReadLine(st);
                }
                while (!string.IsNullOrEmpty(ReadLine(st)))
                {
                }
            }
            else if (headers.Exists("Content-Length"))
            {
                Copy(st, body, long.Parse(headers["Content-Length"]));
            }
            else if (toEnd)
            {
                st.CopyTo(body);
            }
            return body.ToArray();
        }

        private static void Copy(Stream from, Stream to, long count)
        {
            byte[] buf = new byte[8192];
            while (count > 0)
            {
                int n = from.Read(buf, 0, (int)Math.Min(buf.Length, count));
                if (n <= 0)
                    throw new IOException("the stream ended early");
                to.Write(buf, 0, n);
                count -= n;
            }
        }

        private static void Write(Stream st, byte[] data)
        {
            st.Write(data, 0, data.Length);
        }
    }
}
