using System;
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.rest
{
    /// <summary>
    /// Reply of a REST call: {"error":{"errorMsg":...,"exception":{"stacktrace":...}}} when the server failed,
    /// else {"response":{...}}.
    /// </summary>
    public class RestResult
    {
        public class Error
        {
            public string errorMsg;
            public Dictionary<string, string> exception = new Dictionary<string, string>();
        }

        public Error error;
    }

    public class RestResult<T> : RestResult
    {
        public T response;
    }

    /// <summary>
    /// Body of a REST call: {"apiVer":n,"request":{...}}.
    /// </summary>
    public class RestRequest<T>
    {
        public int apiVer;
        public T request;

        public RestRequest(int apiVer)
        {
            this.apiVer = apiVer;
        }

        public void setRequest(T request)
        {
            this.request = request;
        }
    }
}
