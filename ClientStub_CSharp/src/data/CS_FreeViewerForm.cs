using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.data
{
    /// <summary>
    /// Data for a free-viewer request: time window, host and open-count limits, optional password
    /// or MAC lock, ACL, watermark template and files.
    /// </summary>
    public class CS_FreeViewerForm
    {
        public long mStartTime;     //若在 Token 檔案中, 每單位時間為 0.1 秒, 一次類推 Winform 這邊單位為 1 秒
        public long mEndTime;       //若在 Token 檔案中, 每單位時間為 0.1 秒, 一次類推 Winform 這邊單位為 1 秒
        /// <summary>
        /// Host IDs that may open the file.
        /// </summary>
        public string[] mHostIdsLmt;
        /// <summary>
        /// Limits how many times the file may be opened.
        /// </summary>
        public int mOpenTimesLmt;
        /// <summary>
        /// <para>可以為 null/""</para>
        /// </summary>
        public string mReason;
        /// <summary>
        /// 必填, 如果是太上層管理員, 則填該子公司 LDAP 配置位置與管理員名稱and密碼
        /// <para>一般情況則依照專案配置而定</para>
        /// </summary>
        public CS_DSGroup mStartGroup;
        /// <summary>
        /// <para>可以為 null/""</para>
        /// </summary>
        public string mPassword;
        /// <summary>
        /// <para>可以為 null</para>
        /// </summary>
        public string mLockedMacAddress;   // e.g. 00:1A:4D:53:08:78
        /// <summary>
        /// <para>包含 Write 權限, 依照 policyManager.java 取得(目前不會回 readonly)</para>
        /// <para>PolicyManager.Check_OpenWITH_Acl_MaskoutReadOnly()</para>
        /// </summary>
        public int mAcl;
        /// <summary>
        /// 可以為 null or "";
        /// <para>給定內外網Xml檔pathname(輸入Xml檔File絕對路徑即可)</para>
        /// <para>除錯用途檔名不變，例外: watermark_apply_demo.xml</para>
        /// </summary>
        public string mWmTemplate;
        /// <summary>
        /// 提防誰會去用到這麼 Low Level 的 API, 所以不幫忙檢查是否為授權檔
        /// </summary>
        public List<CS_RequestFileInfo> mRequestFileInfos;
    }
}
