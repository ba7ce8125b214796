/*
 * Base line reader and writer for config files over UTF-8 streams. The first line of every file is
 * a file-type marker: initForRead reads it into fileType, and initForWrite writes the current
 * fileType. readLineSource and writeLineSource always touch the raw stream. readLine and writeLine
 * are virtual, so DESFileCtrl can encrypt them while the raw calls still serve version lines.
 * Callers call an init method before any line call, and call close when done.
 */
using System;
using System.IO;
using System.Text;


namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class FileCtrl
    {
        public String fileType;
        public FileStream fpLog = null;
        public StreamReader fpReader = null;
        public StreamWriter fpWriter = null;

        public FileCtrl()
        {
            // Plain text by default, so a bare FileCtrl writes unencrypted files.
            fileType = ConfigCtrl.Text_Data;
        }

        public void close()
        {

            // Flushes before closing so that buffered lines reach the file.
            if (fpWriter != null)
            {
                fpWriter.Flush();
                fpWriter.Close();
            }
            if (fpReader != null)
            {
                fpReader.Close();
            }
            if (fpLog != null)
            {
                fpLog.Close();
            }

        }

        public int initForRead(String filename)
        {
            try
            {
                // A missing file is reported and returns -1 with no stream opened.
                if (!File.Exists(filename))
                {
                    DSShared.com.lanmeno.dsclient.debug.Debug.getInstance().debug(ConsoleColor.Red, "[注意] 設定檔("+ filename + ")不存在.");
                    return -1;
                }
                fpLog = System.IO.File.OpenRead(filename);
                fpReader = new StreamReader(fpLog, Encoding.UTF8);

                // Consumes the header line. An empty file leaves fileType null.
                fileType = readLineSource();
                
                return 0;
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.debug.Debug.getInstance().writeException(e);
                return -1;
            }
            
        }

        public int initForWrite(String filename)
        {
            // FileMode.Create truncates any existing file. Exceptions here are not caught, unlike
            // in initForRead.
            fpLog = new FileStream(filename, FileMode.Create);
            fpWriter = new StreamWriter(fpLog, Encoding.UTF8);
            writeLineSource(fileType);
            return 0;
        }

        /////////////////////////////////////////////
        /* --- Line 相關 --- */
        public String readLineSource()
        {
            // Returns null at end of stream, which every reader loop uses as its stop signal.
            return fpReader.ReadLine();
        }

        public int writeLineSource(String outStr)
        {
            fpWriter.WriteLine(outStr);
            return 0;
        }

        public virtual String readLine()
        {
            return readLineSource();
        }
        public virtual int writeLine(String outStr)
        {
            return writeLineSource(outStr);
        }
        /* --- Line 相關 --- */
        /////////////////////////////////////////////
    }
}
