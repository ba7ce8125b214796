using System;

using ClientStub_CSharp.com.lanmeno.clientstub;

namespace ClientStub_CSharp
{
    /// <summary>
    /// Checks a servlet reply. The first line is the status code, the rest is the result message:
    /// <para>"0\n&lt;result&gt;": success, GetResultMsg() gives &lt;result&gt;;</para>
    /// <para>"-1\n&lt;message&gt;\n&lt;call stack&gt;": the server's handler failed, thrown as ServerSiteException;</para>
    /// <para>"&lt;code&gt;\n...": the server refused the request with that code (e.g. 501 for an unknown method).</para>
    /// An empty reply gives 204, a reply without a status line -2.
    /// </summary>
    public class ProtocolVerifier
    {
        public const int ErrorCode_OK = 0;
        public const int ErrorCode_ServerSiteException = -1;
        public const int ErrorCode_BadProtocol = -2;

        private int errorCode = ErrorCode_BadProtocol;
        private String resultMsg = "";

        public ProtocolVerifier(String protocol_str)
        {
            if (protocol_str == null || protocol_str.Length == 0)
            {
                this.errorCode = BaseAPI.ErrorCode_SC_NO_CONTENT;
                return;
            }

            int lineEnd = protocol_str.IndexOf('\n');
            String header = (lineEnd < 0) ? protocol_str : protocol_str.Substring(0, lineEnd);
            String body = (lineEnd < 0) ? "" : protocol_str.Substring(lineEnd + 1);

            int code;
            if (!int.TryParse(header.Trim(), out code))
                return;

            if (code == ErrorCode_ServerSiteException)
                throw new ServerSiteException(body);

            this.errorCode = code;
            this.resultMsg = body;
        }

        public int GetErrorCode()
        {
            return this.errorCode;
        }

        public String GetResultMsg()
        {
            return this.resultMsg;
        }
    }
}
