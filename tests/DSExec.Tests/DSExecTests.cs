using System.IO;
using System.Threading;
using DSClient.Tests;
using System.Diagnostics;
using Xunit;

namespace DSExec.Tests
{
    public class DSExecTests
    {
        // Mono 6.8 shell-opens only executable files (it finds xdg-open for documents but never runs it),
        // so the file opened here is a script that leaves a mark when it runs.
        [Fact]
        public void ShellOpensAnExistingFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "open-me.sh");
            string mark = Path.Combine(dir, "opened");
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + mark + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();

            string output;
            ProgramRunner.Run("DSExec.exe", out output, script);

            Assert.StartsWith("ShellExecuteOK ", output);
            for (int i = 0; i < 50 && !File.Exists(mark); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(mark));
        }

        [Fact]
        public void MissingFileOrWrongArgumentCountPrintsNothing()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run("DSExec.exe", out output, "/nonexistent/file.txt"));
            Assert.Equal("", output);
            Assert.Equal(0, ProgramRunner.Run("DSExec.exe", out output, "a", "b"));
            Assert.Equal("", output);
        }
    }
}
