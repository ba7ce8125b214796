using System;
using System.IO;
using System.IO.Compression;
using DSClient.Tests;
using Xunit;

namespace DSDeploy.Tests
{
    /// <summary>The management-server stand-in serving a data folder that the test fills.</summary>
    public class FSServer : DLPServerFixture
    {
        public readonly string Data;

        public FSServer(string data) : base(data)
        {
            Data = data;
        }

        public static FSServer Start()
        {
            string data = Path.Combine(Path.GetTempPath(), "dlpdata-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(data, "fs", "DLPClientConfig5"));
            return new FSServer(data);
        }
    }

    [Collection("deploy")]
    public class DSPatcherTests
    {
        [Fact]
        public void PdbUnpacksTheVersionsZipAndKeepsReplacedFiles()
        {
            using (FSServer server = FSServer.Start())
            {
                Install install = new Install(server.Port);
                string stdout;
                Assert.Equal(0, install.Run("DSPatcher.exe", out stdout, "--pdb"));
                Assert.Contains("Can not find the pdbs of the version (5.0.0.0001)", stdout);

                string pdbs = Path.Combine(server.Data, "fs", "DLPClientConfig5", "pdbs");
                Directory.CreateDirectory(pdbs);
                using (ZipArchive zip = ZipFile.Open(Path.Combine(pdbs, "5.0.0.0001.zip"), ZipArchiveMode.Create))
                {
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry("DSAgent.pdb").Open()))
                        w.Write("agent symbols");
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry("DSUI.pdb").Open()))
                        w.Write("ui symbols");
                }
                File.WriteAllText(Path.Combine(install.Dir, "DSAgent.pdb"), "old symbols");

                Assert.Equal(0, install.Run("DSPatcher.exe", out stdout, "--pdb"));
                Assert.Equal("agent symbols", File.ReadAllText(Path.Combine(install.Dir, "DSAgent.pdb")));
                Assert.Equal("old symbols", File.ReadAllText(Path.Combine(install.Dir, "DSAgent.pdb.patch.1")));
                Assert.Equal("ui symbols", File.ReadAllText(Path.Combine(install.Dir, "DSUI.pdb")));
            }
        }

        [Fact]
        public void AutoPatchesTheVersionsFolder()
        {
            using (FSServer server = FSServer.Start())
            {
                Install install = new Install(server.Port);
                string patch = Path.Combine(server.Data, "fs", "DLPClientConfig5", "patch", "5.0.0.0001");
                Directory.CreateDirectory(patch);
                File.WriteAllText(Path.Combine(patch, "readme.txt"), "patched");
                string stdout;
                Assert.Equal(0, install.Run("DSPatcher.exe", out stdout, "--auto"));
                Assert.Equal("patched", File.ReadAllText(Path.Combine(install.Dir, "readme.txt")));
                Assert.Equal(1, install.Run("DSPatcher.exe", out stdout));
            }
        }
    }
}
