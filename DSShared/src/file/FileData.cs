using System;
using System.IO;

namespace DSShared.com.lanmeno.dsclient.file
{
    /// <summary>
    /// A file met by a folder scan or listing: its name, full path, size and attributes as they were when it was
    /// found.
    /// </summary>
    public class FileData
    {
        public readonly string Name;
        public readonly string Path;
        public readonly long Size;
        public readonly FileAttributes Attributes;

        public FileData(FileInfo file)
        {
            Name = file.Name;
            Path = file.FullName;
            Size = file.Length;
            Attributes = file.Attributes;
        }
    }
}
