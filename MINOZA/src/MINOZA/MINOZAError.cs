using System;

namespace MINOZA
{
	/// <summary>
	/// A broken or unsupported file structure.
	/// </summary>
	public class MINOZAError : Exception
	{
		public MINOZAError(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// A request that can't be done as asked (missing source, wrong key, no disk space); callers
	/// report it to the user rather than retry.
	/// </summary>
	public class MINOZAWarning : Exception
	{
		public MINOZAWarning(string message)
			: base(message)
		{
		}
	}
}
