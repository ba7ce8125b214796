/*
 * Uploads a set of files in one multipart/form-data POST tagged with an upload id, reporting
 * progress, cancellation and the result through two events. upload computes the exact body length
 * with CountPostStream, then streams the same parts with WritePostStream, and the server's text
 * reply becomes the returned upload id. The URL comes from a CDlpServer or from the ip, port and
 * path given to the other constructor. One progress args object and one completed args object are
 * reused for every event, and the cancel flag stays set once set. upload runs directly, on a new
 * thread through uploadAsync, or inside a modal dialog through uploadWithUI.
 */
using System;
using System.Text;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using System.Net;
using System.IO;
using System.Collections.Specialized;
using UploadProgressChangedEventHandler = ClientStub_CSharp.com.lanmeno.clientstub.client.form.UploadProgressChangedEventHandler;
using UploadFileCompletedEventHandler = ClientStub_CSharp.com.lanmeno.clientstub.client.form.UploadFileCompletedEventHandler;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class UploadFilesByUploadIDAPI : IUploadDialogOwner
    {
        // ip
        private String ip;
        // port
        private int port;
        // uploadWebPath
        private String uploadWebPath;
        // dlpServer
        private CDlpServer dlpServer;
        // filenames
        private String[] filenames;
        // uploadId
        private String uploadId;
        // Progress event args
        private form.UploadProgressChangedEventArgs progressEventArgs;
        // Completed event args
        private UploadFilecompletedEventArgs completedEventArgs;
        // 取消使用
        private bool isCancelAsync;

        /// <summary>
        /// Upload Progress event
        /// </summary>
        public event UploadProgressChangedEventHandler uploadProgressChangedEventHandler;

        /// <summary>
        /// Upload File completed event
        /// </summary>
        public event UploadFileCompletedEventHandler uploadFileCompletedEventHandler;

        /// <summary>
        /// Builds an uploader that targets ip, port and path directly. dlpServer stays null, so
        /// prepareUploadUrl composes the URL itself. Any handlers passed in are attached to the
        /// events. filenames must not be null, because its Length is read here for fileCount.
        /// </summary>
        public UploadFilesByUploadIDAPI(String ip_str, int port_int, String uploadWebPath_str, String[] filenames_ary, string uploadId_str, UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null)
        {
            ip = ip_str;
            port = port_int;
            uploadWebPath = uploadWebPath_str;
            filenames = filenames_ary;
            uploadId = uploadId_str;

            // Progress event args
            progressEventArgs = new form.UploadProgressChangedEventArgs();
            progressEventArgs.fileCount = filenames.Length;

            // Completed event args
            completedEventArgs = new UploadFilecompletedEventArgs();

            // 事件Handler
            if (progressHandler != null)
            {
                this.uploadProgressChangedEventHandler += progressHandler;
            }

            if (completedHandler != null)
            {
                this.uploadFileCompletedEventHandler += completedHandler;
            }
        }

        /// <summary>
        /// Builds an uploader whose URL comes from the given server object; ip, port and path are
        /// left unset and unused.
        /// </summary>
        public UploadFilesByUploadIDAPI(CDlpServer server, String[] filenames_ary, string uploadId_str, UploadProgressChangedEventHandler progressHandler = null, UploadFileCompletedEventHandler completedHandler = null)
        {
            dlpServer = server;
            filenames = filenames_ary;
            uploadId = uploadId_str;

            // Progress event args
            progressEventArgs = new form.UploadProgressChangedEventArgs();
            progressEventArgs.fileCount = filenames.Length;

            // Completed event args
            completedEventArgs = new UploadFilecompletedEventArgs();

            // 事件Handler
            if (progressHandler != null)
            {
                this.uploadProgressChangedEventHandler += progressHandler;
            }

            if (completedHandler != null)
            {
                this.uploadFileCompletedEventHandler += completedHandler;
            }
        }

        /// <summary>
        /// 上傳時，依據不同的http連線設定，回傳對應的url。
        /// </summary>
        /// <returns></returns>
        public String prepareUploadUrl()
        {
            if (dlpServer != null)
            {
                return dlpServer.prepareUploadUrl();
            }
            else
            {
                // For example, with port 80 in AUTO mode, an SSL port of 443 gives https on 443
                // and an SSL port of 0 leaves http on 80, while any other protocol setting gives
                // https on 80.
                String uploadUrl = "http://" + ip + ":" + port + uploadWebPath;
                // Plain http, or https on the SSL port once one is known; the Https setting uses
                // https on the plain port.
                if (ClientStub.httpProtocol == HttpProtocol.AUTO)
                {
                    if (BaseAPI_SSL.SSLPort > 0)
                    {
                        uploadUrl = "https://" + ip + ":" + BaseAPI_SSL.SSLPort + uploadWebPath;
                    }
                }
                else
                {
                    uploadUrl = "https://" + ip + ":" + port + uploadWebPath;
                }
                return uploadUrl;
            }
        }

        /// <summary>
        /// 上傳檔案(使用Upload Dialog)
        /// </summary>
        /// <param name="owner">The win32 window that owns the upload dialog.</param>
        /// <returns></returns>
        public String uploadWithUI(System.Windows.Forms.IWin32Window owner)
        {
            // The dialog receives this object and is shown modally, so the call blocks until the
            // dialog closes. The id then read is whatever the completed args hold, which is null
            // after a failure or a cancel, or if no upload ran.
            UploadDialog dialog = new UploadDialog();
            dialog.setUploadAPI(this);
            dialog.ShowDialog(owner);
            return completedEventArgs.uploadId;
        }

        /// <summary>
        /// Runs upload on a new thread and returns at once; results, and any exception upload
        /// throws, arrive only through the completed event.
        /// </summary>
        public void uploadAsync()
        {
            // Handlers are raised on this new thread, not on the caller's, so handlers that touch
            // UI controls run off the UI thread.
            System.Threading.Thread thdt = new System.Threading.Thread(() =>
            {
                try
                {
                    upload();
                }
                catch (Exception e)
                {
                    // upload reports its own failures and cancels before it returns, so this
                    // branch only covers exceptions it throws, such as a failure to open the
                    // connection or to get the response.
                    completedEventArgs.uploadId = null;
                    completedEventArgs.ex = e;
                    // 回報action event
                    if (uploadFileCompletedEventHandler != null)
                    {
                        uploadFileCompletedEventHandler(this, completedEventArgs);
                    }
                }
            });
            thdt.Start();
        }

        /// <summary>
        /// 取消在背景執行的上傳動作
        /// </summary>
        public void cancelAsync()
        {
            // This only sets the flag. WritePostStream sees it at its next check, after the
            // current item or chunk, and upload then reports a cancel instead of reading a
            // response.
            this.isCancelAsync = true;
        }

        /// <summary>
        /// 當因為訪問的https連線時，要存取的目標主機之Https憑證碼可能未經過信任的認證機構認證，
        /// 此時會導致https連線異常無法連線 (可用瀏覽器存取Https網站時會異常，點選憑證內容)，
        /// 註冊ValidatingEvent事件－CheckValidationResult依平台的憑證驗證結果決定是否接受該Https憑證碼，
        /// 只有在沒有任何憑證錯誤時才允許連線，如下： 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Writes the body in the same order and with the same templates as CountPostStream, so the
        /// two must change together or the bytes written will not match ContentLength.
        /// </summary>
        private void WritePostStream(Stream reqStream, string[] filePaths, NameValueCollection formData, string boundary)
        {
            // Each field part is a newline, the dashed boundary, a Content-Disposition line that
            // names the field, a blank line and the value, all encoded as UTF-8.
            string formdataTemplate = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\";" + Environment.NewLine + Environment.NewLine + "{1}";

            byte[] formitembytes;
            foreach (string key in formData.Keys)
            {
                formitembytes = System.Text.Encoding.UTF8.GetBytes(String.Format(formdataTemplate, key, formData[key]));

                // 寫入資料
                reqStream.Write(formitembytes, 0, formitembytes.Length);

                // 回報action event
                progressEventArgs.BytesUploads += formitembytes.Length;
                if (uploadProgressChangedEventHandler != null)
                {
                    uploadProgressChangedEventHandler(this, progressEventArgs);
                    // Once cancel is set it stays set: a handler can raise it through isCancel,
                    // but a later false from the handler cannot clear it.
                    if (!isCancelAsync)
                    {
                        isCancelAsync = progressEventArgs.isCancel;
                    }
                }

                // A cancel stops writing right after the current field, so later fields and all
                // files are not written.
                if (isCancelAsync)
                {
                    return;
                }
            }

            foreach (string filePath in filePaths)
            {
                if (isCancelAsync)
                {
                    return;
                }

                FileInfo fileInfo = new FileInfo(filePath);
                if (ClientStub.isDebug())
                {
                    ClientStub.debug("[UploadFileByUploadIDAPI] send file: " + filePath + ", length: " + fileInfo.Length);
                }

                string fileHeader = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + Environment.NewLine + "Content-Type: application/octet-stream" + Environment.NewLine + Environment.NewLine;
                // Every file goes under the same field name DSFILE, with its full local path as
                // the filename.
                byte[] fileHeaderbytes = System.Text.Encoding.UTF8.GetBytes(String.Format(fileHeader, "DSFILE", fileInfo.FullName));
                reqStream.Write(fileHeaderbytes, 0, fileHeaderbytes.Length);

                // 回報action event
                progressEventArgs.uploadFile = filePath;
                progressEventArgs.BytesUploads += fileHeaderbytes.Length;
                if (uploadProgressChangedEventHandler != null)
                {
                    uploadProgressChangedEventHandler(this, progressEventArgs);
                    if (!isCancelAsync)
                    {
                        isCancelAsync = progressEventArgs.isCancel;
                    }
                }
                if (isCancelAsync)
                {
                    return;
                }

                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    // File content is copied in 10 KB chunks, with one progress event after each
                    // chunk.
                    byte[] buffer = new byte[10 * 1024];
                    int bytesRead = 0;
                    long totalRead = 0;
                    int quota = 1;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        reqStream.Write(buffer, 0, bytesRead);
                        totalRead += bytesRead;

                        // 回報action event
                        progressEventArgs.BytesUploads += bytesRead;
                        if (uploadProgressChangedEventHandler != null)
                        {
                            uploadProgressChangedEventHandler(this, progressEventArgs);
                            if (!isCancelAsync)
                            {
                                isCancelAsync = progressEventArgs.isCancel;
                            }
                        }

                        if (isCancelAsync)
                        {
                            return;
                        }

                        // quota marks the next whole megabyte. Once totalRead passes 1,048,576
                        // bytes, quota becomes 2, so with debug on, a byte count is logged about
                        // once per megabyte.
                        if (totalRead > (quota * 1024 * 1024))
                        {
                            quota++;
                            if (ClientStub.isDebug())
                            {
                                ClientStub.debug("[UploadFileByUploadIDAPI] send bytes: " + totalRead);
                            }
                        }
                    }
                }
                if (ClientStub.isDebug())
                {
                    ClientStub.debug("[UploadFileByUploadIDAPI] send completed. ({0})", filePath);
                }
            }

            // The closing boundary ends with two extra dashes, which mark the end of the multipart
            // body.
            byte[] lastBoundaryBytes = System.Text.Encoding.UTF8.GetBytes(Environment.NewLine + "--" + boundary + "--");
            reqStream.Write(lastBoundaryBytes, 0, lastBoundaryBytes.Length);

            // 回報action event
            progressEventArgs.BytesUploads += lastBoundaryBytes.Length;
            if (uploadProgressChangedEventHandler != null)
            {
                uploadProgressChangedEventHandler(this, progressEventArgs);
                if (!isCancelAsync)
                {
                    isCancelAsync = progressEventArgs.isCancel;
                }
            }
        }

        /// <summary>
        /// Builds every non-file part in a memory stream to get its exact UTF-8 byte length, and
        /// adds each file's size from FileInfo instead of reading the file. For example, two files
        /// of 1,000 and 2,000 bytes give 3,000 plus the length of the fields, both file headers and
        /// the closing boundary.
        /// </summary>
        private long CountPostStream(string[] filePaths, NameValueCollection formData, string boundary)
        {
            long totalBytes = 0;

            // formdata
            Stream memoryStream = new System.IO.MemoryStream();

            string formdataTemplate = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\";" + Environment.NewLine + Environment.NewLine + "{1}";
            byte[] formitembytes;
            foreach (string key in formData.Keys)
            {
                formitembytes = System.Text.Encoding.UTF8.GetBytes(String.Format(formdataTemplate, key, formData[key]));
                memoryStream.Write(formitembytes, 0, formitembytes.Length);
            }

            foreach (string filePath in filePaths)
            {
                // FileInfo.Length throws for a missing file, so such a file stops upload here,
                // before the request stream is opened.
                FileInfo fileInfo = new FileInfo(filePath);

                string headerTemplate = Environment.NewLine + "--" + boundary + Environment.NewLine + "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + Environment.NewLine + "Content-Type: application/octet-stream" + Environment.NewLine + Environment.NewLine;
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(string.Format(headerTemplate, "DSFILE", fileInfo.FullName));
                memoryStream.Write(headerbytes, 0, headerbytes.Length);

                totalBytes += fileInfo.Length;
            }

            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes(Environment.NewLine + "--" + boundary + "--");
            memoryStream.Write(boundarybytes, 0, boundarybytes.Length);

            // memoryStream.Length now holds the byte count of all fields, file headers and the
            // closing boundary.
            totalBytes += memoryStream.Length;

            // 關閉
            memoryStream.Close();

            return totalBytes;
        }

        public String upload()
        {
            DateTime startDate = DateTime.Now;
            // ServerCertificateValidationCallback is a static setting, so from here on this
            // callback applies to every HTTPS request the process makes, not only to this upload.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);

            NameValueCollection formData = new NameValueCollection();

            String uploadFilePath = prepareUploadUrl();

            if (ClientStub.isDebug())
            {
                ClientStub.log("[ClientStubTrace] [request] ({0}) [method] ({1})", uploadFilePath, "UploadFilesByUploadID");
            }

            // The boundary uses the current tick count in hex, so it differs from one call to the
            // next.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            WebRequest req = WebRequest.Create(uploadFilePath);
            // A value of -1 means no timeout, so a long upload is never cut off by elapsed time.
            req.Timeout = -1;
            if (req is HttpWebRequest)
            {
                ((HttpWebRequest)req).ReadWriteTimeout = -1;
            }
            req.Proxy = ClientStub.SystemProxy;
            ((HttpWebRequest)req).ServicePoint.Expect100Continue = false;
            ((HttpWebRequest)req).ServicePoint.UseNagleAlgorithm = false;
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            formData.Clear();
            formData.Add("method", "UploadFile");
            formData.Add("uploadid", uploadId);
            // The exact length must be set before the request stream is opened, and closing the
            // stream before that many bytes have been written throws, which the catch below
            // handles.
            req.ContentLength = CountPostStream(this.filenames, formData, boundary);
            // Above 100 MB the body is sent without first being buffered in memory, which works
            // because an exact ContentLength is already set.
            if (req.ContentLength > 100 * 1024 * 1024 && req is HttpWebRequest)
            {
                ((HttpWebRequest)req).AllowWriteStreamBuffering = false;
            }

            // 回報action event
            progressEventArgs.totalBytesToUpload = req.ContentLength;
            // This first event carries the total with no bytes uploaded yet, so progressPercentage
            // is still 0, and a handler can already request a cancel here.
            if (uploadProgressChangedEventHandler != null)
            {
                uploadProgressChangedEventHandler(this, progressEventArgs);
                if (!this.isCancelAsync)
                {
                    this.isCancelAsync = progressEventArgs.isCancel;
                }
            }
            // Even when a handler has already asked to cancel, the stream is opened and
            // WritePostStream writes the first field before it stops.
            Stream reqStream = req.GetRequestStream();
            WritePostStream(reqStream, this.filenames, formData, boundary);

            try
            {
                // After a cancel the body is shorter than ContentLength, so Close can throw. That
                // exception is ignored when the upload was cancelled and is reported as a failure
                // otherwise.
                reqStream.Close();
            }
            catch (Exception e)
            {
                if (!this.isCancelAsync)
                {
                    this.completedEventArgs.uploadId = null;
                    this.completedEventArgs.ex = e;
                    // 回報action event
                    if (uploadFileCompletedEventHandler != null)
                    {
                        uploadFileCompletedEventHandler(this, this.completedEventArgs);
                    }

                    return null;
                }
            }

            // A cancel is reported with isCancel true and no response is read.
            if (this.isCancelAsync)
            {
                this.completedEventArgs.uploadId = null;
                this.completedEventArgs.isCancel = true;
                // 回報action event
                if (uploadFileCompletedEventHandler != null)
                {
                    uploadFileCompletedEventHandler(this, this.completedEventArgs);
                }

                return null;
            }

            // The response is closed so its connection is freed for the next request.
            string ret;
            using (WebResponse resp = req.GetResponse())
                ret = new StreamReader(resp.GetResponseStream()).ReadToEnd();
            if (ClientStub.isDebug())
            {
                TimeSpan costTime = DateTime.Now - startDate;
                ClientStub.log("[ClientStubTrace] [request] ({0}) [method] ({1}) upload_id({2}) costTime:({3} ms)", uploadFilePath, "UploadFilesByUploadID", ret, costTime.TotalMilliseconds);
            }

            // 1: failed
            if (ret == null || ret.Equals("") || ret.Equals("1"))
            {
                completedEventArgs.uploadId = null;
                // A failure is reported through the completed event with a generic exception, and
                // upload returns null.
                completedEventArgs.ex = new Exception("Upload failed!");
                // 回報action event
                if (uploadFileCompletedEventHandler != null)
                {
                    uploadFileCompletedEventHandler(this, completedEventArgs);
                }
                return null;
            }

            // Any other reply text is taken as the upload id, stored in the completed args and
            // returned.
            completedEventArgs.uploadId = ret;
            // 回報action event
            if (uploadFileCompletedEventHandler != null)
            {
                uploadFileCompletedEventHandler(this, completedEventArgs);
            }
            return ret;
        }
    }
}
