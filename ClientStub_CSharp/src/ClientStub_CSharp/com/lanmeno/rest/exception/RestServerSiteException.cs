/*
 * Raised for a server-reported REST error. The message is built from rr.error.errorMsg, and the
 * server's own trace is appended from the "stacktrace" entry of rr.error.exception.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.rest.exception
{
	public class RestServerSiteException : RestException
	{
        public RestResult restResult;

		/// <summary>
		/// rr must be non-null, since its error message is read while the base message is built.
		/// </summary>
		public RestServerSiteException(RestResult rr) : base("Server-Site Exception: " + rr.error.errorMsg)
        {
            this.restResult = rr;
        }

		public override string StackTrace
		{
			get
			{
                if (this.restResult == null)
                    return base.StackTrace;

                return base.StackTrace + Environment.NewLine + "== RestResult Exception ====================" + Environment.NewLine +
                        this.restResult.error.exception["stacktrace"];
			}
		}

		public override string ToString()
		{
            if (this.restResult == null)
				return base.ToString();

			return base.ToString() + Environment.NewLine + "== RestResult Exception ====================" + Environment.NewLine +
                this.restResult.error.exception["stacktrace"];
		}
	}
}
