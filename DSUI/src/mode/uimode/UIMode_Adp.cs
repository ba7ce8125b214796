/*
 * Mode 5 takes the server address from the command line and writes it into the settings before
 * login. It always allows multiple sessions and builds its host ID from the machine name and MAC
 * address instead of the stored GUID.
 */
using System;
using System.Diagnostics;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.property;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     public class UIMode_Adp : UIMode
     {
          public const int MODE = 5;
          /// <summary>
          /// Cached for the life of the process. It is filled on the first getHostGUID call and
          /// reused by every instance, since it is static.
          /// </summary>
          private static String hostID = null;

          public override string getUIModeName()
          {
               return "Adp 模式";
          }

          public override string getHostGUID()
          {
               if (hostID == null)
               {
                    // For example, host name PC01 and MAC value M give "PC01_M".
                    hostID = GUtilCtrl.getInstance().getWindowsHostName() + "_" + GUtilCtrl.getInstance().getMACAddress();
               }

               return hostID;
          }

          public override int getUIMode()
          {
               return MODE;
          }

          public override bool isSupportMultiSession()
          {
               return true;
          }

          public override int handleCmdArgs(String[] args)
          {
               // Fewer than three arguments means the server IP and port at args[1] and args[2]
               // are missing. DSMessage is started with an error text and -1 stops the start-up.
               if (args.Length < 3)
               {
                    ProcessStartInfo procStInfo = new ProcessStartInfo(Global.DSMessageExe);
                    procStInfo.WorkingDirectory = Global.CurrentDirectory;
                    procStInfo.Arguments = "\"執行 ADP 模式的參數不對, 無法執行 DS-Client.\"";
                    Process.Start(procStInfo);
                    return -1;
               }

               // Past the length check, args[1] is the IP and args[2] the port. args[3] is not
               // read, and a server key is taken from args[4] only when five or more arguments are
               // passed.
               String serverIp = "";
               String serverPort = "0";
               String serverKey = null;
               if (args.Length > 1)
               {
                    serverIp = args[1];
               }

               if (args.Length > 2)
               {
                    serverPort = args[2];
               }

               if (args.Length > 4)
               {
                    serverKey = args[4];
               }

               // Without a key, the server list is replaced by a single entry named ServerIP0 and
               // the INI is rewritten. Convert.ToInt32 throws on a non-numeric port.
               if (serverKey == null)
               {
                    ServerIP serverIP = new ServerIP();
                    serverIP.name = "ServerIP" + 0;
                    serverIP.ip = serverIp;
                    serverIP.port = Convert.ToInt32(serverPort);

                    GUICtrl.getInstance().dsSettingCtrl.servers.Clear();
                    GUICtrl.getInstance().dsSettingCtrl.servers.Add(serverIP);

                    GUICtrl.getInstance().dsSettingCtrl.writeIni();
               }
               else
               {
                    // With a key, the IP, port and key go to update_Info_By_ProbeInfo instead of
                    // directly into the server list.
                    GUICtrl.getInstance().dsSettingCtrl.update_Info_By_ProbeInfo(serverIp, Convert.ToInt32(serverPort), serverKey);
               }

               return 0;
          }
     }
}
