namespace ClientStub_CSharp.com.lanmeno.clientstub.data
{
    /// <summary>
    /// A requested file with its path, checksum, size and upload state.
    /// </summary>
    public class CS_RequestFileInfo
    {
        /// <summary>
        /// 絕對路徑, 且都該檔案 1st(依內定順序) 記錄中 hostID 都要與 Server 的 hostID 一致!
        /// </summary>
        public string mFilename;
        /// <summary>
        /// 依據 ACL 是否 ConfidentialReadOnly 或是 不允許修改存檔附加副檔名決定是否計算
        /// <para>若是不允許修改存檔則改計算mFilename再加上.secure</para>
        /// </summary>
        public string mFileMD5;
        /// <summary>
        /// File size.
        /// </summary>
        public long mLength;
        /// <summary>
        /// mUploadState: 0(未詢問該檔上傳狀態), 1(不要上傳), 2(要上傳)
        /// </summary>
        public int mUploadState;
    }
}
