using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
	[ Serializable ]
	public class DSDeployFile
	{
		public string tool_fullname;
		public string tool_filename;
		public DateTime tool_lastWriteTime;
		public	Int64 tool_length;

		public string client_tmpFilename;
		public string client_targetFilename;

		public string client_message;

		public DSDeployFile()
		{
		}

		public bool tool_isExist()
		{
			if(tool_fullname!=null&&System.IO.File.Exists(tool_fullname))
				return true;
			return false;
		}
		public void tool_initBeforeSend()
		{
			System.IO.FileInfo fi = new System.IO.FileInfo(this.tool_fullname);
			tool_lastWriteTime = fi.LastWriteTime;
			tool_length = fi.Length;
		}

	}
}
