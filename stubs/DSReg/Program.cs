// Stand-in for the product's DSReg.exe, which is not in this project: "DSReg.exe import <file>"
// imports a registry file (.reg: "[HKEY_...\key]" lines, then "name"="text", "name"=dword:hex,
// @= for the default value, "name"=- to delete) into the registry; under Mono, Mono's own
// registry. Exit 0 done, 1 wrong arguments, 2 failed.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace DSReg
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !args[0].Equals("import", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: DSReg.exe import <file.reg>");
                return 1;
            }
            try
            {
                RegistryKey key = null;
                foreach (string raw in File.ReadAllLines(args[1], Encoding.Default))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        if (key != null)
                            key.Close();
                        key = OpenKey(line.Substring(1, line.Length - 2));
                    }
                    else if (key != null && (line.StartsWith("\"") || line.StartsWith("@=")))
                    {
                        int eq = line.StartsWith("@=") ? 1 : line.IndexOf("\"=") + 1;
                        string name = line.StartsWith("@=") ? "" : Unquote(line.Substring(0, eq));
                        string value = line.Substring(eq + 1);
                        if (value == "-")
                            key.DeleteValue(name, false);
                        else if (value.StartsWith("dword:"))
                            key.SetValue(name, unchecked((int)Convert.ToUInt32(value.Substring(6), 16)), RegistryValueKind.DWord);
                        else
                            key.SetValue(name, Unquote(value));
                    }
                }
                if (key != null)
                    key.Close();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }

        private static RegistryKey OpenKey(string path)
        {
            int p = path.IndexOf('\\');
            string hive = p < 0 ? path : path.Substring(0, p);
            string sub = p < 0 ? "" : path.Substring(p + 1);
            RegistryKey root;
            switch (hive.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
                case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
                case "HKEY_USERS": root = Registry.Users; break;
                default: throw new Exception("Unknown registry hive: " + hive);
            }
            return root.CreateSubKey(sub);
        }

        private static string Unquote(string s)
        {
            if (s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\""))
                s = s.Substring(1, s.Length - 2);
            return s.Replace("\\\\", "\\").Replace("\\\"", "\"");
        }
    }
}
