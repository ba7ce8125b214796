using System;
using DSShared.com.lanmeno.dsclient.debug;

namespace DSDeployShared.com.lanmeno.dsdeploy.debug
{
	/// <summary>
	/// Summary description for Debug.
	/// </summary>
	public class Debug
	{
		private IDebug debugInstance = null;

		public static Debug thisInstance;
		public static Debug getInstance()
		{
			if(thisInstance == null)
			{
				thisInstance = new Debug();
			}
			return thisInstance;
		}

		public Debug()
		{
		}

		public void setDebug(IDebug d)
		{
			debugInstance = d;

		}
		public bool isDebug()
		{
			if(debugInstance == null)
			{
				return false;
			}
			return debugInstance.isDebug();
		}
		public void debug( System.ConsoleColor c, string str)
		{
			if(debugInstance != null)
			{debugInstance.debug(c, str);

			}


		}
		public void debug(string str)
		{
			if(debugInstance != null)
			{
				debugInstance.debug(str);
			}
		}
		public void writeException(System.Exception ex)
		{
			if(debugInstance != null)
			{
				debugInstance.writeException(ex);
			}
		}
	}
}
