/*
 * Command-line entry point that dispatches on its first argument to one action against a running
 * agent process and returns an exit code. Main first makes sure the default directories exist,
 * then matches the switch; every switch except -help and -waitForAgentStart first checks that a
 * session agent exists. The console action builds a remote channel from settings in the working
 * directory and calls the returned object, while the command actions hand text to a shared remote
 * helper. Exceptions are logged or printed instead of escaping, and the agent switches exit with 0
 * even when no agent is found.
 */
using System;
using System.Linq;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property;
using System.Runtime.Remoting;
using DSShared.com.lanmeno.dsclient.remote;
using System.Diagnostics;

namespace DSAgentUtil
{
    class Program
    {
        #region private function
        /// <summary>
        /// Expects exactly the switch plus a timeout count, as in "-waitForAgentStart 30". The
        /// count is parsed and passed with the current directory to the shared helper, whose return
        /// code becomes the process exit code. A wrong argument count, or a count that
        /// Convert.ToInt32 cannot parse, is logged with all arguments and gives 1.
        /// </summary>
        static int waitForAgentStart(string[] args)
        {
            if (args.Length != 2)
            {
                string msg = string.Join(", ", args);
                Logger.getInstance().logMsg("[DSAgentUtil.exe] waitForAgentStart - the args.Length != 2.(args:" + msg + ")");
                return 1;
            }

            try
            {
                int timeoutCount = Convert.ToInt32(args[1]);
                int ret = DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.waitForAgentStart(Environment.CurrentDirectory, timeoutCount);
                string msg = string.Join(", ", args);
                Logger.getInstance().logMsg("[DSAgentUtil.exe] waitForAgentStart - (args:" + msg + "), (retCode:" + ret + ")");
                return ret;
            }
            catch (Exception e)
            {
                string msg = string.Join(", ", args);
                Logger.getInstance().logMsg("[DSAgentUtil.exe] waitForAgentStart - exception.(args:" + msg + ")");
                Logger.getInstance().logException(e);

                return 1;
            }
        }

        /// <summary>
        /// Returns null if creating the remote channel reports a non-zero status. Otherwise it
        /// returns the remote object fetched with the same settings instance.
        /// </summary>
        static DSAgentInterface getDSAgentRemoteObject()
        {
            DSSettingCtrl ctrl = new DSSettingCtrl(Global.getWorkingDirFile(""));

            if (DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.createRemoteChannel(ctrl) != 0)
            {
                return null;
            }
            return DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.getRemoteObj(ctrl);
        }

        /// <summary>
        /// Errors here are only written to the console, not to the log as in agent_agentCmd.
        /// </summary>
        static void agent_openConsole()
        {
            try
            {
                DSAgentInterface iface = getDSAgentRemoteObject();
                iface.ts_openConsole();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Passes the working-directory path and the command text to the shared helper. Any
        /// exception is both printed and logged together with the command.
        /// </summary>
        static void agent_agentCmd(string cmd)
        {
            try
            {
                DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.ts_command(Global.getWorkingDirFile(""), cmd);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);

                Logger.getInstance().logMsg("[DSAgentUtil.exe] agent_agentCmd - exception.(cmd:" + cmd + ")");
                Logger.getInstance().logException(e);
            }
        }
        #endregion

        #region main function
        static int Main(string[] args)
        {
            Global.checkAndMakeDefaultDirectory();

            // With no arguments there is nothing to dispatch on, so this is logged and the process
            // exits with 1.
            if (args.Length == 0)
            {
                Logger.getInstance().logMsg("[DSAgentUtil.exe] no args.(length=0)");
                return 1;
            }

            // Printing usage still exits with 1, the same code as an error.
            if (args[0] == "-help")
            {
                System.Console.WriteLine("example: DSAgentUtil.exe [command]");
                System.Console.WriteLine("");
                System.Console.WriteLine("[command]");
                System.Console.WriteLine("  -waitForAgentStart: for ADP, wait for agent started.");
                System.Console.WriteLine("  -openConsole");
                System.Console.WriteLine("  -agentCmd [command]");
                System.Console.WriteLine("    (agentCmd example:) -agentCmd debug DSTSTool");
                System.Console.WriteLine("    (agentCmd example:) -agentCmd debug AnyDesk");
                System.Console.WriteLine("    (agentCmd example:) -agentCmd debug TeamViewer");
                System.Console.WriteLine("  -vaultExplorer");
                return 1;
            }

            if (args[0] == "-waitForAgentStart")
            {
                return waitForAgentStart(args);
            }
            else if (args[0] == "-openConsole")
            {
                // A missing agent is reported on the console only, and the exit code stays 0.
                if (!Global.checkHaveSessionDSAgent())
                {
                    System.Console.WriteLine("[Error] cannot find the DSAgent.exe.");
                    return 0;
                }

                agent_openConsole();
                return 0;
            }
            else if (args[0] == "-agentCmd")
            {
                if (!Global.checkHaveSessionDSAgent())
                {
                    System.Console.WriteLine("[Error] cannot find the DSAgent.exe.");
                    return 0;
                }

                if (args.Length < 2)
                {
                    System.Console.WriteLine("[Error] not input the agentCmd.");
                    return 0;
                }

                // Rejoins every argument after the switch with single spaces, so "-agentCmd debug
                // X" yields "debug X". Original quoting and spacing inside arguments are lost.
                string cmd = null;
                for (int i = 1; i < args.Length; i++)
                {
                    if (cmd == null)
                    {
                        cmd = args[i];
                    }
                    else
                    {
                        cmd = cmd + " " + args[i];
                    }
                }

                agent_agentCmd(cmd);
                return 0;
            }
            else if (args[0] == "-vaultExplorer")
            {
                if (!Global.checkHaveSessionDSAgent())
                {
                    System.Console.WriteLine("[Error] cannot find the DSAgent.exe.");

                    // Besides the console error, starts the message executable from the current
                    // directory with a fixed notice. The process is not waited on.
                    ProcessStartInfo psi = new ProcessStartInfo(Global.DSMessageExe);
                    psi.WorkingDirectory = Global.CurrentDirectory;
                    psi.Arguments = "Msg \"尚未登入 D-Security, 無法啟動 VaultExplorer.\"";
                    Process.Start(psi);

                    return 0;
                }
                // Opening the vault explorer is just this fixed agent command sent through
                // agent_agentCmd.
                agent_agentCmd("vault start vexplorer");
                return 0;
            }
            else 
            {
                // Unrecognised switches are logged with the full argument list and exit with 1.
                string msg = string.Join(", ", args);
                Logger.getInstance().logMsg("[DSAgentUtil.exe] not support cmd.(args:" + msg + ")");
                return 1;
            }
        }
        #endregion
    }
}
