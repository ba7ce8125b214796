// The management server's client alert rules (stand-in, see Program.cs): the three rule lines of
// the session data that GetUserSessionData hands out (Agent.cs), from data/alertrules.txt.
using System.IO;
using System.Text;

namespace DLPServer
{
    public partial class Program
    {
        /// <summary>
        /// The decrypt, delete and copy alert rules, one line each in data/alertrules.txt
        /// ("count;type,unit,duration,overTime;...": type 1 decrypt, 2 delete, 3 copy; unit M, H or
        /// D; at most overTime actions within duration); "0" (none) for a line it doesn't have.
        /// </summary>
        private string[] AlertRules()
        {
            string[] rules = { "0", "0", "0" };
            string file = Path.Combine(dataDir, "alertrules.txt");
            if (File.Exists(file))
            {
                int i = 0;
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    if (!line.StartsWith("#") && line.Trim().Length > 0 && i < 3)
                        rules[i++] = line.Trim();
                }
            }
            return rules;
        }
    }
}
