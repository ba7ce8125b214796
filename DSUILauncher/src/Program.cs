/*
 * Starts DSUI.exe once one of the configured servers answers a protocol-version request, or once a
 * timeout passes, unless a matching DSUI process is already running in this user session. Main
 * first sets defaults from the working directory and ConfigList.ini. Command-line arguments then
 * override them, and servers are polled only when the settings list at least one. The static
 * fields IsLog, WorkingDirectory and WaitTimeout are shared by every step, so argument parsing
 * must run before polling and launching.
 */
using System;
using System.Diagnostics;
using System.Threading;

using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;

/* example: DSUILauncher.exe [command]
 * 
 * [command]
 * -log:
 *    log to file.
 * -timeout [time ms]:
 *    set the timeout.
 * -workingDir [working directory]:
 *    set the working directory.
 */
namespace DSUILauncher
{
    class Program {
        public static bool IsLog = false;
        public static string WorkingDirectory = null;
        /// <summary>
        /// Timeout in milliseconds: 60000 is 60 s. Main replaces it with the ConfigList value, and
        /// a -timeout argument replaces that in turn.
        /// </summary>
        public static long WaitTimeout = 60000;
        /// <summary>
        /// True only for a process named DSUI in the same session as this launcher that also passes
        /// Global.checkCysatoFileVersionInfo, so a DSUI in another session does not stop this
        /// launch.
        /// </summary>
        static bool hasDSUI() {
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName("DSUI");
            for (int i = 0, len = processes.Length; i < len; i ++) {
                Process fsui = processes[i];
                if (fsui.SessionId == currentProcess.SessionId && Global.checkCysatoFileVersionInfo(fsui)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when the protocol-version POST completes without throwing and -1 on any
        /// exception; the response content itself is not inspected.
        /// </summary>
        static int tryToConnectDLP(string ip, int port, string webPath) {
            if (IsLog == true)
                Logger.getInstance().logMsg("[DSUILauncher] (tryToConnectDLP) try to connect to ({0}:{1}) ({2}) ...", ip, port, webPath);
            try {
                GetClientStubProtocolVersionAPI api = new GetClientStubProtocolVersionAPI(ip, port, webPath);
                api.doPost();
                return 0;
            } catch (Exception e) {
                if (IsLog == true) {
                    Logger.getInstance().logMsg("[DSUILauncher] (tryToConnectDLP) IsAliveAPI failed.(" + e.Message + ")");
                    Logger.getInstance().logException(e);
                }
                return -1;
            }
        }
        /// <summary>
        /// Each pass reloads DSSettingCtrl, so settings changed between passes are used, and
        /// returns 0 on the first server that answers. After every failed server, elapsed time and
        /// DSUI presence are checked again, so a pass can stop partway through the list.
        /// </summary>
        static int tryDLPServerWithTimeout(long timeout) {
            DateTime startTime = DateTime.Now;
            // ts starts near zero, so the loop runs at least once for any positive timeout; with a
            // timeout of 0 or less it never runs and -1 is returned.
            TimeSpan ts = DateTime.Now - startTime;
            if (IsLog == true)
                Logger.getInstance().logMsg("[DSUILauncher] (tryDLPServerWithTimeout) startTime: {0}, timeout: {1} ms", startTime.ToString(), timeout);
            while (ts.TotalMilliseconds < timeout && hasDSUI() == false) {
                DSSettingCtrl settingCtrl = new DSSettingCtrl(Global.getWorkingDirFile(""));
                ClientStub.HttpProtocolStr = settingCtrl.init_Protocol;
                string webPath = settingCtrl.getWebPath();

                int numOfServers = settingCtrl.servers.Count;
                for (int i = 0; i < numOfServers; i ++) {
                    ServerIP server = (ServerIP)settingCtrl.servers[i];
                    if (tryToConnectDLP(server.ip, server.port, webPath) == 0) {
                        if (IsLog == true)
                            Logger.getInstance().logMsg("[DUILauncher] (tryDLPServerWithTimeout) connected to ({0}:{1}) ({2}).", server.ip, server.port, webPath);
                        return 0;
                    }
                    ts = DateTime.Now - startTime;
                    if (ts.TotalMilliseconds > timeout || hasDSUI() == true) {
                        if (IsLog == true)
                            Logger.getInstance().logMsg("[DUILauncher] (tryDLPServerWithTimeout) timeout or DSUI.exe exist. (ts: {0} ms)", ts.TotalMilliseconds);
                        return -1;
                    }
                }// end for servers

                // A one-second pause between full passes avoids a busy loop. The total wait can
                // exceed the timeout by the length of one connection attempt, because elapsed time
                // is checked only after each attempt.
                Thread.Sleep(1000);
                ts = DateTime.Now - startTime;
            }// end while()
            
            if (IsLog == true)
                Logger.getInstance().logMsg("[DUILauncher] (tryDLPServerWithTimeout) timeout or DSUI.exe exist. (ts: {0} ms)", ts.TotalMilliseconds);
            return -1;
        }

        static void startDSUI() {
            if (IsLog == true)
                Logger.getInstance().logMsg("[DUILauncher] (startDSUI) WorkingDirectory:({0}) ...", WorkingDirectory);

            try {
                // DSUI.exe is the one in the working directory (Mono looks a bare name up in the
                // current directory, not in WorkingDirectory as Windows' shell does).
                ProcessStartInfo startInfo = new ProcessStartInfo(System.IO.Path.Combine(WorkingDirectory, "DSUI.exe"));
                startInfo.WorkingDirectory = WorkingDirectory;
                startInfo.Arguments = "";
                System.Diagnostics.Process.Start(startInfo);
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                if (IsLog == true) {
                    Logger.getInstance().logMsg("[DSUILauncher] (startDSUI) start DSUI.exe failed.(" + e.Message + ")");
                    Logger.getInstance().logException(e);
                }
            }
        }

        /// <summary>
        /// -help is recognised only as the first argument and makes Main exit with 1. Other unknown
        /// tokens are skipped. -timeout and -workingDir consume the following argument; for
        /// example, "-log -timeout 5000" sets IsLog and WaitTimeout to 5000.
        /// </summary>
        public static int  handleArgs(string[] args) {
            if (args[0] == "-help") {
                Console.WriteLine("example: DSUILauncher.exe [command]");
                Console.WriteLine();
                Console.WriteLine("[command]");
                Console.WriteLine(" -log: log to file.");
                Console.WriteLine(" -timeout [time ms]: set the timeout.");
                Console.WriteLine(" -workingDir [working directory]: set the working directory.");
                return -1;
            } else {
                for (int i = 0; i < args.Length; i ++) {
                    string token = args[i];
                    if (token == "-log") {
                        IsLog = true;
                    } else if (token == "-timeout") {
                        i ++;
                        WaitTimeout = Convert.ToInt32(args[i]);
                    } else if (token == "-workingDir") {
                        i ++;
                        WorkingDirectory = args[i];
                    }
                }
            }
            return 0;
        }

        static int Main(string[] args) {
            // create working directory.
            Global.checkAndMakeDefaultDirectory();
            
            // This sets only where DSUI.exe is started. The settings files are still located
            // through Global.getWorkingDirFile.
            WorkingDirectory = Global.CurrentDirectory;

            ConfigListCtrl configListCtrl = ConfigListCtrl.createInstance(Global.getWorkingConfigDirFile("ConfigList.ini"));
            WaitTimeout = configListCtrl.DSUILauncherTimeout;

            // Arguments are parsed after the config is read, so -timeout overrides the configured
            // timeout.
            if (args.Length != 0) {
                if (handleArgs(args) != 0)
                    return 1;
            }
            
            DSSettingCtrl settingCtrl = new DSSettingCtrl(Global.getWorkingDirFile(""));
            // With no servers configured, polling is skipped and DSUI is launched at once.
            if (settingCtrl.servers.Count != 0) {
                ClientStub.HttpProtocolStr = settingCtrl.init_Protocol;
                tryDLPServerWithTimeout(WaitTimeout);
            }
            
            // The poll result is ignored: DSUI starts after a connection or a timeout alike, but
            // not if a DSUI appeared in the meantime.
            if (hasDSUI() == false) {
                startDSUI();
            }
            
            // Returns 0 even when the launch failed, because startDSUI catches its exceptions and
            // only prints and logs them.
            return 0;
        }
    }
}
