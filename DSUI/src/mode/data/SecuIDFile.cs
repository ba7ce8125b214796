/*
 * Wraps one host key file path and reads its key on demand. getSecuID returns null when the file
 * is missing; otherwise it reads the key through SecuIDCtrl once and caches it in secuID for later
 * calls. The other getters format the file's name, extension, write time, size and folder.
 */
using System;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data
{
    // 作業管理員你送出的審核單,允許使用的SecuIDFILE
    //
    [Serializable]
	public class SecuIDFile : IData
    {
        public string secuID;      // 驗證金鑰key

        public System.IO.FileInfo fileInfo;
        

        // 讀取驗證金鑰
        protected String getKeyFromHostKeyFile(string fullname)
        {
            return new DSShared.com.lanmeno.dsclient.util.SecuIDCtrl().getKeyFromHostKeyFile_New(fullname);
        }

        // 指定檔名
        public SecuIDFile(String filename)
        {
			fileInfo = new System.IO.FileInfo(filename);
        }



        // 取得驗證金鑰
        public String getSecuID()
        {
            // Existence is checked before the cache, so a key already read is not returned once
            // the file is gone. A null read leaves the cache empty and is retried on the next
            // call.
            if (!isExist())
                return null;

            if (secuID != null)
                return secuID;
            secuID = getKeyFromHostKeyFile(fileInfo.FullName);
            return secuID;
        }
        

        // 該檔案是否存在
        public bool isExist()
        {
			return fileInfo.Exists;
        }

        // 檔名
        public String getFileName()
        {       
			return fileInfo.Name;
        }

        // 副檔名
        public String getExt()
        {
			return fileInfo.Extension;
        }

        // 取得檔案時間
        public String getDate()
        {
			return fileInfo.LastWriteTime.ToString("yyyy/MM/dd-HH:mm:ss");
        }

        // 取得檔案大小
        public String getSize()
        {
			// Same thresholds and format as QueryExchangeFile.sizeConvert, e.g. 2048 gives "2 KB".
			long size = fileInfo.Length;
			int[] vv = { 1024 * 1024 * 1024, 1024 * 1024, 1024 };
			String[] ss = { "GB", "MB", "KB" };
			for (int i = 0; i < vv.Length; i++)
			{
				if (size >= vv[i])
				{
					return String.Format("{0:#,##0.##} " + ss[i], ((double)(size) / vv[i]));
				}
			}
			return String.Format("{0} B", size);
        }

        // 取得路徑
        public String getPath()
        {
			return fileInfo.DirectoryName;
        }
    }
}
