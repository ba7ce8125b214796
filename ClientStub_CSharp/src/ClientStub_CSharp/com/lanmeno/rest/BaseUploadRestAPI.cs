using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using UploadProgressChangedEventHandler = ClientStub_CSharp.com.lanmeno.clientstub.client.form.UploadProgressChangedEventHandler;
using UploadFileCompletedEventHandler = ClientStub_CSharp.com.lanmeno.clientstub.client.form.UploadFileCompletedEventHandler;
using UploadProgressChangedEventArgs = ClientStub_CSharp.com.lanmeno.clientstub.client.form.UploadProgressChangedEventArgs;

namespace ClientStub_CSharp.com.lanmeno.rest
{
    /// <summary>
    /// A multipart call to the WJIP server: the form fields of prepareFormData() and the files under one
    /// field name are POSTed to url/path; the JSON reply is read as in BaseRestAPI.
    /// </summary>
    public class BaseUploadRestAPI : BaseRestAPI
    {
        protected string fileField;
        protected string[] filenames;

        public event UploadProgressChangedEventHandler uploadProgressChangedEventHandler;
        public event UploadFileCompletedEventHandler uploadFileCompletedEventHandler;

        public BaseUploadRestAPI()
        {
        }

        public BaseUploadRestAPI(string url, string path, string fileField, string filename,
            UploadProgressChangedEventHandler progressHandler, UploadFileCompletedEventHandler completedHandler)
            : this(url, path, fileField, new string[] { filename }, progressHandler, completedHandler)
        {
        }

        public BaseUploadRestAPI(string url, string path, string fileField, string[] filenames,
            UploadProgressChangedEventHandler progressHandler, UploadFileCompletedEventHandler completedHandler)
            : base(url, path)
        {
            this.fileField = fileField;
            this.filenames = filenames;
            if (progressHandler != null)
                this.uploadProgressChangedEventHandler += progressHandler;
            if (completedHandler != null)
                this.uploadFileCompletedEventHandler += completedHandler;
        }

        virtual protected void prepareFormData(NameValueCollection formData)
        {
        }

        override public void doPost()
        {
            DateTime beginTime = DateTime.Now;
            string requestUrl = prepareUrl();
            UploadFilecompletedEventArgs completedArgs = new UploadFilecompletedEventArgs();
            try
            {
                NameValueCollection formData = new NameValueCollection();
                prepareFormData(formData);

                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                MemoryStream body = new MemoryStream();
                foreach (string key in formData.AllKeys)
                {
                    foreach (string value in formData.GetValues(key))
                    {
                        writeString(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + value + "\r\n");
                    }
                }
                foreach (string filename in filenames)
                {
                    writeString(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" +
                        Path.GetFileName(filename) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    byte[] content = File.ReadAllBytes(filename);
                    body.Write(content, 0, content.Length);
                    writeString(body, "\r\n");
                }
                writeString(body, "--" + boundary + "--\r\n");

                if (ClientStub.isTrace())
                    ClientStub.log("[ClientStubTrace] [request] ({0}) files({1})", requestUrl, String.Join(",", filenames));

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(requestUrl);
                req.Method = "POST";
                req.ContentType = "multipart/form-data; boundary=" + boundary;
                req.Timeout = ClientStub.WebRequestTimeout;
                req.Proxy = ClientStub.SystemProxy;
                req.ContentLength = body.Length;

                UploadProgressChangedEventArgs progressArgs = new UploadProgressChangedEventArgs();
                progressArgs.fileCount = filenames.Length;
                progressArgs.totalBytesToUpload = body.Length;
                using (Stream s = req.GetRequestStream())
                {
                    byte[] buffer = body.GetBuffer();
                    for (int offset = 0; offset < body.Length; offset += 10 * 1024)
                    {
                        int count = (int)Math.Min(10 * 1024, body.Length - offset);
                        s.Write(buffer, offset, count);
                        progressArgs.BytesUploads = offset + count;
                        if (uploadProgressChangedEventHandler != null)
                            uploadProgressChangedEventHandler(this, progressArgs);
                    }
                }

                string responseJson;
                using (WebResponse resp = req.GetResponse())
                using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    responseJson = sr.ReadToEnd();
                }
                handleResponseJson(requestUrl, responseJson, beginTime);
            }
            catch (Exception ex)
            {
                completedArgs.ex = ex;
                if (uploadFileCompletedEventHandler != null)
                    uploadFileCompletedEventHandler(this, completedArgs);
                throw;
            }
            if (uploadFileCompletedEventHandler != null)
                uploadFileCompletedEventHandler(this, completedArgs);
        }

        private static void writeString(Stream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
