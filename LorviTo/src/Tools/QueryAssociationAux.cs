using System;
using System.IO;
using Microsoft.Win32;

namespace LorviTo.Tools
{
    /// <summary>
    /// The program a file type opens with, from its registered open verb
    /// (HKCR\.ext -&gt; class -&gt; shell\open\command).
    /// </summary>
    public class QueryAssociationAux
    {
        /// <summary>
        /// The open command line of the file's type, or null when it has none.
        /// </summary>
        internal static string GetOpenCommand(string filename)
        {
            string ext = Path.GetExtension(filename);
            if (ext.Length == 0)
                return null;
            string className = RegistryAux.GetValue(Registry.ClassesRoot, ext, "") as string;
            string verbKey = ((className == null || className.Length == 0) ? ext : className) + @"\shell\open\command";
            return RegistryAux.GetValue(Registry.ClassesRoot, verbKey, "") as string;
        }

        /// <summary>
        /// Splits an open command into the program and its arguments with %1 set to the file.
        /// </summary>
        internal static string GetProgram(string command, out string args, string filename)
        {
            command = Environment.ExpandEnvironmentVariables(command.Trim());
            string program;
            if (command.StartsWith("\""))
            {
                int end = command.IndexOf('"', 1);
                program = command.Substring(1, end - 1);
                args = command.Substring(end + 1).Trim();
            }
            else
            {
                int space = command.IndexOf(' ');
                program = (space < 0) ? command : command.Substring(0, space);
                args = (space < 0) ? "" : command.Substring(space + 1).Trim();
            }
            args = args.Contains("%1") ? args.Replace("%1", filename) : (args + " \"" + filename + "\"").Trim();
            return program;
        }

        /// <summary>
        /// The file name of the program (e.g. "winword.exe"), or null when the type has no open
        /// verb.
        /// </summary>
        public static string GetAssociateAppName(string filename)
        {
            try
            {
                string command = GetOpenCommand(filename);
                if (command == null || command.Length == 0)
                    return null;
                string args;
                return Path.GetFileName(GetProgram(command, out args, filename));
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return null;
            }
        }
    }

    /// <summary>
    /// Starts the program of the file's open verb with the file; false when the type has none or
    /// the start fails, and the caller then opens it otherwise.
    /// </summary>
    public class ProcessLauncher
    {
        public static bool Launch(string filename)
        {
            try
            {
                string command = QueryAssociationAux.GetOpenCommand(filename);
                if (command == null || command.Length == 0)
                    return false;
                string args;
                string program = QueryAssociationAux.GetProgram(command, out args, filename);
                System.Diagnostics.Process.Start(program, args);
                return true;
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return false;
            }
        }
    }
}
