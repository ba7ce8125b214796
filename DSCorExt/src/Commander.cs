namespace DSCorExt
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// DSCorExt's entry: the commands the agent hands on (DSCoreCommand, from the hooked
    /// processes' DSCore) and its debug console ("corext ..."). A command is its words separated
    /// by '|': "redirect|&lt;pid&gt;|&lt;file&gt;" answers the path of a decrypted copy of a
    /// protected file for that process (the file itself when it isn't protected).
    /// </summary>
    public static class Commander
    {
        public const int Ret_OK = 0;
        public const int Ret_Error = -1;
        public const int Ret_Unsupported = -2;

        private static Dictionary<int, DSRedirectFiles> redirects = new Dictionary<int, DSRedirectFiles>();

        /// <summary>0 with the answer in result; -2 for an unknown command, -1 when it failed.</summary>
        public static int ProcessCmd(string cmd, StringBuilder result)
        {
            string[] words = cmd.Split('|');
            try
            {
                switch (words[0])
                {
                    case "redirect":
                        if (words.Length != 3)
                        {
                            result.Append("usage: redirect|<pid>|<file>");
                            return Ret_Error;
                        }
                        result.Append(getRedirectFiles(Convert.ToInt32(words[1])).GetRedirectName(words[2]));
                        return Ret_OK;
                    default:
                        result.Append("unsupported cmd '" + words[0] + "'");
                        return Ret_Unsupported;
                }
            }
            catch (Exception e)
            {
                result.Append(e.Message);
                return Ret_Error;
            }
        }

        /// <summary>Runs a debug console line ("redirect &lt;pid&gt; &lt;file&gt;"; an empty one lists the commands).</summary>
        public static void DebugCmd(string cmd)
        {
            Queue<string> args = new Queue<string>(cmd.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            new CommanderDebugger().Run(args);
        }

        private static DSRedirectFiles getRedirectFiles(int pid)
        {
            lock (redirects)
            {
                DSRedirectFiles r;
                if (!redirects.TryGetValue(pid, out r))
                {
                    r = new DSRedirectFiles(pid);
                    redirects[pid] = r;
                }
                return r;
            }
        }
    }

    /// <summary>
    /// The debug console's command tree: each of Commander's commands as a sub-command.
    /// </summary>
    internal class CommanderDebugger : NestDebugger
    {
        public CommanderDebugger()
            : base("corext", "DSCorExt", "corext <command>")
        {
            this.SubDebuggers = new ConsoleDebugger[] {
                new DelegateDebugger("redirect", "decrypted copy of a protected file for a process", "redirect <pid> <file>"),
            };
        }
    }
}
