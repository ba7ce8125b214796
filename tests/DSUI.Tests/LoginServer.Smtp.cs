using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DSClient.Tests;

namespace DSUI.Tests
{
    /// <summary>A local SMTP server for the stand-in's mail.</summary>
    public partial class LoginServer
    {
        /// <summary>
        /// A local SMTP server (Debian's python3-aiosmtpd) on a free loopback port, keeping each
        /// mail as a file of the Maildir it returns; the stand-in's SMTP setting points at it.
        /// </summary>
        public Process StartSmtp(out string maildir)
        {
            int port = Install.FreePort();
            maildir = Path.Combine(StateTmp, "maildir-" + port);
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox \"" + maildir + "\"");
            psi.UseShellExecute = false;
            Process smtp = Process.Start(psi);
            Stopwatch sw = Stopwatch.StartNew();
            while (!listening(port) && sw.ElapsedMilliseconds < 20000)
                Thread.Sleep(100);
            SetData("smtp.txt", "Port", "" + port);
            return smtp;
        }

        private static bool listening(int port)
        {
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
