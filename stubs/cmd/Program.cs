using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Cmd
{
    /// <summary>
    /// Plain stand-in for Windows' cmd.exe, for the one use the client makes of it: DSShared's
    /// RouteUtil (run by DSDeployService) changes the route table with "cmd.exe /c route add
    /// &lt;target&gt; mask &lt;mask&gt; &lt;gateway&gt;" and "cmd.exe /c route delete &lt;target&gt;". There is no Windows
    /// route table here: "route add" records the route as a line "target mask gateway" in
    /// routes.txt beside this program, "route delete" removes the target's lines. Exit 0, or 1 for
    /// any other command line.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/')), "routes.txt");
            FileStream stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // DSUI asks for several routes at once: holds routes.txt alone, waiting while another run holds it.
            while (true)
            {
                try
                {
                    stream.Lock(0, long.MaxValue);
                    break;
                }
                catch (IOException)
                {
                    Thread.Sleep(10);
                }
            }
            List<string> routes = new List<string>(new StreamReader(stream).ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            if (args.Length == 7 && args[0].ToLower() == "/c" && args[1] == "route" && args[2] == "add" && args[4] == "mask")
            {
                routes.Add(args[3] + " mask " + args[5] + " " + args[6]);
            }
            else if (args.Length == 4 && args[0].ToLower() == "/c" && args[1] == "route" && args[2] == "delete")
            {
                routes.RemoveAll(r => r.StartsWith(args[3] + " "));
            }
            else
            {
                return 1;
            }
            stream.SetLength(0);
            StreamWriter writer = new StreamWriter(stream);
            foreach (string route in routes)
            {
                writer.WriteLine(route);
            }
            writer.Close();
            Console.WriteLine("route " + args[2] + " " + args[3]);
            return 0;
        }
    }
}
