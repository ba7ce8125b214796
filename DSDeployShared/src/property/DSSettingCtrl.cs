using System;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using System.Collections;

namespace DSDeployShared.com.lanmeno.dsdeploy.property
{
	/// <summary>
	/// Summary description for DSSettingCtrl.
	/// </summary>
	public class DSSettingCtrl
	{
		public  string iniFilename;

		public string init_AgentVersion = "5.0.0.0001";
		public string init_HostGUID = "";

		public int init_AgentPort = 8345;
		public string init_RemotePortStr = "23451";
		public string init_UIRemotePortStr = "19527";

		protected int init_UI_Mode = 0;
		public int init_showLogo=1;
		public int init_showLogoTime=1000;
		public int init_AutoLogin=1;
		public int init_Turn_Off_DragFullWindows=0;
		public int init_Debug = 0;
		public int init_PingTimeOut = 1000;
		public int init_ExchangeAutoExitTime = 0;
		public int init_ProtectDecSource = 0;
		public string init_DefaultLanguage = "zh-TW";
		public int init_SessionType = 0;
		public int init_IsFlashWindow = 1;

		public int init_DeployPort = 16480;

		public int elven_OsrSupport = 0;
		public int elven_OsrExcludeMode = 0;

		public int init_UseIconForm = 0;

		/**
		 * 每個list的內容為
		 * name
		 * ip
		 * port
		 * **/
		public ArrayList servers = new ArrayList();

		public DSSettingCtrl()
		{
			iniFilename = Global.CurrentDirectory + "\\" + Global.DSSettingIniFile;
			loadIni();
		}
		
		public DSSettingCtrl(string currentDir)
		{
			iniFilename = currentDir + "\\" + Global.DSSettingIniFile;
			loadIni();
		}

		public int getUIMode()
		{
			return init_UI_Mode;
		}

		public void loadIni()
		{
			init_DeployPort = NativeMethods.getPrivateProfileInt("Deploy","DeployPort", init_DeployPort, iniFilename);
			
			init_UI_Mode = NativeMethods.getPrivateProfileInt("UISetting","UI_Mode", 0, iniFilename);
			init_SessionType = NativeMethods.getPrivateProfileInt("UISetting","SessionType", 0, iniFilename);
			init_Turn_Off_DragFullWindows = NativeMethods.getPrivateProfileInt("UISetting","TurnOff_DragFullWindows", 0, iniFilename);
			init_AutoLogin = NativeMethods.getPrivateProfileInt("UISetting","AutoLogin", 1, iniFilename);
			init_ExchangeAutoExitTime = NativeMethods.getPrivateProfileInt("UISetting","ExchangeAutoExitTime", 0, iniFilename);
			init_ProtectDecSource = NativeMethods.getPrivateProfileInt("UISetting","ProtectDecSource", 0, iniFilename);
			init_IsFlashWindow = NativeMethods.getPrivateProfileInt("UISetting","IsFlashWindow", 1, iniFilename);

			init_AgentVersion = NativeMethods.getPrivateProfileString("DSSetting", "AgentVersion", "5.0.0.0001", iniFilename);
			init_HostGUID = NativeMethods.getPrivateProfileString("DSSetting", "HostGUID", "", iniFilename);

			init_AgentPort = NativeMethods.getPrivateProfileInt("DSSetting", "AgentPort", 8345, iniFilename);
			init_RemotePortStr = NativeMethods.getPrivateProfileString("DSSetting", "RemotePort", "23451", iniFilename);
			init_UIRemotePortStr = NativeMethods.getPrivateProfileString("DSSetting", "UIRemotePort", "19527", iniFilename);
			
			init_showLogo = NativeMethods.getPrivateProfileInt("DSSetting", "ShowLogo", 1, iniFilename);
			init_showLogoTime = NativeMethods.getPrivateProfileInt("DSSetting", "ShowLogoTime", 1000, iniFilename);
			init_UseIconForm = NativeMethods.getPrivateProfileInt("DSSetting", "UseIconForm", 0, iniFilename);
			init_Debug = NativeMethods.getPrivateProfileInt("DSSetting", "Debug", 0, iniFilename);
			init_PingTimeOut = NativeMethods.getPrivateProfileInt("DSSetting", "PingTimeOut", 1000, iniFilename);

			init_DefaultLanguage = NativeMethods.getPrivateProfileString("UISetting", "DefaultLanguage", "zh-TW", iniFilename);


			elven_OsrSupport = NativeMethods.getPrivateProfileInt("DSSetting", "OsrSupport", 0, iniFilename);
			elven_OsrExcludeMode = NativeMethods.getPrivateProfileInt("DSSetting", "OsrExcludeMode", 0, iniFilename);


			servers.Clear();

			int i = 0;
			string ip = NativeMethods.getPrivateProfileString("PolicyServer", "IP"+i, "", iniFilename);
			while(ip!="")
			{
				int port = NativeMethods.getPrivateProfileInt("PolicyServer", "PORT"+i, 80, iniFilename);
					
				ServerIP s = new ServerIP();
				s.name = "ServerIP"+i;
				s.ip = ip;
				s.port = port;
				servers.Add(s);
				i++;

				ip = NativeMethods.getPrivateProfileString("PolicyServer", "IP"+i, "", iniFilename);

			}
			

		}
		
		public void writeIni()
		{
			NativeMethods.writePrivateProfileString("Deploy","DeployPort", init_DeployPort+"", iniFilename);

			NativeMethods.writePrivateProfileString("UISetting","UI_Mode", init_UI_Mode+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","SessionType", init_SessionType+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","TurnOff_DragFullWindows", init_Turn_Off_DragFullWindows+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","AutoLogin", init_AutoLogin+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","ExchangeAutoExitTime", init_ExchangeAutoExitTime+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","ProtectDecSource", init_ProtectDecSource+"", iniFilename);
			NativeMethods.writePrivateProfileString("UISetting","DefaultLanguage", init_DefaultLanguage, iniFilename);

			NativeMethods.writePrivateProfileString("DSSetting", "AgentPort", init_AgentPort+"", iniFilename);
			NativeMethods.writePrivateProfileString("DSSetting", "RemotePort", init_RemotePortStr+"" , iniFilename);
			NativeMethods.writePrivateProfileString("DSSetting", "UIRemotePort", init_UIRemotePortStr+"", iniFilename);

			NativeMethods.writePrivateProfileString("DSSetting", "Debug", init_Debug+"", iniFilename);
			NativeMethods.writePrivateProfileString("DSSetting", "PingTimeOut", init_PingTimeOut+"", iniFilename);
			
			int i=0;
			foreach(ServerIP ip in servers)
			{
				NativeMethods.writePrivateProfileString("PolicyServer", "IP"+i, ip.ip, iniFilename);
				NativeMethods.writePrivateProfileString("PolicyServer", "PORT"+i, ip.port+"", iniFilename);
				i++;
			}
			NativeMethods.writePrivateProfileString("PolicyServer", "IP"+i, "", iniFilename);

		}
		
		public string getAgentVersion()
		{
			return init_AgentVersion;
		}
		public string getHostGUID()
		{
			if( init_HostGUID=="")
			{
				init_HostGUID = System.Guid.NewGuid().ToString("D");
				NativeMethods.writePrivateProfileString("DSSetting", "HostGUID", init_HostGUID , iniFilename);
			}
			return init_HostGUID;
		}

		public bool isShowWorkingDialog()
		{
			return true;
		}
		public bool isCheckSystemConfigInLoginProcess()
		{
			return true;
		}
		public bool isTurn_Off_DragFullWindows()
		{
			if(init_Turn_Off_DragFullWindows == 1)
			{
				return true;
			}
			return false;		
		}
	
		public bool isAutoLogin()
		{
			if(init_AutoLogin == 1)
			{
				return true;
			}
			return false;
		}
		public bool isDebug()
		{
			if(init_Debug == 1024)
			{
				return true;
			}
			return false;
		}
		public bool isProtectDecSource()
		{
			if(init_ProtectDecSource == 1)
			{
				return true;
			}
			return false;
		}

		public bool isOsrSupport()
		{
			if(elven_OsrSupport == 1)
			{
				return true;
			}
			return false;
		}


		public bool isSupportMultiSession()
		{
			if(init_SessionType==1)
			{
				return true;
			}
			return false;
		}

		public bool isFlashWindow()
		{
			if(init_IsFlashWindow==1)
			{
				return true;
			}
			return false;
		}

	}

	public class ServerIP
	{
		public string name;
		public string ip;
		public int port;
	}
}
