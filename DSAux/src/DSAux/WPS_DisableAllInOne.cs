/*
 * Asks the user to turn off the WPS All-in-One mode, then opens the WPS tool that shows that
 * setting. It finds wps.exe through its per-user App Paths registry entry and looks for
 * ksomisc.exe in the same folder. It returns -1 or -2 with an error box when either is missing,
 * and 0 otherwise.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.IO;
using LorviTo.SFConfig;
using LorviTo;

namespace DSAux
{
    class WPS_DisableAllInOne
    {
        public static int Run(string[] args)
        {
            string exePath = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\App Paths\wps.exe", "", "");
            if (exePath == null)
            {
                LorviTo.Tools.DSMessageBox.Show("Unable to find wps.exe", "System Error");
                return -1;       
            }
            string exeDir = Path.GetDirectoryName(exePath);
            string ksomisc = Path.Combine(exeDir, "ksomisc.exe");
            if (File.Exists(ksomisc) == false)
            {
                LorviTo.Tools.DSMessageBox.Show("Unable to find ksomisc.exe", "System Error");
                return -2;
            }

            LorviTo.Tools.DSMessageBox.Show("本軟體暫不支援WPS整合模式(All-in-One)，請關閉該功能後，重新啟動WPS");

            // ksomisc is started without waiting for it.
            System.Diagnostics.Process.Start(ksomisc, "-showallinone");
            return 0;
        }
    }
}
