using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MINOZA;
using Xunit;

namespace LorviTo.Tests
{
    /// <summary>
    /// The programs the extension and the agent start: DSAux's commands, DSRestore and VDiskMgr,
    /// from the copy of out/ as README starts them.
    /// </summary>
    public class ProgramsTests : IDisposable
    {
        private readonly Machine m = new Machine();

        public void Dispose()
        {
            m.Dispose();
        }

        private string VaultFile(string name)
        {
            return Path.Combine(m.Install.Dir, name);
        }

        [Fact]
        public void VDiskCreatesMountsAndDeletesTheListedDisk()
        {
            string dsv = Path.Combine(m.Work, "DSVault.dsv");
            m.Install.AddSetting("[Disks]\nR=" + dsv);
            string o;

            Assert.Equal(0, m.Mono(out o, "DSAux.exe", "VDisk", "Create", dsv, "R", "2"));
            Assert.Equal(2 * 1024 * 1024, new FileInfo(dsv).Length);
            Assert.Equal(new string[] { "R=" + dsv }, File.ReadAllLines(VaultFile("vault/mounts.ini")));
            Assert.Equal(new string[] { "DSVault R:" }, File.ReadAllLines(VaultFile("Windows/System32/instances.txt")));

            Assert.Equal(0, m.Mono(out o, "DSAux.exe", "VDisk", "Delete", dsv, "R"));
            Assert.False(File.Exists(dsv));

            // MountAll mounts what [Disks] lists
            File.WriteAllBytes(dsv, new byte[1024]);
            File.Delete(VaultFile("vault/mounts.ini"));
            Assert.Equal(0, m.Mono(out o, "DSAux.exe", "VDisk", "MountAll"));
            Assert.Equal(new string[] { "R=" + dsv }, File.ReadAllLines(VaultFile("vault/mounts.ini")));

            // Mono lists no drive letters, so DSAux never sees R: mounted: UnmountAll ends on its
            // "not mounted" error.
            Assert.Equal(255, m.Mono(out o, "DSAux.exe", "VDisk", "UnmountAll"));
            Assert.Contains("UnmountDisk R fail!! disk does not exists.", o);
        }

        [Fact]
        public void AuxCommands()
        {
            string o;
            string id = "0123456789abcdef0123456789abcdef";
            // free-view count: 0 of 2 opens used, one more, then none left; the exit code is
            // (count << 16) + max, of which the system keeps the low byte
            Assert.Equal(2, m.Mono(out o, "DSAux.exe", "FVCDown", id, "0", "2"));
            Assert.Contains("FVCDown returns : 00010002", o);
            m.Mono(out o, "DSAux.exe", "FVCDown", id, "0", "2");
            Assert.Contains("FVCDown returns : 00020002", o);
            Assert.Equal(255, m.Mono(out o, "DSAux.exe", "FVCDown", id, "0", "2"));
            Assert.Equal(2, m.Mono(out o, "DSAux.exe", "FVCDown", id, "-100", "-100"));
            Assert.Equal(255, m.Mono(out o, "DSAux.exe", "FVCDown", "ffffffffffffffffffffffffffffffff", "-100", "-100"));

            // no such window on this desktop
            Assert.Equal(2, m.Mono(out o, "DSAux.exe", "CheckReady", "1", "Notepad\\Edit"));

            // a new file gets encrypted with the key and its level in the token's top byte
            string f = m.File("new.txt", "");
            Assert.Equal(0, m.Mono(out o, "DSAux.exe", "ModifySecurityLevel", f, Machine.Key, "3"));
            Assert.Equal(3, FileFormat.GetHeaderEx(f).TokenId >> 24);
            Assert.Equal(Machine.Key, FileFormat.GetHeaderEx(f).PrivateKey);

            Assert.Equal(255, m.Mono(out o, "DSAux.exe", "NoSuchCommand"));
            Assert.Contains("DSAux.exe <VDisk|CheckLock|CheckReady|", o);
        }

        [Fact]
        public void CheckLockAnswersForAHeldFile()
        {
            string f = m.File("held.txt", "x");
            using (FileStream held = new FileStream(f, FileMode.Open))
            {
                Assert.Equal(0, Answer("CheckLock", f));
            }
            Assert.Equal(255, Answer("CheckLock", f + ".missing"));
        }

        /// <summary>Runs a DSAux command that ends in a message box, and closes the box.</summary>
        private int Answer(params string[] args)
        {
            string[] all = new string[args.Length + 1];
            all[0] = Path.Combine(m.Install.Dir, "DSAux.exe");
            Array.Copy(args, 0, all, 1, args.Length);
            using (Process p = m.Run("mono", all))
            {
                string box = Machine.WaitWindow("Check Lock");
                Assert.NotNull(box);
                while (!p.WaitForExit(500))
                    Machine.Xdotool("key", "--window", box, "Return");
                return p.ExitCode;
            }
        }

        [Fact]
        public void RestoreCopiesTheChosenVersionBack()
        {
            string f = m.File("report.txt", "current");
            Directory.CreateDirectory(Path.Combine(m.Work, ".wnjbk"));
            File.WriteAllText(Path.Combine(m.Work, ".wnjbk", "report.txt.wnjbak"), "newest copy");
            File.WriteAllText(Path.Combine(m.Work, ".wnjbk", "report.txt.wnjbak.1"), "older copy");

            using (Process p = m.Run("mono", Path.Combine(m.Install.Dir, "DSRestore.exe"), Machine.Win(f)))
            {
                string window = Machine.WaitWindow("report.txt");
                Assert.NotNull(window);
                Thread.Sleep(1000);
                // the newest is listed first; the second is chosen
                Machine.Xdotool("key", "--window", window, "Down", "Return");
                Assert.True(p.WaitForExit(30000));
            }
            Assert.Equal("older copy", File.ReadAllText(f));

            string o;
            Assert.Equal(0, m.Mono(out o, "DSRestore.exe"));
            Assert.Equal("", o);
        }

        [Fact]
        public void VDiskMgrCreatesADiskOnAFreeLetter()
        {
            string old = Path.Combine(m.Work, "old.dsv"), created = Path.Combine(m.Work, "new.dsv");
            File.WriteAllBytes(old, new byte[1024]);
            m.Install.AddSetting("[Disks]\nA:=" + old);
            string ini = Path.Combine(m.Install.Dir, "DSSetting.ini");

            using (Process p = m.Run("mono", Path.Combine(m.Install.Dir, "VDiskMgr.exe")))
            {
                string main = Machine.WaitWindow("VDisk Manager");
                Assert.NotNull(main);
                Thread.Sleep(1500);
                Machine.Xdotool("key", "--window", main, "alt+c");
                string form = Machine.WaitWindow("VDiskForm");
                Assert.NotNull(form);
                Thread.Sleep(1500);
                // path, then size 3 MB; the drive offered first is B: (A: is taken); then Create
                Machine.Xdotool("type", "--window", form, created);
                Machine.Xdotool("key", "--window", form, "Tab", "Tab", "ctrl+a");
                Machine.Xdotool("type", "--window", form, "3");
                Machine.Xdotool("key", "--window", form, "Tab", "Tab", "Return");
                Assert.True(Machine.Eventually(() => File.ReadAllText(ini).Contains("B:=" + created)), File.ReadAllText(ini));
                Assert.Equal(3 * 1024 * 1024, new FileInfo(created).Length);
                Assert.Contains("A:=" + old, File.ReadAllText(ini));

                // the list holds the disks of the file, the first selected: Delete removes A:
                // (with no window manager the keyboard focus goes back to the window by hand)
                Thread.Sleep(1500);
                Machine.Xdotool("windowfocus", main);
                Thread.Sleep(500);
                Machine.Xdotool("key", "--window", main, "alt+d");
                Assert.True(Machine.Eventually(() => !File.Exists(old) && !File.ReadAllText(ini).Contains("A:=")), File.ReadAllText(ini));
                p.Kill();
            }
        }
    }
}
