using System;
using System.Diagnostics;
using System.Linq;
using DSClient.Tests;
using DSShared.com.lanmeno.dsclient.util;
using Xunit;

namespace DSShared.Tests
{
    public class DSUILauncherTests : IClassFixture<DLPServerFixture>
    {
        private readonly DLPServerFixture server;

        public DSUILauncherTests(DLPServerFixture server)
        {
            this.server = server;
        }

        // DSUI.exe is not in the copy: the start ends in the error that startDSUI's catch prints.
        [Fact]
        public void TheWaitEndsAsSoonAsTheServerAnswers()
        {
            Install install = new Install(server.Port);
            System.IO.File.Delete(System.IO.Path.Combine(install.Dir, "DSUI.exe"));
            string output;
            Stopwatch sw = Stopwatch.StartNew();
            Assert.Equal(0, install.Run("DSUILauncher.exe", out output, "-timeout", "30000"));
            Assert.True(sw.ElapsedMilliseconds < 15000, "took " + sw.ElapsedMilliseconds + " ms");
            lock (server.Calls)
                Assert.Contains(server.Calls, c => c.Contains("GetClientStubProtocolVersion"));
            Assert.Contains("startDSUI", output);
        }

        [Fact]
        public void WithoutAServerItWaitsTheTimeout()
        {
            Install install = new Install(Install.FreePort());
            System.IO.File.Delete(System.IO.Path.Combine(install.Dir, "DSUI.exe"));
            string output;
            Stopwatch sw = Stopwatch.StartNew();
            Assert.Equal(0, install.Run("DSUILauncher.exe", out output, "-timeout", "3000"));
            Assert.True(sw.ElapsedMilliseconds >= 3000, "took " + sw.ElapsedMilliseconds + " ms");
            Assert.Contains("startDSUI", output);
        }

        [Fact]
        public void HelpStartsNothing()
        {
            string output;
            Assert.Equal(1, new Install(Install.FreePort()).Run("DSUILauncher.exe", out output, "-help"));
            Assert.Contains("-workingDir", output);
            Assert.DoesNotContain("startDSUI", output);
        }
    }

    public class DSValidateCmdTests : IClassFixture<DLPServerFixture>
    {
        private readonly DLPServerFixture server;

        public DSValidateCmdTests(DLPServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TheServerTimeIsRecorded()
        {
            string output;
            Assert.Equal(0, new Install(server.Port).Run("DSValidateCmd.exe", out output));
            Assert.Contains("(127.0.0.1:" + server.Port + ")", output);
            lock (server.Calls)
                Assert.Contains(server.Calls, c => c.Contains("GetBelroVioEnv(1016)"));
            long recorded = new RegCtrl().queryCurrentTime();
            long now = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
            Assert.InRange(recorded, now - 120, now + 5);
        }

        [Fact]
        public void AServerThatDoesNotAnswerIsReported()
        {
            int port = Install.FreePort();
            string output;
            Assert.Equal(0, new Install(port).Run("DSValidateCmd.exe", out output));
            Assert.Contains("(127.0.0.1:" + port + ")", output);
            Assert.Contains("ConnectFailure", output);
        }

        [Fact]
        public void WithoutDSSettingIniNothingIsChecked()
        {
            string output;
            Assert.Equal(255, new Install(0).Run("DSValidateCmd.exe", out output));
            Assert.Contains("DSSetting.ini", output);
        }
    }
}
