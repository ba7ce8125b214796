/*
 * Checks the link to each server listed in DSSetting.ini by posting one GetBelroVioEnvAPI request
 * per server and logging the elapsed time, then sets the local clock to the server time from each
 * successful reply. The global ClientStub owner and protocol are set before the loop, so every
 * request uses them.
 */
using System;
using DSShared.com.lanmeno.dsclient.util;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub;
using DSValidateCmd.com.lanmeno.dsvalidate.validate.data;
using DSShared.com.lanmeno.dsclient.property;
using ClientStub_CSharp;

namespace DSValidateCmd.com.lanmeno.dsvalidate.validate
{
    public class Validate_2_DLP_Server : Validate
    {
        public String webPath = "/DLP/servlet/SecurityFSSafeServlet";

        /// <summary>
        /// Returns -1 only when the ini file is missing; it returns 0 when no servers are set or
        /// when every connection fails.
        /// </summary>
        public int validate()
        {
            CmdCtrl.getInstance().output("==== Validate_2_DLP_Server ====");
            CmdCtrl.getInstance().output("開始驗証與 D-Security Server 的連結:");

            //讀取 DSSetting.ini
            String dsSettingIniFile = Global.getWorkingDirFile(Global.DSSettingIniFile);
            if (!File.Exists(dsSettingIniFile))
            {
                CmdCtrl.getInstance().output("[錯誤] 找不到 DSSetting.ini ({0}), 無法做 D-Security Server 的驗証.", dsSettingIniFile);
                return -1;
            }

           // This is a static assignment, so it affects every later ClientStub use in the process.
           ClientStub.clientStubOwner = new ValidateClientStubOwner();

            DSSettingCtrl dsSettingCtrl = new DSSettingCtrl(Global.getWorkingDirFile(""));
          
            if (dsSettingCtrl.servers == null || dsSettingCtrl.servers.Count == 0)
            {
                CmdCtrl.getInstance().output("尚未設定連結任何 D-Security Server.");
                return 0;
            }

            webPath = dsSettingCtrl.getWebPath();
            ClientStub.HttpProtocolStr = dsSettingCtrl.init_Protocol;

            foreach (ServerIP serverIP in dsSettingCtrl.servers)
            {

                // Entries without an IP are skipped with no log line.
                if (serverIP.ip == null || serverIP.ip.Length == 0)
                {
                    continue;
                }

                CmdCtrl.getInstance().output("嘗試連結 D-Security Server (http://{0}:{1}{2})...", serverIP.ip, serverIP.port, webPath);

                DateTime beginDate = DateTime.Now;

                try
                {

                    GetBelroVioEnvAPI api = new GetBelroVioEnvAPI(serverIP.ip, serverIP.port, webPath);
                    api.doPost();

                    // This is wall-clock time, so a begin of 10:00:00.000 and an end of
                    // 10:00:00.250 logs 250 ms.
                    TimeSpan inter = DateTime.Now - beginDate;

                    CmdCtrl.getInstance().output("[成功] 已連結至 D-Security Server ({0}:{1}), 所花費時間為 {2} ms.", serverIP.ip, serverIP.port, inter.TotalMilliseconds);

                    RegCtrl regCtrl = new RegCtrl();

                    // With several reachable servers, the last one to succeed sets the clock. If
                    // this call throws, the catch below logs it as a connection error.
                    regCtrl.setCurrentTime(GUtilCtrl.getInstance().convertToCLongTime(api.serverTime));

                    CmdCtrl.getInstance().output("[成功] 同步 Client 時間成 Server 時間:{0}", api.serverTime.ToString());

                }
                catch (Exception ex)
                {

                    TimeSpan inter = DateTime.Now - beginDate;

                    CmdCtrl.getInstance().output("[錯誤] 連結 D-Security Server ({0}:{1}) 時, 發生非預期錯誤. (所花費時間為 {2} ms)", serverIP.ip, serverIP.port, inter.TotalMilliseconds);
                    // The loop continues with the next server.
                    CmdCtrl.getInstance().writeException(ex);
                }

            }
            return 0;
        }
    }
}
