using System;
using System.Collections.Generic;
using System.IO;
using DSShared.com.lanmeno.dsclient.file;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Lists the files of a folder (not its sub-folders) in one pass.
    /// </summary>
    public static class FastDirectoryEnumerator
    {
        public static FileData[] EnumerateFiles(string path)
        {
            List<FileData> files = new List<FileData>();
            foreach (string f in Directory.EnumerateFiles(path))
            {
                files.Add(new FileData(new FileInfo(f)));
            }
            return files.ToArray();
        }
    }
}
