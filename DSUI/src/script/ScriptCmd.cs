using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.script
{
    public class ScriptCmd
    {
        public const String ScriptCmd_Call = "CALL";
        public const String ScriptCmd_Start = "START";

        public String cmd;
        public String processName;
        public String args;

        public ScriptCmd()
        {
        }

        public int parseFileString(String str)
        {
            int i1 = str.IndexOf('=');
            if (i1 == -1)
                return -1;
            cmd = str.Substring(0, i1);

            int i2 = i1 + 1;
            i1 = str.IndexOf('=', i2);
            if (i1 == -1)
                return -1;
            processName = str.Substring(i2, i1-i2);


            i2 = i1 + 1;
            if (i2 >= str.Length)
            {
                args = "";
            }
            else
            {
                args = str.Substring(i2);
            }

            return 0;
        }

        public int expendEnvironment()
        {
            processName=DSEnv.expandEnvironmentVariables(processName);
            args = DSEnv.expandEnvironmentVariables(args);
            return 0;
        }

        public int doCmd()
        {
            if (cmd.ToUpper() == ScriptCmd_Call)
                return doCallCmd();
            else if (cmd.ToUpper() == ScriptCmd_Start)
            {
                doStartCmd();
                return 0;
            }
            else
                return -1;
        }

        protected int doCallCmd()
        {
            try
            {
                Process proc = null;
                if (args == null || args.Length == 0)
                {
                    Logger.getInstance().logDebug("ScriptCmd",
                        "Call: (" + processName + ")");
                    proc = Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = processName,
                        UseShellExecute = true,
                        CreateNoWindow = true
                    });
                }
                else
                {
                    Logger.getInstance().logDebug("ScriptCmd",
                        "Call: (" + processName + "), args(" + args + ")");
                    proc = Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = processName,
                        Arguments = args,
                        UseShellExecute = true,
                        CreateNoWindow = true
                    });
                }
                proc.WaitForExit();
                return proc.ExitCode; 
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        protected void doStartCmd()
        {
            try
            {
                if (args == null || args.Length == 0)
                {
                    Logger.getInstance().logDebug("ScriptCmd",
                        "Start: (" + processName + ")");
                    Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = processName,
                        UseShellExecute = true,
                        CreateNoWindow = true
                    });
                }
                else
                {
                    Logger.getInstance().logDebug("ScriptCmd",
                        "Start: (" + processName + "), args(" + args + ")");
                    Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = processName,
                        Arguments = args,
                        UseShellExecute = true,
                        CreateNoWindow = true
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }
    }

    //--------------------------------------------------

    public class ScriptMgr
    {

        public ScriptMgr()
        {
        }

        public void doLogonScript()
        {
            try
            {
                String filename = Global.getWorkingConfigDirFile(Global.DSLogonScript);
                if (File.Exists(filename))
                {
                    ScriptFile sf = new ScriptFile();
                    sf.readFile(filename);
                    sf.runScript();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void doLogoutScript()
        {
            try
            {
                String filename = Global.getWorkingConfigDirFile(Global.DSLogoutScript);
                if (File.Exists(filename))
                {
                    ScriptFile sf = new ScriptFile();
                    sf.readFile(filename);
                    sf.runScript();
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void expendScriptFileToTmp(String fixRegFilename, String tmpRegFilename)
        {
            FileStream fisFile =
                new FileStream(fixRegFilename, FileMode.Open, FileAccess.Read);
            StreamReader sreaFile = new StreamReader(fisFile);

            if (File.Exists(tmpRegFilename))
                File.Delete(tmpRegFilename);

            FileStream wisFile =
                new FileStream(tmpRegFilename, FileMode.Create, FileAccess.Write);

            StreamWriter swriFile = new StreamWriter(wisFile);

            try
            {
                //write file
                String str = sreaFile.ReadLine();
                while (str != null)
                {
                    String str0 = DSEnv.expandEnvironmentVariables(str);
                    swriFile.WriteLine(str0);
                    str = sreaFile.ReadLine();
                }
            }
            finally
            {
                try
                {
                    sreaFile.Close();
                    fisFile.Close();
                }
                catch (Exception) { }
                try
                {
                    swriFile.Flush();
                    swriFile.Close();
                    wisFile.Close();
                }
                catch (Exception) { }
            }
        }
    }

    //--------------------------------------------------

    public class ScriptPrint
    {
        private Process proc;

        public ScriptPrint(Process p)
        {
            proc = p;
        }

        public void start()
        {
            Thread t1 = new Thread(new ThreadStart(run));
            t1.Start();
        }

        public void run()
        {
            try
            {
                String t = String.Format("{0}/{1}", proc.ProcessName, proc.Id);
                while (!proc.StandardOutput.EndOfStream)
                {
                    String line = proc.StandardOutput.ReadLine();
                    Logger.getInstance().logDebug(t, line);
                }
                Logger.getInstance().logDebug(t, "ScriptPrint end.");
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }
    }

}
