using DSShared.com.lanmeno.dsclient.property.ini;

namespace LorviTo.Tools
{
    /// <summary>
    /// One INI file (DSSetting.ini), read a key at a time through DSShared's profile access. A
    /// missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        private string mPath;

        public IniFile(string path)
        {
            mPath = path;
        }

        public string Read(string key, string section)
        {
            return NativeIniCtrl.getInstance().getPrivateProfileString(section, key, "", mPath);
        }
    }
}
