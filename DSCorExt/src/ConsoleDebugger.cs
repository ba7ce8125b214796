namespace DSCorExt
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A debug console command of DSCorExt. By itself it hands its words, joined with its own
    /// name, to Commander.ProcessCmd and shows the answer.
    /// </summary>
    internal class ConsoleDebugger
    {
        public string Cmd { get; protected set; }
        public string Description { get; protected set; }
        public string Usage { get; protected set; }

        public ConsoleDebugger(string cmd, string description, string usage)
        {
            this.Cmd = cmd;
            this.Description = description;
            this.Usage = usage;
        }

        public virtual void Run(Queue<string> args)
        {
            if (args.Count == 0)
            {
                AgentUtil.WriteConsole(ConsoleColor.Green, "usage: {0}", new object[] { this.Usage });
                return;
            }
            StringBuilder result = new StringBuilder();
            string cmd = this.Cmd + "|" + string.Join("|", args.ToArray());
            int ret = Commander.ProcessCmd(cmd, result);
            AgentUtil.WriteConsole(ret == Commander.Ret_OK ? ConsoleColor.Green : ConsoleColor.Red, "({0}) {1}", new object[] { ret, result.ToString() });
        }
    }

    /// <summary>
    /// Console output of DSCorExt, in the agent's debug console.
    /// </summary>
    internal static class AgentUtil
    {
        private static object consoleLock = new object();

        public static void WriteConsole(ConsoleColor color, string format, object[] args)
        {
            lock (consoleLock)
            {
                ConsoleColor old = Console.ForegroundColor;
                Console.ForegroundColor = color;
                Console.WriteLine(format, args);
                Console.ForegroundColor = old;
            }
        }
    }
}
