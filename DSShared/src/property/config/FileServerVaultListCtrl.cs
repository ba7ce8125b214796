using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /** 
     * 程式修改 第一行的註解、版本不能修改
     * 第二行為修改有無改變的判斷
     */
    public class FileServerVaultListCtrl : ConfigCtrl
    {
        public List<FSVault> fsVaultList = new List<FSVault>();

        public static Object FileServerVaultListCtrl_GetInstance_Lock = new Object();
        public static FileServerVaultListCtrl thisInstance = null;
        public static FileServerVaultListCtrl getInstance() {

            lock (FileServerVaultListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new FileServerVaultListCtrl();
                    thisInstance.readIni();
                }
            }

            return thisInstance;
        }

        public static FileServerVaultListCtrl createInstance(String configFilename)
        {
            FileServerVaultListCtrl thisInstance = new FileServerVaultListCtrl();


            thisInstance.iniFileName = configFilename;
            thisInstance.readIni();

            return thisInstance;
        }

        public FileServerVaultListCtrl()
        {
            iniFileName = Global.FileServerVaultList_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {

            if (fileCtrl.initForRead(iniFileName) != 0) return -1;
            fileType = fileCtrl.fileType;
            String line = fileCtrl.readLineSource();    // 第二列為原始碼
            if (line == null) { fileCtrl.close(); return -1; }
            if (line != Global.FileServerVaultList_Version) { fileCtrl.close(); return -1; }
            fsVaultList.Clear();

            line = fileCtrl.readLine();
            while (line != null)
            {

#if DEBUG
                Console.WriteLine(line);
#endif
                try
                {
                    if (line.Length != 0 && line.Length != 1 && !line.StartsWith("//"))
                    {
                        FSVault path = new FSVault(line);

                        fsVaultList.Add(path);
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
    }


    public class FSVault
    {
        public String path;
        public FSVault(String str)
        {
            path = str;
        }
    }
}
