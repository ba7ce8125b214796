// Stand-in for the FiddlerCore library (namespace Fiddler): one request that went through the
// proxy, with its headers and bodies, as DSClientProxy's debug window reads them.
using System;
using System.Collections.Generic;
using System.Text;

namespace Fiddler
{
    public delegate void SessionStateHandler(Session oSession);

    public class Session
    {
        public ClientChatter oRequest = new ClientChatter();
        public ServerChatter oResponse = new ServerChatter();
        public byte[] requestBodyBytes = new byte[0];
        public byte[] responseBodyBytes = new byte[0];
        /// <summary>The absolute URL asked for; host:port for a CONNECT tunnel.</summary>
        public string fullUrl = "";
        /// <summary>The status the client got; 0 until an answer came.</summary>
        public int responseCode;
        /// <summary>The local process that sent the request, as "name:pid"; empty when unknown.</summary>
        public string LocalProcess = "";

        public string RequestMethod
        {
            get { return oRequest.headers.HTTPMethod; }
        }

        public string GetRequestBodyAsString()
        {
            return Encoding.UTF8.GetString(requestBodyBytes);
        }

        public string GetResponseBodyAsString()
        {
            return Encoding.UTF8.GetString(responseBodyBytes);
        }
    }

    public class ClientChatter
    {
        public HTTPRequestHeaders headers = new HTTPRequestHeaders();
    }

    public class ServerChatter
    {
        public HTTPResponseHeaders headers = new HTTPResponseHeaders();
    }

    /// <summary>Header lines in the order they came; names compare without case.</summary>
    public class HTTPHeaders
    {
        public string HTTPVersion = "HTTP/1.1";
        internal readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public string this[string name]
        {
            get
            {
                foreach (KeyValuePair<string, string> h in items)
                {
                    if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase))
                        return h.Value;
                }
                return "";
            }
        }

        public bool Exists(string name)
        {
            return items.Exists(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(string name, string value)
        {
            items.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Remove(string name)
        {
            items.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The header lines, each ending in CRLF.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> h in items)
                sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            return sb.ToString();
        }
    }

    public class HTTPRequestHeaders : HTTPHeaders
    {
        public string HTTPMethod = "";
        public string RequestPath = "";
    }

    public class HTTPResponseHeaders : HTTPHeaders
    {
        public int HTTPResponseCode;
        public string HTTPResponseStatus = "";

        /// <summary>The status line, then the header lines.</summary>
        public override string ToString()
        {
            return HTTPVersion + " " + HTTPResponseStatus + "\r\n" + base.ToString();
        }
    }
}
