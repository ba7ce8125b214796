using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Upload File completed event args
    /// </summary>
    public class UploadFilecompletedEventArgs
    {
        /// <summary>
        /// 上傳回傳的uploadId
        /// </summary>
        public String uploadId;
        /// <summary>
        /// 判斷upload是否以取消
        /// </summary>
        public bool isCancel;
        /// <summary>
        /// 判斷upload有例外
        /// </summary>
        public Exception ex;
    }
}
