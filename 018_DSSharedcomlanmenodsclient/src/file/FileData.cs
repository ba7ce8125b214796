using System;
using System.IO;

namespace DSShared.com.lanmeno.dsclient.file
{
    /// <summary>
    /// A file met by a folder scan: its full path, size and attributes as they were when it was
    /// found.
    /// </summary>
    public class FileData
    {
        public readonly string Path;
        public readonly long Size;
        public readonly FileAttributes Attributes;

        public FileData(FileInfo file)
        {
            Path = file.FullName;
            Size = file.Length;
            Attributes = file.Attributes;
        }
    }
}
