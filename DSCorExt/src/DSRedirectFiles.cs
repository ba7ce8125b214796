namespace DSCorExt
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    class DSRedirectFiles
    {
        private Dictionary<string, string> mRedirects = null;
        private int mPid;
        private string mRDR;

        public DSRedirectFiles(int pid)
        {
            mPid = pid;
            mRedirects = new Dictionary<string, string>();
            // Each process gets its own folder under TEMP, named by the pid passed in, so copies
            // from different processes stay apart.
            mRDR = string.Format(@"{0}\RDR\{1}\", Environment.GetEnvironmentVariable("TEMP"), mPid);
            System.IO.Directory.CreateDirectory(mRDR);
        }

        ~DSRedirectFiles()
        {
        }

        private string GeneratePath(string fullname)
        {
            // The name is a new unique identifier in hex and keeps the original
            // extension.
            return mRDR + Guid.NewGuid().ToString("N") + Path.GetExtension(fullname);
        }

        public string GetRedirectName(string fullname)
        {
            // Paths differing only in case share one decrypted copy.
            string key = fullname.ToLower();
            if (mRedirects.ContainsKey(key))
                return mRedirects[key];
            // Unprotected files are returned as is and never cached.
            if (!MINOZA.FileFormat.IsSecuFileEx(fullname))
                return fullname;
            string fpath = GeneratePath(fullname);
            MINOZA.FileFormat.DecryptFileEx(MINOZA.FileFormat.GetHeaderEx(fullname).PrivateKey, fullname, fpath);
            // Cached only after decryption returns, so a failed decryption leaves no entry and is
            // retried next call.
            mRedirects.Add(key, fpath);
            return fpath;
        }
    }
}
