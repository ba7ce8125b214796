namespace DSCorExt
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class NestDebugger : ConsoleDebugger
    {
        public ConsoleDebugger[] SubDebuggers { get; protected set; }

        public NestDebugger(string cmd, string description, string usage) : base(cmd, description, usage)
        {
        }

        protected string AppendComandAndDescription(string cmd, string description, char c)
        {
            // Pads cmd to 20 and description to 58 characters; longer text stays as is. "Run"
            // becomes "Run" plus 17 fill characters.
            return string.Format("{0} {1}", cmd.PadRight(20, c), description.PadRight(0x3a, c));
        }

        public override void Run(Queue<string> args)
        {
            // With no arguments, prints a header, an '=' rule, and every sub-command.
            if (args.Count == 0)
            {
                AgentUtil.WriteConsole(ConsoleColor.Green, this.AppendComandAndDescription("Command", "Description", ' '), new object[0]);
                AgentUtil.WriteConsole(ConsoleColor.Green, this.AppendComandAndDescription("", "", '='), new object[0]);
                foreach (ConsoleDebugger debugger in this.SubDebuggers)
                {
                    AgentUtil.WriteConsole(ConsoleColor.Green, this.AppendComandAndDescription(debugger.Cmd, debugger.Description, ' '), new object[0]);
                }
            }
            else
            {
                // Takes the first argument as the name; the rest of the queue goes to the
                // sub-command. Matching is case-sensitive and the first match wins.
                string name = args.Dequeue();
                foreach (ConsoleDebugger debugger in this.SubDebuggers)
                {
                    if (name != debugger.Cmd)
                    {
                        continue;
                    }
                    try
                    {
                        debugger.Run(args);
                    }
                    catch (Exception exception)
                    {
                        // A failing sub-command is reported in red and not rethrown.
                        AgentUtil.WriteConsole(ConsoleColor.Red, "\n{0}\n{1}", new object[] { exception.Message, exception.StackTrace });
                    }
                    return;
                }
                // Reached only when no sub-command matched.
                AgentUtil.WriteConsole(ConsoleColor.Red, "unsupported cmd '{0}'", new object[] { name });
            }
        }
    }
}
