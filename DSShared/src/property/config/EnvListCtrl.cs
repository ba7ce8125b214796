using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /** 
     * 程式修改 第一行的註解、版本不能修改
     * 第二行為修改有無改變的判斷
     */
    public class EnvListCtrl : ConfigCtrl
    {
        public List<ProcessNameClass> envList = new List<ProcessNameClass>();
        
        public EnvListCtrl()
        {
            iniFileName = Global.EnvList_Path;
            readIni();
        }

        public EnvListCtrl(String filename)
        {
            iniFileName = filename;
        }

        public void loadEnvironments(EnvsCtrl envs)
        {
            envList = new List<ProcessNameClass>();
            foreach (String name in envs.envs)
            {
                String value = System.Environment.GetEnvironmentVariable(name);
                if (value != null && value.Length != 0)
                {
                    envList.Add(new ProcessNameClass(name, value));
                }
            }
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public void saveIni()
        {
            FileCtrl fileCtrl = new FileCtrl();
            writeIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            
            if (fileCtrl.initForRead(iniFileName) != 0) return -1;
            fileType = fileCtrl.fileType; 


            String line = fileCtrl.readLineSource();    // 第二列為原始碼
            if (line == null) { fileCtrl.close(); return -1; }
            if (line != Global.EnvList_Version) { fileCtrl.close(); return -1; }

            line = fileCtrl.readLine();
            while (line != null)
            {
#if DEBUG
                Console.WriteLine(line);
#endif
                try
                {
                    if (line.Length != 1 && !line.StartsWith("\\\\") && !line.StartsWith("//"))
                    {
                        ProcessNameClass envRow = new ProcessNameClass(line);
                        if (envRow.name != null && envRow.name.Length != 0)
                        {
                            envList.Add(envRow);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
                line = fileCtrl.readLine();
            }


            
            fileCtrl.close();
            return 0;
        }

        public int writeIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForWrite(iniFileName) != 0) return -1;
            fileCtrl.writeLineSource(Global.EnvList_Version);
            fileCtrl.writeLine("");
            foreach(ProcessNameClass pcc in envList) {
                fileCtrl.writeLine(pcc.ToString());
            }
            fileCtrl.close();
            return 0;
        }

        
    }
}
