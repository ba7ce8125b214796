/*
 * Console entry point that finds the installed D-Security settings path and asks the running
 * DSAgent to write a dump file. It then checks that the file exists and opens the folder that
 * holds it. All state passes through the CmdCtrl singleton: the settings path is found first, then
 * the optional output path is taken from the single argument, then the command is sent. The
 * settings path must be set before the send, because the command is addressed with it. Most
 * outcomes print a message and wait for Enter before exiting.
 */
using System;
using DSDumpCmd.com.lanmeno.debug.dump;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSDumpCmd
{
    class Program
    {


           /// <summary>
           /// Waits for Enter so the console window stays open long enough to read the result
           /// before the process ends.
           /// </summary>
           static void exitMsg()
           {

               Console.WriteLine("");
               Console.WriteLine("請按 \"Enter\" 鍵後結束 DSDumpCmd ...");
               Console.ReadLine();

           }

           static void Main(string[] args)
           {
               //自動建立所有資料夾
               Global.checkAndMakeDefaultDirectory();
               CmdCtrl.getInstance().autoCheckDSSettingPath();

               // A null path means no settings file was found, and sending the dump command needs
               // that path, so the program stops here.
               if (CmdCtrl.getInstance().dsSettingPath == null)
               {

                   Console.WriteLine("無法找到所安裝的 D-Security 路徑.");
                   exitMsg();
                   return;
                   
               }

               Console.WriteLine("找到的 D-Security 設定檔: " + CmdCtrl.getInstance().dsSettingPath);
               Console.WriteLine("");



               //取得參數
               if (args != null && args.Length != 0)
               {

                   // Exactly one argument becomes the output path. With no arguments
                   // output_filename stays null, so the agent is sent a bare "dump".
                   if (args.Length == 1)
                   {

                       CmdCtrl.getInstance().output_filename = args[0];

                   }
                   else
                   {

                       Console.WriteLine("無法執行 DSDumpCmd.exe 的指令參數!");
                       Console.WriteLine("");
                       Console.WriteLine("DSDumpCmd.exe 用法如下: ");
                       Console.WriteLine("DSDumpCmd.exe [output-file-full-path]");


                       exitMsg();

                       return;
                   

                   }

               }


               try
               {

                   // Returns the agent's status code. Codes other than 0, -1 and -2 match no case
                   // below, so the program ends without a message or a pause.
                   int r = CmdCtrl.getInstance().sendCmdToDSAgent();

                   switch (r)
                   {

                       case 0: // success

                           // With no argument, the default dump name is formatted here from the
                           // current time, at this call rather than at the send.
                           string fullpath = CmdCtrl.getInstance().getOutputFilename();
                           FileInfo fi = new FileInfo(fullpath);
                           if (!fi.Exists)
                           {

                               Console.WriteLine("錯誤: 無法找到所產生的傾印檔("+fullpath+"), 請確認路徑是否存在.");
                               exitMsg();
                               return;

                           }


                           Console.WriteLine("完成: 已經將 D-Security 偵測資訊傾印至: " + fullpath);

                           //開啟檔案路徑
                           System.Diagnostics.Process.Start(fi.Directory.FullName);

                           exitMsg();

                           break;

                       case -1: // no process


                           Console.WriteLine("錯誤: 尚未啟動 D-Security, 請確認是否已經啟動 D-Security. (DSAgent.exe 不存在)");
                           exitMsg();

                           break;

                       case -2: // can't connect

                           Console.WriteLine("錯誤: 無法建立連結至 DSAgent, 請確認目前的 DSSetting.ini 是否正確.");
                           exitMsg();

                           break;


                   }


               }
               catch (Exception e)
               {


                   // Exceptions from the send, the file check or opening the folder all land here;
                   // the stack trace is printed too.
                   Console.WriteLine("錯誤: 執行時發生錯誤(Exception:"+e.Message);
                   Console.WriteLine(e.StackTrace);

                   exitMsg();

                   

               }

           }


    }
}
