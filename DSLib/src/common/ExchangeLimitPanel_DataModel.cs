/*
 * Holds the exchange limits that ExchangeLimitPanel fills in, where null or 0 marks an option that
 * is switched off.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System.Collections.Generic;

namespace DSLib.com.lanmeno.dslib.form.common
{
    public class ExchangeLimitPanel_DataModel
    {
        // 指定密钥列表
        public List<IData> secuFileList;

        // 打开次数
        public int openTimes;

        // MAC地址
        public string mac;

        // 密钥保护密码
        public string password;

        // 是否执行密钥文件相关操作
        public bool isSecuList;

        // 是否能打印
        public bool isPrint;

        // 水印模板路径
        public string wmTemplate = "";

        /// <summary>
        /// Gives the starting state of a panel with nothing checked; isPrint and wmTemplate keep
        /// their defaults of false and "".
        /// </summary>
        public ExchangeLimitPanel_DataModel()
        {
            secuFileList = new List<IData>();

            openTimes = 0;
            mac = null;
            password = null;
            isSecuList = false;
        }
    }
}
