// The management server's file-system servlet methods (FSExistPath, FSListPath, FSDownloadFile,
// FSGetFileSignature) over a folder tree of the stand-in's data folder: fs/. A path's leading
// special root "${Name}" (${DLPClientConfig5}, ${DLPHome}, ...) is the folder fs/Name; any other
// path is taken below fs/. A downloaded file is handed out as a method file: copied to
// $TMPDIR/DLPServer-<port>/methodfiles/, fetched at /DLP/methodfiles/<name>, removed by CleanFileMethod.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace DLPServer
{
    public partial class Program
    {
        public const string MethodFileUrlPath = "/DLP/methodfiles/";

        /// <summary>1 when the file or folder is there, else 0.</summary>
        private string FSExistPath(string version, NameValueCollection form)
        {
            string path = FSLocalPath(Required(form, "fullPath"));
            return File.Exists(path) || Directory.Exists(path) ? "1" : "0";
        }

        /// <summary>
        /// "-1" for no such path, "0" for a file or an empty folder, else "count?item?item...",
        /// an item "type|fullPath|name|size-or-count|modifyTime(ms)" with type 0 for a folder.
        /// </summary>
        private string FSListPath(string version, NameValueCollection form)
        {
            string fullPath = Required(form, "fullPath").TrimEnd('/');
            string path = FSLocalPath(fullPath);
            if (!Directory.Exists(path))
                return File.Exists(path) ? "0" : "-1";
            List<string> items = new List<string>();
            foreach (string d in Directory.GetDirectories(path))
            {
                items.Add("0|" + fullPath + "/" + Path.GetFileName(d) + "|" + Path.GetFileName(d) + "|" +
                    Directory.GetFileSystemEntries(d).Length + "|" + JavaTime(Directory.GetLastWriteTimeUtc(d)));
            }
            foreach (string f in Directory.GetFiles(path))
            {
                items.Add("1|" + fullPath + "/" + Path.GetFileName(f) + "|" + Path.GetFileName(f) + "|" +
                    new FileInfo(f).Length + "|" + JavaTime(File.GetLastWriteTimeUtc(f)));
            }
            items.Sort(StringComparer.Ordinal);
            return items.Count == 0 ? "0" : items.Count + "?" + String.Join("?", items.ToArray());
        }

        /// <summary>
        /// "0,size,webRoot,filename" (the copy to fetch at webRoot + filename), "1" no such path,
        /// "2" not a file.
        /// </summary>
        private string FSDownloadFile(string version, NameValueCollection form)
        {
            string path = FSLocalPath(Required(form, "fullPath"));
            if (Directory.Exists(path))
                return "2";
            if (!File.Exists(path))
                return "1";
            string dir = Path.Combine(stateDir, "methodfiles");
            Directory.CreateDirectory(dir);
            string name = Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(path);
            File.Copy(path, Path.Combine(dir, name));
            return "0," + new FileInfo(path).Length + "," + MethodFileUrlPath + "," + name;
        }

        /// <summary>MD5 of the file in lower-case hex; empty for no such file.</summary>
        private string FSGetFileSignature(string version, NameValueCollection form)
        {
            string path = FSLocalPath(Required(form, "fullPath"));
            return File.Exists(path) ? MD5Hex(path) : "";
        }

        private string FSLocalPath(string fullPath)
        {
            string p = fullPath.Replace('\\', '/');
            if (p.StartsWith("${"))
            {
                int end = p.IndexOf('}');
                if (end < 0)
                    throw new Exception("Bad path: " + fullPath);
                p = p.Substring(2, end - 2) + p.Substring(end + 1);
            }
            List<string> parts = new List<string>();
            foreach (string part in p.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "..")
                    throw new Exception("Bad path: " + fullPath);
                if (part != ".")
                    parts.Add(part);
            }
            string local = Path.Combine(dataDir, "fs");
            foreach (string part in parts)
                local = Path.Combine(local, part);
            return local;
        }

        private static long JavaTime(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
