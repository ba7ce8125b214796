using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DSDeployShared.com.lanmeno.dsdeploy.backup
{
    /// <summary>
    /// The version record of one backed-up file, kept as JSON beside its copies on the backup
    /// server: every kept version and the current one.
    /// </summary>
    public class MetaFile
    {
        public MetaVer currentVer;
        public List<MetaVer> versions = new List<MetaVer>();

        public static MetaFile toMetaFile(string json)
        {
            // A record read from a whole stream buffer may carry the buffer's unused zero bytes.
            return JsonConvert.DeserializeObject<MetaFile>(json.TrimEnd('\0'));
        }

        public static string toJsonStr(MetaFile metaFile)
        {
            return JsonConvert.SerializeObject(metaFile);
        }

        /// <summary>
        /// A new history: version 1 is the file as it is now.
        /// </summary>
        public void initByFile(FileInfo fi)
        {
            versions = new List<MetaVer>();
            currentVer = new MetaVer(1, fi.LastWriteTime, fi.Length);
            versions.Add(currentVer);
        }

        /// <summary>
        /// A new history for a copy already on the server without a record: version 1 is that copy.
        /// </summary>
        public void initByRepo(long fileSize, DateTime modifyTime)
        {
            versions = new List<MetaVer>();
            currentVer = new MetaVer(1, modifyTime, fileSize);
            versions.Add(currentVer);
        }

        /// <summary>
        /// The file as it is now becomes the next version.
        /// </summary>
        public void backupFile(FileInfo fi)
        {
            int ver = currentVer == null ? 1 : currentVer.ver + 1;
            currentVer = new MetaVer(ver, fi.LastWriteTime, fi.Length);
            versions.Add(currentVer);
        }

        public MetaVer getVersion(int ver)
        {
            foreach (MetaVer mv in versions)
            {
                if (mv.ver == ver)
                {
                    return mv;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One version: its number, the client file's modify time and size, and how its copy is
    /// stored (zipped, AES-encrypted, or as it is when both are null).
    /// </summary>
    public class MetaVer
    {
        public int ver;
        public DateTime modifyTime;
        public long size;
        public MetaCrypto metaCrypto;
        public MetaZip metaZip;

        public MetaVer()
        {
        }

        public MetaVer(int ver, DateTime modifyTime, long size)
        {
            this.ver = ver;
            this.modifyTime = modifyTime;
            this.size = size;
        }

        /// <summary>
        /// AES (Rijndael) with this base64 key; the copy starts with its ivSize-byte IV.
        /// </summary>
        public class MetaCrypto
        {
            public string keyStr;
            public int ivSize;
            public int keySize;
        }

        /// <summary>
        /// A zip holding the one entry "file", at this level, with this password when not empty.
        /// </summary>
        public class MetaZip
        {
            public int level;
            public string password;
        }
    }
}
