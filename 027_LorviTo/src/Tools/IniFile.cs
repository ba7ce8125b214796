using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviTo.Tools
{
    /// <summary>
    /// One INI file (DSSetting.ini), read a key at a time through the system's profile functions.
    /// A missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private string mPath;

        public IniFile(string path)
        {
            mPath = path;
        }

        public string Read(string key, string section)
        {
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString(section, key, "", value, value.Capacity, mPath);
            return value.ToString();
        }
    }
}
