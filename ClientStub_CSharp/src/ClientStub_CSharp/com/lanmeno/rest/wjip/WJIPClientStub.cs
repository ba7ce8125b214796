using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using ClientStub_CSharp.com.lanmeno.rest.wjip.aip;
using ClientStub_CSharp.com.lanmeno.rest.wjip.data;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip
{
    /// <summary>
    /// Labels documents through the WJIP server: the document is uploaded, then its label is asked
    /// by checksum (checkingDocReadyService) until the server gives one or the timeout (ms) passes.
    /// </summary>
    public class WJIPClientStub
    {
        public const int CheckInterval = 1000;

        public static WJIPFile CheckWJIPLabel(string url, string file, long timeout)
        {
            DateTime start = DateTime.Now;
            UploadDocAPI upload = new UploadDocAPI(url, file, Environment.MachineName, Path.GetFileName(file), null, null);
            upload.doPost();
            return waitForLabel(url, file, upload.wjipFile, start, timeout);
        }

        public static BatchWJIPFile CheckWJIPLabels(string url, string[] files, long timeout)
        {
            DateTime start = DateTime.Now;
            UploadDocsAPI upload = new UploadDocsAPI(url, files, Environment.MachineName, null, null, null);
            upload.doPost();

            BatchWJIPFile batch = upload.batchWJIPFile;
            for (int i = 0; i < batch.wjipFileList.Count; i++)
            {
                WJIPFile f = batch.wjipFileList[i];
                batch.wjipFileList[i] = waitForLabel(url, f.clientFullPath, f, start, timeout);
            }
            return batch;
        }

        private static WJIPFile waitForLabel(string url, string file, WJIPFile wjipFile, DateTime start, long timeout)
        {
            string sha256 = null;
            while (wjipFile == null || String.IsNullOrEmpty(wjipFile.wjipLabel))
            {
                if ((DateTime.Now - start).TotalMilliseconds >= timeout)
                    break;
                Thread.Sleep(CheckInterval);

                if (sha256 == null)
                    sha256 = (wjipFile != null && wjipFile.sha256 != null) ? wjipFile.sha256 : SHA256CheckSum(file);
                CheckingDocReadyServiceAPI check = new CheckingDocReadyServiceAPI(url, sha256, Environment.MachineName, Path.GetFileName(file), null);
                check.doPost();
                if (check.wjipFile != null)
                    wjipFile = check.wjipFile;
            }
            if (wjipFile != null && wjipFile.clientFullPath == null)
                wjipFile.clientFullPath = file;
            return wjipFile;
        }

        /// <summary>SHA-256 of the file, in lower-case hex.</summary>
        public static string SHA256CheckSum(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(fs))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
