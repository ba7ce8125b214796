using System;

namespace DSAux
{
    /// <summary>
    /// DSAux.exe &lt;Command&gt; args...: runs the command's Run with the arguments after its name and
    /// exits with what it returns. An unknown or missing command prints the usage (-1); a command
    /// that fails with an exception prints it (-1).
    /// </summary>
    class Program
    {
        delegate int Command(string[] args);

        static readonly string[] Names = {
            "VDisk", "CheckLock", "CheckReady", "CleanGACs", "ClearPreviewHandler", "DSCleaner",
            "FVCDown", "WPS_DisableAllInOne", "ModifySecurityLevel"
        };

        static readonly Command[] Commands = {
            VDisk.Run, CheckLock.Run, CheckReady.Run, CleanGACs.Run, ClearPreviewHandler.Run, DSCleaner.Run,
            FVCDown.Run, WPS_DisableAllInOne.Run, ModifySecurityLevel.Run
        };

        [STAThread]
        static int Main(string[] args)
        {
            int index = (args.Length == 0) ? -1 : Array.IndexOf(Names, args[0]);
            if (index < 0)
            {
                Console.WriteLine("DSAux.exe <{0}> [args...]", string.Join("|", Names));
                return -1;
            }
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            try
            {
                return Commands[index](rest);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return -1;
            }
        }
    }
}
