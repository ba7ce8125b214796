using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LorviTo.Tests
{
    /// <summary>
    /// LorviTo in the example host (explorer.exe) on the paths Explorer hands it: the overlay of a
    /// secured file in a folder whose name has capitals, and the compress verb through DSZip.
    /// </summary>
    public class OverlayAndCompressTests : IDisposable
    {
        private readonly Machine m = new Machine();

        public void Dispose()
        {
            m.Dispose();
        }

        [Fact]
        public void OverlayFindsASecuredFileWhateverTheCaseOfItsFolder()
        {
            Directory.CreateDirectory(Path.Combine(m.Work, "Ab"));
            string ds = m.DSFile("Ab/a.doc");
            // The extension leaves files younger than two seconds for later.
            Thread.Sleep(2100);
            string o = m.Explorer("overlay", Machine.Win(ds));

            Assert.Contains("IsMemberOf WjfsIcon1 " + Machine.Win(ds) + " = 0", o);
        }

        [Fact]
        public void CompressWritesAnArchiveThatUnpacksIdentical()
        {
            string a = m.File("a.txt", "one"), b = m.File("b.txt", "two");
            string dsz = Path.Combine(m.Work, "work.dsz");

            // DSZip proposes the archive beside the files, named after their folder: Return takes
            // it, then the progress window's Close once the files are packed.
            Assert.Contains("InvokeCommand compress = 0x0", m.Explorer("invoke", "compress", Machine.Win(a), Machine.Win(b)));
            Assert.True(Confirm("DSZip - Pack", () => File.Exists(dsz) && Machine.Xdotool("search", "--name", "DSZip - Pack") == ""));

            using (Process p = m.Run("mono", Path.Combine(m.Install.Dir, "DSZip.exe"), "u", dsz))
                Assert.True(Confirm("DSZip - Unpack", () => p.HasExited));
            Assert.Equal("one", File.ReadAllText(Path.Combine(m.Work, "work", "a.txt")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(m.Work, "work", "b.txt")));
        }

        /// <summary>Presses Return in the window with the title until done (up to a minute).</summary>
        private static bool Confirm(string title, Func<bool> done)
        {
            return Machine.Eventually(() =>
            {
                string[] ids = Machine.Xdotool("search", "--name", title).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length > 0)
                {
                    Machine.Xdotool("windowfocus", ids[0]);
                    Machine.Xdotool("key", "Return");
                }
                return done();
            });
        }
    }
}
