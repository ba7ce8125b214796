// Stand-in for ClientIDGenerator.exe, the tool that DSUI's exchange mode (ExchangeMC.buildClientID)
// runs as `ClientIDGenerator.exe n "<file>"` to build a client ID file (".key"): the file's one
// line is this machine's free-viewer machine ID, the FreeViewerMID value the free viewer keeps
// under HKLM\SOFTWARE\BelroVio (or the 32-bit view's key), which SecuIDCtrl reads back as the key
// and MINOZA (FVClientID.HostId2ClientId) turns into the client ID a free-view file is made for.
// Without that value no file is written and it ends with 1 (DSUI then shows that the file could
// not be made).
using System;
using System.IO;
using Microsoft.Win32;

namespace ClientIDGenerator
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || args[0] != "n")
            {
                Console.Error.WriteLine("usage: ClientIDGenerator n <file>");
                return 2;
            }
            string mid = null;
            foreach (string key in new[] { "SOFTWARE\\BelroVio", "SOFTWARE\\Wow6432Node\\BelroVio" })
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (k != null && k.GetValue("FreeViewerMID") is string)
                    {
                        mid = (string)k.GetValue("FreeViewerMID");
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(mid))
            {
                Console.Error.WriteLine("no free-viewer machine ID (HKLM\\SOFTWARE\\BelroVio FreeViewerMID)");
                return 1;
            }
            File.WriteAllText(args[1], mid + "\r\n");
            return 0;
        }
    }
}
