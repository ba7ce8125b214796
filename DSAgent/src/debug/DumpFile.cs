using System;
using System.IO;
using System.Text;

namespace DSAgent.com.lanmeno.dsclient.debug
{
    /// <summary>
    /// The agent's state dump ("dump [file]"): each manager writes its lines into one text file.
    /// </summary>
    public class DumpFile
    {
        public String filename;
        private StreamWriter writer;
        private Object writeLock = new Object();

        public DumpFile(String filename)
        {
            this.filename = filename;
            String dir = Path.GetDirectoryName(filename);
            if (dir != null && dir.Length != 0 && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            writer = new StreamWriter(filename, false, Encoding.UTF8);
        }

        public void dumpMsg(String msg)
        {
            lock (writeLock)
            {
                writer.WriteLine(msg);
            }
        }

        public void dumpException(Exception e)
        {
            lock (writeLock)
            {
                writer.WriteLine("[Exception] " + e.ToString());
            }
        }

        public void close()
        {
            lock (writeLock)
            {
                writer.Flush();
                writer.Close();
            }
        }
    }
}
