/*
 * Holds the per-event logging switches sent by the server and fills them from a
 * semicolon-separated string of flags. Parse writes the fields, and callers read the public
 * booleans after it returns.
 */
using System;

namespace ClientStub_CSharp
{
    //本类用于存储从服务端发过来的解析 (加密会话)日志记录打印的设置
    public class ClientEvtLogSetting
    {
        public bool logCreateFile;//打印创建文件的记录
        public bool logOpenFile;//打印打开文件的记录
        public bool logCloseFile;//打印关闭文件的记录
        public bool logEditFile;//打印编辑文件的记录
        public bool logRenameFile;//打印文件改名的记录
        public bool logPrintFile;//打印打印文件的记录
        public bool logDeleteFile;//打印删除文件的记录
        public bool logCopyFile;//打印拷贝文件的记录
        public bool logEncryptFile;//打印加密文件的记录

        /// <summary>
        /// Expects exactly seven fields in the order create, open, close, edit, rename, print,
        /// delete. A field becomes true only when it is exactly "Y" (case-sensitive), so "y", " Y"
        /// or an empty field gives false. For example, "Y;N;N;Y;N;N;Y" sets create, edit and delete
        /// to true and the other four to false.
        /// </summary>
        public void Parse(string data) 
        {
            string[] results = data.Split(';');
            // The count is checked before any field is written, so a rejected string leaves every
            // flag as it was. A trailing separator, as in "Y;Y;Y;Y;Y;Y;Y;", yields eight parts and
            // is rejected.
            if (results != null && results.Length == 7)
            {
                if (results[0].Equals("Y"))//打印创建文件的记录
                {
                    logCreateFile = true;
                }
                else 
                {
                    logCreateFile = false;
                }

                if (results[1].Equals("Y"))//打印打开文件的记录
                {
                    logOpenFile = true;
                }
                else
                {
                    logOpenFile = false;
                }

                if (results[2].Equals("Y"))//打印关闭文件的记录
                {
                    logCloseFile = true;
                }
                else
                {
                    logCloseFile = false;
                }

                if (results[3].Equals("Y"))//打印编辑文件的记录
                {
                    logEditFile = true;
                }
                else
                {
                    logEditFile = false;
                }

                if (results[4].Equals("Y"))//打印文件改名的记录
                {
                    logRenameFile = true;
                }
                else
                {
                    logRenameFile = false;
                }

                if (results[5].Equals("Y"))//打印打印文件的记录
                {
                    logPrintFile = true;
                }
                else
                {
                    logPrintFile = false;
                }

                if (results[6].Equals("Y"))//打印删除文件的记录
                {
                    logDeleteFile = true;
                }
                else
                {
                    logDeleteFile = false;
                }
            }
            else 
            {
                // Failure is reported only through this general exception, which does not include
                // the received string.
                throw new System.Exception("Parse ClientEvtLogSetting object fail!");
            }          
        }
    }
}
