using System;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
	/// <summary>
	/// Summary description for DSPlugInBase.
	/// </summary>
	[Serializable]
	public class DSPlugInResult
	{
		public int result; //return 0 for ok. return other value means error. 

		public System.Collections.Hashtable resultTable; //for return error message

		public DSPlugInResult()
		{
		}
		public DSPlugInResult(int ret)
		{
			result = ret;
		}
		public void setErrorMsg(string errorMsgFormat, params object[] arg)
		{
			if(resultTable==null)
				resultTable = new System.Collections.Hashtable();
			string e = string.Format(errorMsgFormat, arg);
			resultTable["ErrorMsg"] = e;
		}
		public void setException(Exception ex)
		{
			if(resultTable==null)
				resultTable = new System.Collections.Hashtable();
			resultTable["ExceptionMsg"] = ex.Message;
			resultTable["StackTrace"] = ex.StackTrace;

		}
		public bool isException()
		{
			if(resultTable==null)
				return false;
			return resultTable.ContainsKey("ExceptionMsg");
		}
		public bool isErrorMsg()
		{
			if(resultTable==null)
				return false;
			return resultTable.ContainsKey("ErrorMsg");
		}
		public string getErrorMsg()
		{
			if(!isErrorMsg())
				return null;
			return (string)resultTable["ErrorMsg"];
		}

		public DSDeployException getException()
		{

			if(!isException())
				return null;
			return new DSDeployException("[Remote Exception] "+(string)resultTable["ExceptionMsg"], (string)resultTable["StackTrace"]);
		}

	}

	
	public abstract class DSPlugInBase : DSPlugInInterface
	{
		public abstract string PlugInName
		{
			get;
		}

		public string getUserTmpFilePath(string name)
		{
			return GUtilCtrl.getInstance().getUserTmpPath(name);
		}
	
		public string getUserConfigFilePath(string name)
		{
			return GUtilCtrl.getInstance().getUserSettingPath(name);
		}

		public string getUserLogFilePath(string name)
		{
			return GUtilCtrl.getInstance().getUserLogPath(name);
		}

		public string getDSClientFilePath(string name)
		{
			return GUtilCtrl.getInstance().getBelroVioPath(name);
		}


		public string getDSClientConfigFilePath(string name)
		{
			return GUtilCtrl.getInstance().getConfigPath(name);
		}

		public abstract DSPlugInResult runPlugIn(params object[] args);

		public void log(string msg)
		{
			Logger.getInstance().logMsg(msg); 
		}
		public void log(System.Exception ex)
		{
			Logger.getInstance().logException(ex);
		}


	}
}
