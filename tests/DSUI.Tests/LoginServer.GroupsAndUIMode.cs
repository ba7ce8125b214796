using System;
using System.IO;
using System.Linq;

namespace DSUI.Tests
{
    /// <summary>The server's groups, and the UI mode it hands an account.</summary>
    public partial class LoginServer
    {
        /// <summary>A group of the server (groups.txt: id|name|members|reviewers) while the returned object lives.</summary>
        public IDisposable AddGroup(string line)
        {
            string file = Path.Combine(DataDir, "groups.txt");
            string[] before = File.ReadAllLines(file);
            File.AppendAllText(file, line + "\n");
            return new Restore(() => File.WriteAllLines(file, before));
        }

        private class Restore : IDisposable
        {
            private readonly Action action;

            public Restore(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action();
            }
        }

        /// <summary>The UI mode the server hands the account at its next login (users.txt, last field).</summary>
        public void SetUIMode(string account, int mode)
        {
            string file = Path.Combine(DataDir, "users.txt");
            File.WriteAllLines(file, File.ReadAllLines(file).Select(l =>
            {
                string[] f = l.Split('|');
                if (f.Length != 6 || f[0] != account)
                    return l;
                f[5] = "" + mode;
                return string.Join("|", f);
            }).ToArray());
        }
    }
}
