/*
 * Carries upload progress, a cancel request and the file count between the uploader and its
 * progress handlers.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Upload Progress event args
    /// </summary>
    public class UploadProgressChangedEventArgs
    {
        public bool isCancel;
        public int fileCount;
        public string uploadFile;
        public long bytesUploads;
        public long totalBytesToUpload;
        public int progressPercentage;

        public Int64 BytesUploads
        {
            get { return bytesUploads; }
            set
            {
                bytesUploads = value;
                // totalBytesToUpload must be set first. For example, 512 of 2048 bytes gives 25.
                progressPercentage = (int)((float)bytesUploads / totalBytesToUpload * 100);
            }
        }
    }
}
