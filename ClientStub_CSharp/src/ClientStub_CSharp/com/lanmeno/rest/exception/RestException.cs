/*
 * Exception for the REST layer that keeps a wrapped exception and an optional code; StackTrace and
 * ToString append the wrapped exception after a divider line.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.rest.exception
{
	[Serializable()]
	public class RestException : Exception
	{
		/// <summary>
		/// Kept apart from InnerException, which these constructors never set, so only the
		/// overrides below show it.
		/// </summary>
		protected Exception baseEx = null;
		protected string exceptionNo = null;

		public RestException()
		{ }
		public RestException(string msg)
			: base(msg)
		{ }
		public RestException(Exception ex, string msg)
			:base(msg)
		{
			baseEx = ex;
		}
		public RestException(Exception ex, string no, string msg)
			: base(msg)
		{
			baseEx = ex;
			exceptionNo = no;
		}

		/// <summary>
		/// Returns an empty string rather than null when no code was given.
		/// </summary>
		public string getExceptionNo()
		{
			if (exceptionNo == null)
				return "";
			else
				return exceptionNo;
		}

		public override string StackTrace
		{
			get
			{
				if (this.baseEx == null)
					return base.StackTrace;

                return base.StackTrace + Environment.NewLine + "== Base Exception ====================" + Environment.NewLine +
                    this.baseEx.Message + Environment.NewLine + this.baseEx.StackTrace;
			}
		}

		public override string ToString()
		{
			if (this.baseEx == null)
				return base.ToString();

			return base.ToString() + Environment.NewLine + "== Base Exception ====================" + Environment.NewLine +
				this.baseEx.ToString();
		}

	}
}
