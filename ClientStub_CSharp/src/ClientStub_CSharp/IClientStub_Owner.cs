using System.Web;
using System;

namespace ClientStub_CSharp
{
    /// <summary>
	/// IClientStub的主。
	/// </summary>
	public interface IClientStub_Owner 
	{
        /// <summary> 显示调试消息。 </summary>
        void debug(string msg);
        
        /// <summary> 显示异常消息。 </summary>
        void log(Exception ex);
        
        /// <summary> 显示消息。 </summary>
        void log(string msg);
        
        /// <summary> 是否显示调试信息。 </summary>
        bool isDebug();
        
        /// <summary> 是否跟踪。 </summary>
        bool isTrace();

        /// <summary> 是否支持ssl </summary>
        bool supportSSL();

        /// <summary> 使用的ClientStub协议版本。 </summary>
        int useClientStubProtocolVer();
	}

    /// <summary>
    /// Http协议类型。
    /// </summary>
    public enum HttpProtocol
    {
        /// <summary> Http </summary>
        Http,

        /// <summary> https </summary>
        Https,

        /// <summary> Http, under the name most callers use </summary>
        HTTP = Http,

        /// <summary> Http, moved to https on BaseAPI_SSL.SSLPort once GetSSLPort has given one </summary>
        AUTO = Http
    }
}
