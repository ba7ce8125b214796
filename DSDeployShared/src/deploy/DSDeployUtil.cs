#define plugin_debug
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.IO;
using System.Threading;
using System.Reflection;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
	/// <summary>
	/// DSDeployUtil 所要提供的功能
	/// 檔案複製 與
	/// 插件執行
	/// </summary>
	public class DSDeployUtil
	{
		private static TcpChannel tcpChannel;

		public DSDeployUtil()
		{
		}

		public static int createRemoteChannel(string name)
		{
			try
			{
				if(tcpChannel==null)
				{
					BinaryServerFormatterSinkProvider sp2 = new BinaryServerFormatterSinkProvider();
					sp2.TypeFilterLevel = TypeFilterLevel.Low;
					Hashtable properties = new Hashtable();
					properties["name"] = name;
					tcpChannel = new TcpChannel(properties, null, sp2);
					ChannelServices.RegisterChannel(tcpChannel, false);
				}
				return 0;
			}
			catch(Exception e)
			{
				Logger.getInstance().logException(e);
				return -1;
			}
		}

		public static object getRemoteObj(string remoteIP, string remotePortStr)
		{
			if(tcpChannel==null) return null;
			Type remoteObjType = typeof(DSDeployInterface);
			int remotePort = Convert.ToInt32(remotePortStr);
			object remoteObj = Activator.GetObject(remoteObjType, "tcp://"+remoteIP+":" +remotePort+ "/DSDeployInterface");
			return remoteObj;
		}

		public static object getRemoteAliveObjWithTimeOut(string remoteIP, string remotePortStr, int timeout_sec )
		{
			if(tcpChannel==null) return null;
			Type remoteObjType = typeof(DSDeployInterface);
			int remotePort = Convert.ToInt32(remotePortStr);
			object remoteObj = Activator.GetObject(remoteObjType, "tcp://"+remoteIP+":" +remotePort+ "/DSDeployInterface");
			if(remoteObj==null) return null;

			MethodInfo AliveFunc = remoteObjType.GetMethod("isAlive");
			if(AliveFunc==null) return null;

			TimeSpan ts = TimeSpan.FromSeconds(timeout_sec);

			
			Exception pingexception = null;

			Thread tPing = new Thread(
				delegate()
				{
					try
					{
						AliveFunc.Invoke(remoteObj, null);

					}
					catch(Exception e)
					{
						pingexception = e;
					}
					return;
				}
			);
			
			tPing.Start();
			if(tPing.Join(ts))
			{
				if(pingexception==null)
				{
					return remoteObj;
				}
			}
			else
			{
				try
				{
					tPing.Abort();
				}
				catch(Exception)
				{
					//Nothing to do
				}
			}
			
			return null;
		
		}

		
		public static int sendFile(DSDeployInterface dsInterface, DSDeployFile dsFile) 
		{
			if(!dsFile.tool_isExist())
			{
				Console.WriteLine(dsFile.tool_fullname+" not exist.");
				throw DSDeployException.CreateException("要傳送的檔案並不存在({0}).",dsFile.tool_fullname);
			}
			dsFile.tool_initBeforeSend();
			int ret = dsInterface.receiveFile_Start(ref dsFile);
			if(ret ==-1)
			{
				Console.WriteLine(dsFile.tool_fullname+" send file error.");
				Console.WriteLine(dsFile.client_message);
				throw new DSDeployException(dsFile.client_message);	
			}
			else if(ret ==1)
			{
				Console.WriteLine("client have this file.("+dsFile.tool_fullname+")");
				Console.WriteLine(dsFile.client_message);
				return 0;
			}
		
			System.IO.FileStream infile = new FileStream(dsFile.tool_fullname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader reader = new BinaryReader(infile);
			try
			{
				Console.WriteLine("[DSDeployUtil.sendFile-with DSDeployFile] [create byte[] - size(1024*1024)]");
				byte[] s = reader.ReadBytes(1048576);
				while(s.Length!=0)
				{
					if(dsInterface.receiveFile_SendBuff(dsFile.client_tmpFilename, s,s.Length)!=s.Length)
					{
						throw new DSDeployException("傳送失敗.( receiveFile_SendBuff return -1)");	
					}
					s = reader.ReadBytes(1048576);
				};
			}
			finally
			{
				reader.Close();
				infile.Close();
			}
			int retInt = dsInterface.receiveFile_End(ref dsFile);
			if(retInt !=0)
			{
				throw new DSDeployException(dsFile.client_message);
			}
			return retInt;
		}
		
		public static int sendFile(DSDeployInterface dsInterface, string full_filename, string  filename, bool isReplace) 
		{
			if (!System.IO.File.Exists(full_filename))
			{
				Console.WriteLine(full_filename+" not exist.");
				throw DSDeployException.CreateException("要傳送的檔案並不存在({0}).",full_filename);
			}
			string fileStatus = dsInterface.receiveFile_Start(filename, isReplace);
			if(fileStatus ==null)
			{
				Console.WriteLine("client file exist.");
				throw DSDeployException.CreateException("傳送端已經存在要傳送的檔案({0}).",filename);	
			}
#if plugin_debug
			Console.WriteLine("client-tmp-filename:"+fileStatus);
#endif
			System.IO.FileStream infile = new FileStream(full_filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader reader = new BinaryReader(infile);
			try
			{
				Console.WriteLine("[DSDeployUtil.sendFile] [create byte[] - size(1024*1024)]");
				byte[] s = reader.ReadBytes(1048576);
				while(s.Length!=0)
				{
					if(dsInterface.receiveFile_SendBuff(fileStatus, s,s.Length)!=s.Length)
					{
						throw new DSDeployException("傳送失敗.( receiveFile_SendBuff return -1)");	
					}
					s = reader.ReadBytes(1048576);
				};
			}
			finally
			{
				reader.Close();
				infile.Close();
			}
			int ret = dsInterface.receiveFile_End(fileStatus, filename);
			if(ret !=0)
			{
				throw new DSDeployException("結束傳送失敗.( receiveFile_End return -1)");
			}
			return ret;
		}

		public static int receiveFile(DSDeployInterface dsInterface, string client_filename, string local_filename)
		{
			if (System.IO.File.Exists(local_filename))
			{
				Console.WriteLine("local file ("+local_filename+") exist.");
				throw DSDeployException.CreateException("要接收的檔案, 在本地已經存在.(local file:{0})",local_filename);
			}
			
			long fileSize = dsInterface.sendFile_Start(client_filename);
			if (fileSize == - 1 || fileSize == 0)
			{
				Console.WriteLine("client file ("+client_filename+") not exist.");
				throw DSDeployException.CreateException("要接收的檔案, 在遠端並不存在.(client file:{0})",client_filename);
			}			
			System.IO.FileStream outFile = System.IO.File.Create(local_filename);

			long offset = 0;			
			while (offset < fileSize)
			{
								
				int len = Math.Min(1024 * 1024, (Int32)(fileSize - offset));
				Console.WriteLine("[DSDeployUtil.receiveFile] [create byte[] - size(" + len + ")]");
				byte[] client_bytes = dsInterface.sendFile_SendBuff(client_filename, (int)offset , len);
				if (client_bytes == null)
				{					
					Console.WriteLine("recive client file ("+client_filename+") error.");
					throw new DSDeployException("傳送失敗.( sendFile_SendBuff return -1)");	
				}
				outFile.Write(client_bytes,0,client_bytes.Length);
				offset += len;
			}
			outFile.Close();
			return 0;			
		} 
		
		public static DSPlugInResult runPlugIn(DSDeployInterface dsInterface, string full_pluginName, string pluginName, params object[]args) 
		{
			DSDeployFile plugin_dsf = new DSDeployFile();
			plugin_dsf.tool_fullname = full_pluginName;
			plugin_dsf.tool_filename = pluginName;

			int ret =  sendFile(dsInterface, plugin_dsf);
			if(ret !=0)
			{
				return new DSPlugInResult(ret);
			}
			return dsInterface.runDSPlugin(pluginName, args);
		}

		public static DSPlugInResult runPlugIn(DSDeployInterface dsInterface, string[] full_refName, string[] refName, string full_pluginName, string pluginName, params object[] args) 
		{
			if(full_refName==null||full_refName.Length==0)
				return runPlugIn(dsInterface, full_pluginName, pluginName,args);

			int ret = 0;
			for(int i=0; i<full_refName.Length; i++)
			{
				DSDeployFile refFile = new DSDeployFile();
				refFile.tool_fullname = full_refName[i];
				refFile.tool_filename= refName[i];
				ret = sendFile(dsInterface, refFile);
				if(ret !=0)
				{
					return new DSPlugInResult(ret);
				}
			}
			DSDeployFile plugin_dsf = new DSDeployFile();
			plugin_dsf.tool_fullname = full_pluginName;
			plugin_dsf.tool_filename = pluginName;
			
			ret =  sendFile(dsInterface, plugin_dsf);
			if(ret !=0)
			{
				return new DSPlugInResult(ret);
			}
			return dsInterface.runDSPlugin(refName, pluginName, args);
		}
	}
}
