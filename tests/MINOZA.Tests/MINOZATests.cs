using System;
using System.IO;
using DSClient.Tests;
using MINOZA;
using MINOZA.FileFormats.LFS;
using MINOZA.Headers;
using Xunit;

namespace MINOZA.Tests
{
    public class MINOZATests : IDisposable
    {
        private const string KEY = "abcdefghijklmnopqrstuvwxyz123456";
        private const string OTHER_KEY = "ZYXWVUTSRQPONMLKJIHGFEDCBA654321";
        // MINOZAEncDec5's first argument, the literal its Program checks.
        private const string ARG0 = "ji9lanmeno";

        private readonly string mDir;

        public MINOZATests()
        {
            mDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        private string MakeFile(string name, int size)
        {
            byte[] data = new byte[size];
            new Random(size).NextBytes(data);
            string path = Path.Combine(mDir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        // Returns "<exit code>:<output>"; -1 shows as 255.
        private static string EncDec(params string[] args)
        {
            string output;
            int rc = ProgramRunner.Run("MINOZAEncDec5.exe", out output, args);
            return rc + ":" + output;
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(4095)]
        [InlineData(4096)]
        [InlineData(4097)]
        [InlineData(1000003)]
        public void FileRoundTripsThroughTheDefaultFormat(int size)
        {
            string plain = MakeFile("plain.bin", size);
            string secured = plain + ".enc";
            string back = plain + ".dec";

            Assert.True(FileFormat.EncryptFileEx(KEY, plain, secured, 0x03000010));
            Assert.Same(FileFormat.Default, FileFormat.GetFileFormatEx(secured));
            Assert.Equal(0x03000010, FileFormat.GetHeaderEx(secured).TokenId);
            Assert.True(FileFormat.DecryptFileEx(KEY, secured, back));

            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(back));
            Assert.False(FileFormat.IsSecuFileEx(plain));
            Assert.False(FileFormat.DecryptFileEx(KEY, plain, back + "2"));
        }

        [Fact]
        public void WrongKeyIsRefusedAndWritesNothing()
        {
            string plain = MakeFile("plain.bin", 5000);
            string secured = plain + ".enc";
            FileFormat.EncryptFileEx(KEY, plain, secured);

            Assert.Throws<MINOZAWarning>(() => FileFormat.DecryptFileEx(OTHER_KEY, secured, plain + ".dec"));
            Assert.False(File.Exists(plain + ".dec"));
            Assert.False(File.Exists(plain + ".dec.mztmp"));
            Assert.Throws<MINOZAWarning>(() => FileFormat.EncryptFileEx("short", plain, secured));
        }

        // The FreeViewer's files carry the default key: only a caller that allows it opens them.
        [Fact]
        public void DefaultKeyOpensOnlyWhenAllowed()
        {
            string plain = MakeFile("plain.bin", 3000);
            string secured = plain + ".enc";
            FileFormat.EncryptFileEx(FileFormat.DEFAULT_PRIVATE_KEY, plain, secured);

            Assert.Throws<MINOZAWarning>(() => FileFormat.DecryptFileEx(KEY, secured, plain + ".dec", false));
            Assert.True(FileFormat.DecryptFileEx(KEY, secured, plain + ".dec", true));
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));
        }

        // The LFS header was rewritten in place with its size left as it was, so a larger payload
        // no longer parsed.
        [Fact]
        public void LfsHeaderRewriteWithLargerPayloadStillParses()
        {
            string plain = MakeFile("plain.bin", 10000);
            string secured = plain + ".lfs";
            LFSTool.EncryptFile(KEY, plain, secured);

            FreeViewHeader fv = new FreeViewHeader();
            fv.MaxOpenTimes = 7;
            LFSTool.SetSecuFileHeader(secured, fv);

            DTCustomFileHeader read = LFSTool.GetSecuFileHeader(secured);
            Assert.Equal(DT_PAYLOAD_TYPE.FREEVIEW, read.GetPayloadType());
            Assert.Equal(fv.GetBytes(), read.GetBytes());
            LFSTool.DecryptFile(KEY, secured, plain + ".dec");
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));
        }

        // Rewriting the payload, the roles and the watermark keeps the data readable.
        [Fact]
        public void HeaderPayloadAndWatermarkRewritesKeepTheData()
        {
            string plain = MakeFile("plain.bin", 70000);
            string secured = plain + ".enc";
            FileFormat.EncryptFileEx(KEY, plain, secured, 5, "0123456789abcdef0123456789abcdef");

            DTFileHeader header = FileFormat.GetHeaderEx(secured);
            header.ACEs = new DS_ACE[] { new DS_ACE { RoleID = -1 }, new DS_ACE { RoleID = 9, Permissions = 0x4000 } };
            FileFormat.Default.SetHeader(secured, header);
            DS55HeaderW ds55 = new DS55HeaderW();
            ds55.ACLEntries = header.ACEs;
            ds55.EndTime = new DateTime(2030, 12, 31);
            FileFormat.WJFS5.SetCustomPayload(secured, ds55);
            FileFormat.WJFS5.SetWatermark(secured, new WaterMarkHeader { FontName = "Arial", Text = "A\nB", Angle = 45 });

            header = FileFormat.GetHeaderEx(secured);
            Assert.Equal("0123456789abcdef0123456789abcdef", header.ArchiveId);
            Assert.Equal(2, header.RoleIdCounts);
            Assert.Equal(9, header.ACEs[1].RoleID);
            DS55Header payload = (DS55Header)header.Payload;
            Assert.Equal(DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56, header.PayloadType);
            Assert.Equal(0x4000, payload.ACLEntries[1].Permissions);
            Assert.Equal(new DateTime(2030, 12, 31), payload.EndTime);
            Assert.Equal("A\nB", FileFormat.WJFS5.GetWatermark(secured).Text);

            FileFormat.DecryptFileEx(KEY, secured, plain + ".dec");
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));
        }

        // DSBatchTool's ShiftSeal3 job: the data is re-encrypted under method 3, in place.
        [Fact]
        public void ChangeAlgorithmReencryptsInPlace()
        {
            string plain = MakeFile("plain.bin", 50000);
            string secured = plain + ".enc";
            FileFormat.EncryptFileEx(KEY, plain, secured, 12);
            byte[] before = File.ReadAllBytes(secured);

            FileFormat.ChangeAlgorithmEx(0, 3, secured);

            Assert.Equal(3, FileFormat.GetHeaderEx(secured).AlgorithmReserve);
            Assert.Equal(12, FileFormat.GetHeaderEx(secured).TokenId);
            Assert.NotEqual(before, File.ReadAllBytes(secured));
            FileFormat.DecryptFileEx(KEY, secured, secured);
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(secured));
        }

        // DSUI's FreeView job (FVTool): a FreeView 3 file with the limits and the client version.
        [Fact]
        public void FreeViewFileCarriesItsLimits()
        {
            string plain = MakeFile("plain.bin", 2000);
            string fv = plain + ".fv";
            FVTool.MakeFreeViewFile(plain, fv, KEY, null, "00-11-22-33-44-55", "pw", 3,
                new DateTime(2024, 1, 1), new DateTime(2030, 1, 1), 0x200, "5.6.7.8");

            FreeViewHeader3 header = (FreeViewHeader3)FileFormat.WJFS5.GetCustomPayload(fv);
            Assert.False(header.CheckClientID);
            Assert.Equal("pw", header.OpenPasswd);
            Assert.Equal(3, header.MaxOpenTimes);
            Assert.Equal(0x200, header.ACL);
            Assert.Equal(new DateTime(2030, 1, 1), header.EndTime);
            Assert.Equal(8, header.BuildVersion);
        }

        [Fact]
        public void ZipperPacksFolders()
        {
            string src = Path.Combine(mDir, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "sub", "a.txt"), "alpha");
            string single = MakeFile("b.bin", 100);
            string dsz = Path.Combine(mDir, "out.dsz");

            new Zipper(dsz, null).Zip(new string[] { src, single });
            System.IO.Compression.ZipFile.ExtractToDirectory(dsz, Path.Combine(mDir, "x"));

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(mDir, "x", "src", "sub", "a.txt")));
            Assert.Equal(File.ReadAllBytes(single), File.ReadAllBytes(Path.Combine(mDir, "x", "b.bin")));
        }

        [Fact]
        public void LfsToolNewThenOpenPrintsTheData()
        {
            string file = Path.Combine(mDir, "test.lfs");
            string output;

            Assert.Equal(0, ProgramRunner.Run("MINOZA.exe", out output, "new", file));
            Assert.Equal(0, ProgramRunner.Run("MINOZA.exe", out output, "open", file));
            Assert.StartsWith("65 6C 76 65 6E 5F 74 65 73 74", output);
        }

        [Fact]
        public void EncDecEncryptsChecksAndDecrypts()
        {
            string file = MakeFile("doc.bin", 9000);
            byte[] original = File.ReadAllBytes(file);

            Assert.Equal("0:0", EncDec(ARG0, "issecufile", file));
            Assert.Equal("0:", EncDec(ARG0, "encrypt", file, KEY, "44", "3|4", "false"));
            Assert.Equal("0:1", EncDec(ARG0, "issecufile", file));
            Assert.Equal("0:1", EncDec(ARG0, "issecufile", "44", "4|3", file));
            Assert.Equal("0:3", EncDec(ARG0, "issecufile", "44", "4", file));
            Assert.StartsWith("255:", EncDec(ARG0, "decrypt", file, OTHER_KEY, "false"));
            Assert.Equal("0:", EncDec(ARG0, "decrypt", file, KEY, "false"));
            Assert.Equal(original, File.ReadAllBytes(file));
        }

        // An old (LFS) file is converted to the default format, under the same key.
        [Fact]
        public void EncDecConvertsAnOldFormatFile()
        {
            string file = MakeFile("old.bin", 6000);
            byte[] original = File.ReadAllBytes(file);
            LFSTool.EncryptFile(KEY, file, file + ".lfs");
            File.Copy(file + ".lfs", file, true);

            Assert.Equal("0:2", EncDec(ARG0, "issecufile", file));
            Assert.Equal("0:", EncDec(ARG0, "advencrypt", file, KEY, "8", "true", "false"));
            Assert.Equal("0:1", EncDec(ARG0, "issecufile", file));
            Assert.Equal("0:", EncDec(ARG0, "decrypt", file, KEY, "false"));
            Assert.Equal(original, File.ReadAllBytes(file));
        }

        [Fact]
        public void EncDecWatermarkAndFileLimits()
        {
            string file = MakeFile("doc.bin", 9000);
            EncDec(ARG0, "encrypt", file, KEY, "0", "3|4", "false");

            Assert.Equal("0:True", EncDec(ARG0, "iswmequal", file));
            Assert.Equal("0:", EncDec(ARG0, "addwm", file, "Arial", "24", "16711935", "1", "2", "50", "45", "A%N%B", "false"));
            Assert.Equal("0:False", EncDec(ARG0, "iswmequal", file));
            Assert.Equal("0:True", EncDec(ARG0, "iswmequal", file, "Arial", "24", "16711935", "1", "2", "50", "45", "A%N%B"));
            Assert.Equal("0:False", EncDec(ARG0, "iswmequal", file, "Arial", "24", "255", "1", "2", "50", "45", "A%N%B"));

            Assert.Equal("0:", EncDec(ARG0, "addencfilelmt", file, "20240101", "20301231", "5", "512", "@NULL@", "pw", "false"));
            Assert.Equal("0:1", EncDec(ARG0, "issecufile", "0", "4|3", "20240101", "20301231", "5", "512", "@NULL@", "pw", file));
            Assert.Equal("0:3", EncDec(ARG0, "issecufile", "0", "4|3", "20240101", "20301231", "6", "512", "@NULL@", "pw", file));
            Assert.Equal("0:True", EncDec(ARG0, "canfvfile", file));
            Assert.Equal("0:", EncDec(ARG0, "addfvfilelmt", file, "20240101", "20301231", "5", "512", "@NULL@", "@NULL@", "false"));
            Assert.Equal("0:False", EncDec(ARG0, "canfvfile", file));
        }

        // addencfilelmt with keepRoleToken true leaves the roles the file already has.
        [Fact]
        public void EncDecFileLimitsKeepTheRoles()
        {
            string file = MakeFile("doc.bin", 9000);
            EncDec(ARG0, "encrypt", file, KEY, "0", "3|4", "false");

            Assert.Equal("0:", EncDec(ARG0, "addencfilelmt", file, "5", "true", "20240101", "20301231", "5", "512", "@NULL@", "pw", "false"));
            Assert.Equal("0:1", EncDec(ARG0, "issecufile", "0", "4|3", "20240101", "20301231", "5", "512", "@NULL@", "pw", file));
        }

        [Fact]
        public void EncDecArgumentErrors()
        {
            string file = MakeFile("doc.bin", 10);
            Assert.Equal("255:Argument count error!", EncDec(ARG0, "issecufile"));
            Assert.Equal("255:Argument header error!", EncDec("<ENCDEC_TOOL_PASSPHRASE>", "issecufile", file));
            Assert.Equal("255:Argument error!", EncDec(ARG0, "encrypt", file, KEY));
            Assert.Equal("255:File not exist!", EncDec(ARG0, "issecufile", file + ".none"));
            Assert.StartsWith("255:", EncDec(ARG0, "decrypt", file, KEY, "maybe"));
        }
    }
}
