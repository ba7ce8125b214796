using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /** 
     * 程式修改 第一行的註解、版本不能修改
     * 第二行為修改有無改變的判斷
     */
	public class EnvsCtrl : ConfigCtrl
	{
        /* --- 主配置 相關 --- */
        public List<String> envs = new List<string>() {
            "ALLUSERSPROFILE",
            "APPDATA",
            "CommonProgramFiles",
            "CommonProgramFiles(x86)",
            "CommonProgramW6432",
            "LOCALAPPDATA",
            "ProgramData",
            "ProgramFiles",
            "ProgramFiles(x86)",
            "ProgramW6432",
            "SystemDrive",
            "SystemRoot",
            "TEMP",
            "TMP",
            "USERPROFILE",
            "windir"
        };
        /* --- 主配置 相關 --- */

        public EnvsCtrl()
        {
            iniFileName = Global.Envs_Path;
            readIni();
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
            if (line != Global.Envs_Version) { fileCtrl.close(); return -1; }

            envs = new List<String>();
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
                        envs.Add(line.Trim());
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
            fileCtrl.writeLineSource(Global.Envs_Version);
            fileCtrl.writeLine("");
            foreach (String str in envs)
            {
                fileCtrl.writeLine(str);
            }
            fileCtrl.close();
            return 0;
        }

	}
}
