using System;
using System.Collections.Generic;
using System.IO;

namespace VeraCrypt
{
    /// <summary>
    /// Plain stand-in for VeraCrypt (VeraCrypt.exe and veracrypt-format.exe, built as one program),
    /// which can't be had here, with the command lines DSAux uses:
    ///   /create "file" ... /size &lt;n&gt;M      makes the volume file (n MB, no file system in it)
    ///   /v "file" /l &lt;letter&gt; ...            mounts it: records "letter=file" in mounts.ini beside
    ///                                      this program
    ///   /d &lt;letter&gt; ...                      dismounts: removes the record
    /// The password and the other options are taken as given. Exit 0 on success, 1 on failure
    /// (no such volume file, the letter taken or not mounted).
    /// </summary>
    class Program
    {
        static string Arg(string[] args, string name)
        {
            int i = Array.IndexOf(args, name);
            return (i >= 0 && i + 1 < args.Length) ? args[i + 1] : null;
        }

        static string MountsFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/')), "mounts.ini"); }
        }

        static Dictionary<string, string> LoadMounts()
        {
            Dictionary<string, string> mounts = new Dictionary<string, string>();
            if (File.Exists(MountsFile))
            {
                foreach (string line in File.ReadAllLines(MountsFile))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        mounts[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
            return mounts;
        }

        static void SaveMounts(Dictionary<string, string> mounts)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> m in mounts)
                lines.Add(m.Key + "=" + m.Value);
            File.WriteAllLines(MountsFile, lines.ToArray());
        }

        static int Main(string[] args)
        {
            string create = Arg(args, "/create");
            if (create != null)
            {
                string size = Arg(args, "/size");
                if (size == null || !size.EndsWith("M"))
                    return 1;
                using (FileStream fs = new FileStream(create, FileMode.Create))
                    fs.SetLength(Convert.ToInt64(size.TrimEnd('M')) * 1024 * 1024);
                Console.WriteLine("Created {0} ({1})", create, size);
                return 0;
            }

            Dictionary<string, string> mounts = LoadMounts();
            string volume = Arg(args, "/v");
            if (volume != null)
            {
                string letter = Arg(args, "/l");
                if (letter == null || !File.Exists(volume) || mounts.ContainsKey(letter.ToUpper()))
                    return 1;
                mounts[letter.ToUpper()] = volume;
                SaveMounts(mounts);
                Console.WriteLine("Mounted {0} as {1}:", volume, letter.ToUpper());
                return 0;
            }

            string dismount = Arg(args, "/d");
            if (dismount != null)
            {
                if (!mounts.Remove(dismount.ToUpper()))
                    return 1;
                SaveMounts(mounts);
                Console.WriteLine("Dismounted {0}:", dismount.ToUpper());
                return 0;
            }
            return 1;
        }
    }
}
