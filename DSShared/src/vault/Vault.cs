/*
 * Serializable record of one vault's type, paths, VHD file and name; writeToIni writes only the
 * path line.
 */
namespace DSShared.com.lanmeno.dsclient.vault
{
    using System;
    using System.IO;

    [Serializable()]
    public class Vault
    {
        public int type;

        public string path;
        public string lowPath;
        public string vhdFile;

        public string name = "";

        public void writeToIni(StreamWriter sw)
        {
            sw.WriteLine(path);
        }
    }
}
