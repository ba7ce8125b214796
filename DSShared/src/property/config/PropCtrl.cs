/*
 * Reads and writes a plain-text file of "name=value" lines into an ordered list of PropNameClass
 * entries, without any version header. readIni appends every parseable line to propList.
 * setPropValue and removePropValue edit that list by exact, case-sensitive name, and writeIni
 * replaces the target file with the list's current contents. The stream fields are shared by the
 * read and write paths and are closed in each method's finally block.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class PropNameClass 
    {
        public String name = "";
        public String value = "";

        public PropNameClass(String n, String v)
        {
            name = n;
            value = v;
        }

        /// <summary>
        /// Needs exactly one '='. "key=val" gives name "key" and value "val"; "a=b=c" or text
        /// without '=' leaves the name empty, and readIni then drops the line.
        /// </summary>
        public PropNameClass(String str)
        {
            String[] array = str.Split("=".ToCharArray());
            if (array.Length == 2)
            {
                name = array[0];
                value = array[1];
            }
        }

        override public String ToString()
        {
            return name + "=" + value;
        }
    }

    public class PropCtrl
    {
        public String filename;

        public FileStream fpLog;
        public StreamReader fpReader;
        public StreamWriter fpWriter;

        public List<PropNameClass> propList = new List<PropNameClass>();

        public PropCtrl(String filename)
        {
            this.filename = filename;
        }

        public String readLineSource()
        {
            return fpReader.ReadLine();
        }

        public int writeLineSource(String outStr)
        {
            fpWriter.WriteLine(outStr);
            return 0;
        }

        /// <summary>
        /// Updates the first entry whose name matches exactly, with case counting. If none matches,
        /// a new entry is appended at the end of the list.
        /// </summary>
        public void setPropValue(String name, String value)
        {
            foreach (PropNameClass pio in propList)
            {
                if (pio.name == name)
                {
                    pio.value = value;       
                    return;
                }
            }

            propList.Add(new PropNameClass(name + "=" + value));
        }

        /// <summary>
        /// Removes only the first exact match. Returning right after the Remove means the foreach
        /// never advances over the changed list.
        /// </summary>
        public void removePropValue(String name)
        {
            foreach (PropNameClass pio in propList)
            {
                if (pio.name == name)
                {
                    propList.Remove(pio);
                    return;
                }
            }
        }        

        /// <summary>
        /// A missing file leaves propList as it was. The list is not cleared, so calling this twice
        /// adds the file's entries a second time.
        /// </summary>
        public void readIni()
        {
            if (File.Exists(filename) == false)
            {
                return;
            }

            fpLog = File.OpenRead(filename);
            fpReader = new StreamReader(fpLog);

            try
            {
                String readLine = readLineSource();

                while (readLine != null)
                {
                    // Skips one-character lines and lines starting with two backslashes or "//";
                    // empty lines parse to an empty name and are dropped below.
                    if ((readLine.Length != 1) && (!readLine.StartsWith("\\\\")) && (!readLine.StartsWith("//")))
                    {
                        PropNameClass pio = new PropNameClass(readLine);
                        if ((pio.name != null) && (pio.name.Length != 0))
                        {
                            propList.Add(pio);
                        }
                    }
                    readLine = readLineSource();
                }
            }
            finally
            {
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

        }

        public void writeIni()
        {
            writeIni(filename);
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file, so the result holds only the current list,
        /// in list order.
        /// </summary>
        public void writeIni(String full_path)
        {
            fpLog = new FileStream(full_path, FileMode.Create);
            fpWriter = new StreamWriter(fpLog);

            try
            {
                foreach (PropNameClass pio in propList)
                {
                    writeLineSource(pio.ToString());
                }
            }
            finally
            {
                if (fpWriter != null)
                {
                    fpWriter.Flush();
                    fpWriter.Close();
                    // Clearing the writer lets a later readIni's finally block skip flushing a
                    // writer that is already closed.
                    fpWriter = null;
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
        }
    }
}
