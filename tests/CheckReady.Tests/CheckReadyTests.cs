using System.Diagnostics;
using System.Threading;
using DSClient.Tests;
using Xunit;

namespace CheckReady.Tests
{
    public class CheckReadyTests
    {
        [Fact]
        public void WrongArgumentCountPrintsErrorAndExits1()
        {
            string output;
            Assert.Equal(1, ProgramRunner.Run("CheckReady.exe", out output, "1234"));
            Assert.Contains("參數錯誤", output);
        }

        [Fact]
        public void MissingTopLevelWindowExits2()
        {
            string output;
            Assert.Equal(2, ProgramRunner.Run("CheckReady.exe", out output, "1234", "Shell_TrayWnd\\ReBarWindow32"));
            Assert.Contains("找不到主視窗 Shell_TrayWnd", output);
        }

        // An X window of class Xmessage whose _NET_WM_PID is its xmessage process: found for that
        // process, "another process" for any other.
        [Fact]
        public void WindowOfTheGivenProcessExits0AndOfAnotherExits3()
        {
            string name = "checkready" + Process.GetCurrentProcess().Id;
            using (Process xmessage = Process.Start("xmessage", "-name " + name + " CheckReady"))
            {
                try
                {
                    for (int i = 0; i < 300 && Tool("xprop", "-name " + name + " -f _NET_WM_PID 32c -set _NET_WM_PID " + xmessage.Id) != 0; i++)
                        Thread.Sleep(100);
                    string output;
                    Assert.Equal(0, ProgramRunner.Run("CheckReady.exe", out output, xmessage.Id.ToString(), "Xmessage"));
                    Assert.Contains("成功", output);
                    Assert.Equal(3, ProgramRunner.Run("CheckReady.exe", out output, (xmessage.Id + 1).ToString(), "Xmessage"));
                    Assert.Contains("非工作行程", output);
                }
                finally
                {
                    xmessage.Kill();
                }
            }
        }

        // The window of the given process is found, but it has no child of the given class.
        [Fact]
        public void MissingChildWindowExits2()
        {
            string name = "checkreadychild" + Process.GetCurrentProcess().Id;
            using (Process xmessage = Process.Start("xmessage", "-name " + name + " CheckReady"))
            {
                try
                {
                    for (int i = 0; i < 300 && Tool("xprop", "-name " + name + " -f _NET_WM_PID 32c -set _NET_WM_PID " + xmessage.Id) != 0; i++)
                        Thread.Sleep(100);
                    string output;
                    Assert.Equal(2, ProgramRunner.Run("CheckReady.exe", out output, xmessage.Id.ToString(), "Xmessage\\NoSuchChild"));
                    Assert.Contains("找不到子視窗 NoSuchChild", output);
                }
                finally
                {
                    xmessage.Kill();
                }
            }
        }

        private static int Tool(string program, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
