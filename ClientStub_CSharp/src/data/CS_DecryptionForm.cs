using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.data
{
    /// <summary>
    /// Data for a decryption request: when it is wanted, why, the starting group and the files.
    /// </summary>
    public class CS_DecryptionForm
    {
        public long mDemandDate;    // 若在 Token 檔案中, 每單位時間為 0.1 秒, 一次類推 Winform 這邊單位為 1 秒
        /// <summary>
        /// 可以為 null or ""
        /// </summary>
        public string mReason;
        /// <summary>
        /// 必填, 如果是太上層管理員, 則填該子公司 LDAP 配置位置與管理員名稱and密碼
        /// <para>一般情況則依照專案配置而定, 可參考 ProjectConstants</para>
        /// </summary>
        public CS_DSGroup mStartGroup;
        /// <summary>
        /// One entry per requested file.
        /// </summary>
        public List<CS_RequestFileInfo> mRequestFileInfos;
    }
}
