/*
 * Carries a server error text split into a message and a call stack. Message returns only the
 * server message, and StackTrace appends both after the local trace.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
	[Serializable()]
	public class ServerSiteException : Exception
	{
		public String serverSite_Msg = "";
		public String serverSite_CallStack = "";

        public ServerSiteException(String ss_Msg, String ss_CallStack)
            : base("Server Site(D-Security Server) Exception")
        {
            this.serverSite_Msg = ss_Msg;
            this.serverSite_CallStack = ss_CallStack;
        }

		public ServerSiteException(String protocol_str)
			: base("Server Site(D-Security Server) Exception")
		{
			if (protocol_str == null || protocol_str.Length == 0)
				return;

			// The message is the text before the first newline, and the call stack is everything
			// after it, newline included: "E\nat f" gives "E" and "\nat f". Null or empty input
			// leaves both empty.
			String[] tempStrArray = protocol_str.Split("\n".ToCharArray());

			this.serverSite_Msg = tempStrArray[0];

			this.serverSite_CallStack = protocol_str.Substring(this.serverSite_Msg.Length);
		}

		public override string Message
		{
			get
			{
				return this.serverSite_Msg;
			}
		}

		public override string StackTrace
		{
			get
			{
                return base.StackTrace + Environment.NewLine + "== Server Site Exception ====================" + Environment.NewLine +
                    serverSite_Msg + Environment.NewLine + serverSite_CallStack;
			}
		}
	}
}
