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
    }
}
