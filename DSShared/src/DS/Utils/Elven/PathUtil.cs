using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DSShared.DS.Utils.Elven
{
    /// <summary>
    /// Turns a path into the form the kernel filter sees: the full path with its drive letter
    /// replaced by the drive's device name (C:\a becomes \Device\HarddiskVolume2\a).
    /// </summary>
    public class PathUtil
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        private static Dictionary<String, String> deviceTable = new Dictionary<String, String>();

        /// <summary>
        /// Reads the device name of each drive letter of the machine.
        /// </summary>
        public static void InitNormalize()
        {
            Dictionary<String, String> table = new Dictionary<String, String>();
            foreach (String drive in Environment.GetLogicalDrives())
            {
                if (drive.Length < 2 || drive[1] != ':')
                    continue;
                String letter = drive.Substring(0, 2).ToUpper();
                StringBuilder sb = new StringBuilder(1024);
                if (QueryDosDevice(letter, sb, sb.Capacity) != 0)
                    table[letter] = sb.ToString();
            }
            deviceTable = table;
        }

        public static String Normalize(String path)
        {
            String full = Path.GetFullPath(path);
            if (full.Length >= 2 && full[1] == ':')
            {
                String device;
                if (deviceTable.TryGetValue(full.Substring(0, 2).ToUpper(), out device))
                    return device + full.Substring(2);
            }
            return full;
        }
    }
}
