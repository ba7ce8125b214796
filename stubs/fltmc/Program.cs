using System;
using System.IO;

namespace Fltmc
{
    /// <summary>
    /// Plain stand-in for Windows' fltmc.exe (the filter manager's control program), which can't
    /// be had here: "fltmc attach &lt;filter&gt; &lt;volume&gt;" records the attachment as a line
    /// "filter volume" in instances.txt beside this program; there is no filter driver to attach.
    /// Exit 0, or 1 for any other command line.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "attach")
                return 1;
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/')), "instances.txt"), args[1] + " " + args[2] + Environment.NewLine);
            Console.WriteLine("Attached {0} to {1}", args[1], args[2]);
            return 0;
        }
    }
}
