using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace ClientStub_CSharp
{
    /// <summary>
    /// Form POST client of the management server: the PostItems are sent url-encoded (UTF-8) to Url,
    /// with ClientStub.WebRequestTimeout and ClientStub.SystemProxy.
    /// </summary>
    public class CHttpClient
    {
        public enum PostTypeEnum
        {
            Get,
            Post
        }

        public String Url = null;
        public PostTypeEnum Type = PostTypeEnum.Post;
        public NameValueCollection PostItems = new NameValueCollection();

        private bool keepAlive = true;

        public CHttpClient()
        {
        }

        public CHttpClient(bool keepAlive_bool)
        {
            this.keepAlive = keepAlive_bool;
        }

        public String getPostString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (String key in PostItems.AllKeys)
            {
                if (sb.Length > 0)
                    sb.Append('&');
                sb.Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(PostItems[key] ?? ""));
            }
            return sb.ToString();
        }

        private HttpWebRequest createRequest()
        {
            String url = Url;
            if (Type == PostTypeEnum.Get && PostItems.Count > 0)
                url += (url.IndexOf('?') < 0 ? "?" : "&") + getPostString();

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Timeout = ClientStub.WebRequestTimeout;
            req.Proxy = ClientStub.SystemProxy;
            req.KeepAlive = keepAlive;

            if (Type == PostTypeEnum.Post)
            {
                byte[] body = Encoding.UTF8.GetBytes(getPostString());
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                req.ContentLength = body.Length;
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
            }
            else
            {
                req.Method = "GET";
            }
            return req;
        }

        /// <summary>Sends the request and returns the reply body (UTF-8).</summary>
        public String Post()
        {
            HttpWebRequest req = createRequest();
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Sends the request and saves the reply body to filePath when the server answers 200.
        /// Returns the HTTP status code; no file is written for any other status.
        /// </summary>
        public int DownloadFileByPost(String filePath)
        {
            HttpWebRequest req = createRequest();
            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    int code = (int)((HttpWebResponse)ex.Response).StatusCode;
                    ex.Response.Close();
                    return code;
                }
                throw;
            }

            using (resp)
            {
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream input = resp.GetResponseStream())
                    using (FileStream output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        input.CopyTo(output);
                    }
                }
                return (int)resp.StatusCode;
            }
        }
    }
}
