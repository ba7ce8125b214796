/*
 * Overrides the client monitor broker to act on a Windows service. Restart and stop become custom
 * service control codes sent to the service. The monitored path list is written to an ini file in
 * the config folder, retrying while the file is locked. Setting the license writes the policy
 * license file and then restarts the service. Every failure is logged rather than rethrown.
 */
using System;
using System.Collections.Generic;

using DSShared.com.lanmeno.dsclient.util;
using System.IO;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading;

namespace DSShared.com.lanmeno.dsclient.broker
{
    public class EnableClientMonitorBroker : ClientMonitorBroker
    {
        public const string ClientMonitorServiceName = "DSCliMonitorSV";
        public const string iniName = "CliMonitorList.ini";

        /// <summary>
        /// Custom service control codes must lie between 128 and 255. The service decides what 150
        /// and 151 do.
        /// </summary>
        public const int CM_CMD_Restart = 150;
        public const int CM_CMD_Stop = 151;

        /// <summary>
        /// Sends the code to the service by name. If the service is missing or refuses the code,
        /// the exception is logged and the caller is not told.
        /// </summary>
        protected override void executeCommand(int cmd)
        {
            try
            {
                // 執行 clientmonitor.exe 的指令
                ServiceController sc = new ServiceController();
                sc.ServiceName = EnableClientMonitorBroker.ClientMonitorServiceName;
                sc.ExecuteCommand(cmd);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public override void restartClientMonitor()
        {
            this.executeCommand(EnableClientMonitorBroker.CM_CMD_Restart);
        }

        public override void stopClientMonitor()
        {
            this.executeCommand(EnableClientMonitorBroker.CM_CMD_Stop);
        }

        /// <summary>
        /// FileMode.Create truncates any existing list, and FileShare.None keeps other processes
        /// from reading the file while it is being written.
        /// </summary>
        public override void updateClientMonitorList(List<String> list)
        {
            try
            {
                string filename = GUtilCtrl.getInstance().getConfigPath(EnableClientMonitorBroker.iniName);
                FileStream fs = null;
                bool flag = true;
                int count = 0;
                // The file is tried up to 11 times, with a one-second sleep between tries. The
                // loop stops at the first success, or after the try that takes count from 10 to
                // 11.
                while (flag)
                {
                    try
                    {
                        fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
                    }
                    catch (Exception)
                    {
                    }
                    if (fs != null) break;
                    count ++;
                    if (count > 10)
                    {
                        // 因故無法開啟檔案!!
                        break;
                    }

                    if (flag)
                    {
                        Thread.Sleep(1000);
                    }
                }
                // If the file never opens, the method returns without writing. The old file is
                // left as it was, because Create was never applied.
                if (fs == null)
                {
                    return;
                }

                // 成功開啟檔案
                StreamWriter sw = new StreamWriter(fs);
                try
                {
                    foreach (string path in list)
                    {
                        // Paths that PathIsNetworkPath reports as network paths are left out, so
                        // only local paths reach the file.
                        if (!NativeMethods.PathIsNetworkPath(path))
                        {
                            sw.WriteLine(path);
                        }
                    }
                }
                finally
                {
                    sw.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// Overwrites plFile.licenseFilename with the default config path, which changes the
        /// caller's object, and then writes the file there.
        /// </summary>
        public override void setClientMonitorLicense(DSShared.com.lanmeno.dsclient.policy.PolicyLicenseFile plFile)
        {
            try
            {
                string plDefaultFilename = GUtilCtrl.getInstance().getConfigPath(Global.SessionPolicyFile);
                plFile.licenseFilename = plDefaultFilename;
                plFile.writeToFile();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

            // The restart is outside the try, so it runs even when writing the license file
            // failed.
            this.restartClientMonitor();
        }
    }
}
