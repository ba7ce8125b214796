using System;
using System.Collections.Generic;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.script
{
    /// <summary>
    /// A logon or logout script (.config\*Script*.do): one command a line, "CMD=program=arguments"
    /// (see ScriptCmd); empty lines and lines starting with "//" or ";" are skipped, as is a line
    /// that does not parse. The commands run in file order.
    /// </summary>
    public class ScriptFile
    {
        public List<ScriptCmd> cmdList = new List<ScriptCmd>();

        public void readFile(String filename)
        {
            cmdList.Clear();
            foreach (String raw in File.ReadAllLines(filename))
            {
                String line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//") || line.StartsWith(";"))
                    continue;
                ScriptCmd cmd = new ScriptCmd();
                if (cmd.parseFileString(line) != 0)
                {
                    Logger.getInstance().logMsg("[ScriptFile] skip line: " + line);
                    continue;
                }
                cmdList.Add(cmd);
            }
        }

        public void runScript()
        {
            foreach (ScriptCmd cmd in cmdList)
            {
                try
                {
                    cmd.expendEnvironment();
                    cmd.doCmd();
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }
            }
        }
    }
}
