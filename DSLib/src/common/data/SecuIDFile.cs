/*
 * Wraps one file on disk and exposes its name, extension, folder, write time and a readable size,
 * plus a key read through the owning panel. The key is fetched once and cached in secuID. A
 * missing file yields null without touching the cache.
 */
using System;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    [Serializable]
    public class SecuIDFile : global::DSLib.com.lanmeno.dslib.form.ctrl.IData
    {
        public string secuID;
        private global::DSLib.com.lanmeno.dslib.form.common.ctrl.IExchangeLimitPanel owner;

        public SecuIDFile(DSFormLib lib, global::DSLib.com.lanmeno.dslib.form.common.ctrl.IExchangeLimitPanel o, string filename) : base(lib)
        {
            owner = o;
            this.fileInfo = new FileInfo(filename);
        }

        public string getSecuID()
        {
            if (!isExist())
            {
                return null;
            }
            if (secuID != null)
            {
                return secuID;
            }
            // A null result is not cached, so the next call asks the owner again.
            secuID = owner.getKeyFromHostKeyFile(fileInfo.FullName);
            return secuID;
        }

        public bool isExist()
        {
            return fileInfo.Exists;
        }

        public string getFileName()
        {
            return fileInfo.Name;
        }

        public string getExt()
        {
            return fileInfo.Extension;
        }

        public string getDate()
        {
            // Fields are not zero-padded, and "/" and ":" are replaced by the current culture's
            // date and time separators.
            return fileInfo.LastWriteTime.ToString("yyyy/M/d-H:m:s");
        }

        public string getSize()
        {
            long num = fileInfo.Length;
            // Units are checked from the largest down: 1 GiB, 1 MiB, 1 KiB. Example: 1,572,864
            // bytes gives "1.5 MB". Sizes under 1024 bytes print the raw count followed by B.
            int[] numArray = new int[] { 0x40000000, 0x100000, 0x400 };
            string[] strArray = new string[] { "GB", "MB", "KB" };
            for (int i = 0; i < numArray.Length; i++)
            {
                if (num >= numArray[i])
                {
                    return string.Format("{0:#,##0.##} " + strArray[i], ((double)num) / ((double)numArray[i]));
                }
            }
            return string.Format("{0} B", num);
        }

        public string getPath()
        {
            return fileInfo.DirectoryName;
        }
    }
}
