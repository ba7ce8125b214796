using System;
using System.Collections.Generic;
using System.IO;
using DSShared.com.lanmeno.dsclient.file;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Lists the files of a folder in one pass.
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

        /// <summary>
        /// The files under a folder that match a pattern (DSAgent's file scan).
        /// </summary>
        public static IEnumerable<FileData> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            foreach (string f in Directory.EnumerateFiles(path, searchPattern, searchOption))
            {
                yield return new FileData(new FileInfo(f));
            }
        }
    }
}
