using System;
using System.Diagnostics;
using System.IO;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployService.com.lanmeno.deploy.script
{
    /// <summary>
    /// Runs the administrator's logon and logout scripts (.config\LogonScript_Admin.do,
    /// LogoutScript_Admin.do) from the service. A script has one command a line, as the user's
    /// scripts that DSUI runs: "CALL=program=args" runs the program and waits for it,
    /// "START=program=args" starts it; environment variables (%NAME%) are expanded.
    /// </summary>
    public class ScriptMgr
    {
        public const String ScriptCmd_Call = "CALL";
        public const String ScriptCmd_Start = "START";

        public void doLogonScript()
        {
            runScript(Global.getWorkingConfigDirFile(Global.DSLogonScript_Admin));
        }

        public void doLogoutScript()
        {
            runScript(Global.getWorkingConfigDirFile(Global.DSLogoutScript_Admin));
        }

        protected void runScript(String filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    return;
                }
                foreach (String line in File.ReadAllLines(filename))
                {
                    // cmd=program=args
                    String[] parts = line.Split(new char[] { '=' }, 3);
                    if (parts.Length < 2)
                    {
                        continue;
                    }
                    String cmd = parts[0].Trim().ToUpper();
                    String program = Environment.ExpandEnvironmentVariables(parts[1]);
                    String args = parts.Length > 2 ? Environment.ExpandEnvironmentVariables(parts[2]) : "";
                    if (cmd != ScriptCmd_Call && cmd != ScriptCmd_Start)
                    {
                        continue;
                    }
                    try
                    {
                        Logger.getInstance().logMsg("[ScriptMgr] " + cmd + ": (" + program + "), args(" + args + ")");
                        ProcessStartInfo info = new ProcessStartInfo(program, args);
                        info.UseShellExecute = false;
                        info.CreateNoWindow = true;
                        Process proc = Process.Start(info);
                        if (cmd == ScriptCmd_Call)
                        {
                            proc.WaitForExit();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().logException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }
    }
}
