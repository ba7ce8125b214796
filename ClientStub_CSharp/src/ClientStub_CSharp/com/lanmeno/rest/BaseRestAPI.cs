using System;
using System.IO;
using System.Net;
using System.Text;

using ClientStub_CSharp.com.lanmeno.rest.exception;

using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.rest
{
    /// <summary>
    /// A JSON call to the WJIP server: prepareJson() is POSTed to url/path, the reply goes through
    /// handleResponse(), a reply with an error is thrown as RestServerSiteException, else handleResult() reads it.
    /// </summary>
    public class BaseRestAPI
    {
        protected string url;
        protected string path;
        protected int apiVer = 1;

        public BaseRestAPI()
        {
        }

        public BaseRestAPI(string url, string path)
        {
            this.url = url;
            this.path = path;
        }

        protected string prepareUrl()
        {
            return url.TrimEnd('/') + "/" + path;
        }

        virtual public string prepareJson()
        {
            return JsonConvert.SerializeObject(new RestRequest<object>(this.apiVer));
        }

        virtual public RestResult handleResponse(string responseJson)
        {
            return JsonConvert.DeserializeObject<RestResult>(responseJson);
        }

        virtual public void handleResult(RestResult result)
        {
        }

        protected void handleResponseJson(string requestUrl, string responseJson, DateTime beginTime)
        {
            if (ClientStub.isTrace())
                ClientStub.log("[ClientStubTrace] [response] ({0}) result({1}) costTime:({2} ms)", requestUrl, responseJson, (DateTime.Now - beginTime).TotalMilliseconds);

            RestResult result = handleResponse(responseJson);
            if (result.error != null)
                throw new RestServerSiteException(result);
            handleResult(result);
        }

        virtual public void doPost()
        {
            DateTime beginTime = DateTime.Now;
            string requestUrl = prepareUrl();
            string json = prepareJson();
            if (ClientStub.isTrace())
                ClientStub.log("[ClientStubTrace] [request] ({0}) ({1})", requestUrl, json);

            byte[] body = Encoding.UTF8.GetBytes(json);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(requestUrl);
            req.Method = "POST";
            req.ContentType = "application/json; charset=UTF-8";
            req.Timeout = ClientStub.WebRequestTimeout;
            req.Proxy = ClientStub.SystemProxy;
            req.ContentLength = body.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }

            string responseJson;
            using (WebResponse resp = req.GetResponse())
            using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                responseJson = sr.ReadToEnd();
            }
            handleResponseJson(requestUrl, responseJson, beginTime);
        }
    }
}
