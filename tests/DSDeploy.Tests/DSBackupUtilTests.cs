using System;
using System.IO;
using System.Windows.Forms;
using DSBackupUtil.com.lanmeno.deploy.backup;
using DSBackupUtil.com.lanmeno.deploy.backup.form;
using DSDeployShared.com.lanmeno.dsdeploy.backup;
using DSDeployShared.com.lanmeno.dsdeploy.backup.ftp;
using DSShared.com.lanmeno.dsclient.property.config;
using FluentFTP;
using Xunit;

namespace DSDeploy.Tests
{
    [Collection("deploy")]
    public class DSBackupUtilTests
    {
        private static bool WaitWithEvents(Func<bool> done)
        {
            return Hosts.WaitFor(() => { Application.DoEvents(); return done(); }, 30);
        }

        // One backup of the file as BackupMgr makes it: a new connection each time, and one more
        // try when the check answers -2 ("maybe retry": the FTP server's reply timed out).
        private static int checkBackup(BackupFtpCtrl backup, string doc)
        {
            int ret = -2;
            for (int i = 0; i < 2 && ret == -2; i++)
                using (FtpClient client = backup.connectFtpClient())
                    ret = new FtpFile_Meta(backup, doc).checkBackup(client);
            return ret;
        }

        [Fact]
        public void BrowsesConnectsDownloadsAndSavesTheIni()
        {
            using (FtpHost ftp = new FtpHost())
            {
                string dir = Path.Combine(Path.GetTempPath(), "backuputil-" + Path.GetRandomFileName());
                Directory.CreateDirectory(dir);
                string doc = Path.Combine(dir, "plan.txt");

                // Two versions of a file on the server, stored zipped and encrypted by the backup code.
                BackupFtpCtrl backup = new BackupFtpCtrl();
                backup.ftpPort = ftp.Port;
                backup.ftpUser = FtpHost.User;
                backup.ftpPassword = FtpHost.Password;
                backup.ftpRoot = "/backup";
                backup.BackupPlainText = backup.EnableMetaZip = backup.EnableMetaCrypto = true;
                backup.VersionSize = 5;
                File.WriteAllText(doc, "first plan");
                Assert.Equal(1, checkBackup(backup, doc));
                File.WriteAllText(doc, "second plan");
                File.SetLastWriteTime(doc, DateTime.Now.AddMinutes(1));
                Assert.Equal(1, checkBackup(backup, doc));

                string ini = Path.Combine(dir, "BackupServer.ini");
                File.WriteAllText(ini, ftp.BackupServerIni("VersionSize=4\n").Replace("FtpPassword=" + FtpHost.Password, "FtpPassword=wrong"));
                BackupServerCtrl.reloadInstance(ini);
                GUICtrl.getInstance().initGUICtrl();
                Form1 form = GUICtrl.getInstance().createMainForm();
                form.Show();
                Assert.Equal(4, form.propertySetting.VersionSize);

                DataModel model = DataModel.getInstance();
                model.connect();
                Assert.True(WaitWithEvents(() => form.outputUI.Text.Contains("Error:")));
                Assert.Null(model.ftpClient);

                model.bsIni.FtpPassword = FtpHost.Password;
                model.afterBackupServerIniUpdate();
                model.connect();
                Assert.True(WaitWithEvents(() => model.ftpClient != null && form.ftpTree.Nodes.Count == 1));

                bool found = false;
                FtpFileSystemInfo current = model.gotoFtpPath("/backup/repo" + doc.ToLower(), ref found);
                Assert.True(found);
                FtpFileSystemInfo older = model.gotoFtpPath("/backup/meta" + doc.ToLower() + "/file.1", ref found);
                Assert.True(found);
                string outDir = Path.Combine(dir, "out");
                Directory.CreateDirectory(outDir);
                GUICtrl.getInstance().downloadCtrl.downloadFtpFile(current, outDir);
                GUICtrl.getInstance().downloadCtrl.downloadFtpFile(older, outDir);
                Assert.Equal("second plan", File.ReadAllText(Path.Combine(outDir, "plan.txt")));
                Assert.Equal("first plan", File.ReadAllText(Path.Combine(outDir, "plan.txt.1")));

                string plain = Path.Combine(dir, "plain.ini");
                string encrypted = Path.Combine(dir, "encrypted.ini");
                model.saveBackupServerIni(plain, false);
                model.saveBackupServerIni(encrypted, true);
                Assert.Equal("(Text)", File.ReadAllLines(plain)[0]);
                Assert.Equal("(Encode)", File.ReadAllLines(encrypted)[0]);
                Assert.DoesNotContain(FtpHost.Password, File.ReadAllText(encrypted));
                Assert.Equal(ftp.Port, BackupServerCtrl.reloadInstance(encrypted).FtpPort);
                model.disconnect();
                form.Close();
            }
        }
    }
}
