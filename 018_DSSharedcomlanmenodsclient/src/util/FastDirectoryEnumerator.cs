using System;
using System.Collections.Generic;
using System.IO;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// One file of a folder listing: its name and full path.
    /// </summary>
    public class FileData
    {
        public readonly string Name;
        public readonly string Path;

        public FileData(string path)
        {
            this.Path = path;
            this.Name = System.IO.Path.GetFileName(path);
        }
    }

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
                files.Add(new FileData(f));
            }
            return files.ToArray();
        }

        // 003 DSAgent (DebugHelper_Process): the files under a folder that match a pattern, with
        // their sizes, as the file scan reads them.
        public static IEnumerable<DSShared.com.lanmeno.dsclient.file.FileData> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            foreach (string f in Directory.EnumerateFiles(path, searchPattern, searchOption))
            {
                yield return new DSShared.com.lanmeno.dsclient.file.FileData(new FileInfo(f));
            }
        }
    }
}
