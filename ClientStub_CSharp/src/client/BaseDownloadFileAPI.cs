/*
 * Downloads one file from the server to a local path in one of three ways: blocking, through a
 * modal DownloadDialog, or asynchronously with progress sent to that dialog. Subclasses supply
 * methodName for trace logs and getUrlPath for the server-side path. prepareUrl joins that path
 * onto a base address, taken from a CDlpServer when one was given and otherwise from ip and port.
 * getDownloadFilename picks the local target, and its result is kept in download_filename so
 * callers and the dialog can find the file afterwards. cancelAsync only reaches a transfer started
 * by downloadAsync.
 */
using System;
using System.Windows.Forms;
using System.Net;
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using System.IO;
using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public abstract class BaseDownloadFileAPI
    {
        protected string ip;
        protected int port;
        protected string webPath;
        /// <summary>
        /// Set only by the CDlpServer constructor; when non-null it takes precedence over ip and
        /// port in prepareUrl.
        /// </summary>
        protected CDlpServer dlpServer;

        protected string destPath;
        protected string filename;

        /// <summary>
        /// Filled by download and downloadAsync with the local path actually used, so it stays null
        /// until one of them runs.
        /// </summary>
        public string download_filename;

        public abstract string methodName();
        public abstract string getUrlPath();

        /// <summary>
        /// Kept so cancelAsync can reach the running async transfer.
        /// </summary>
        private System.Net.WebClient asyncClient;

        public BaseDownloadFileAPI(string ip_str, int port_int, string webPath_str, string destPath_str, string filename_str)
        {
            this.ip = ip_str;
            this.port = port_int;
            this.webPath = webPath_str;

            this.destPath = destPath_str;
            this.filename = filename_str;
        }

        public BaseDownloadFileAPI(CDlpServer server, string destPath_str, string filename_str)
        {
            this.dlpServer = server;

            this.destPath = destPath_str;
            this.filename = filename_str;
        }

        /// <summary>
        /// Joins destPath, the platform separator and filename; for example, C:\tmp and
        /// wjfs_inst.exe give C:\tmp\wjfs_inst.exe on Windows. Subclasses without a destPath
        /// override this.
        /// </summary>
        public virtual string getDownloadFilename()
        {
            return destPath + System.IO.Path.DirectorySeparatorChar + filename;
        }

        public string prepareUrl()
        {
            string urlPath = getUrlPath();
            // getUrlPath may make its own server call and return null or empty; that case becomes
            // an exception before any transfer starts.
            if (urlPath == null || urlPath.Length == 0)
            {
                throw new Exception("Download DS file error! (urlPath is null)");
            }

            if (dlpServer != null)
            {
                return dlpServer.prepareHttp() + urlPath;
            }
            else
            {
                String url = "http://" + ip + ":" + port + urlPath;
                switch (ClientStub.httpProtocol)
                {
                    case HttpProtocol.AUTO:
                        if (BaseAPI_SSL.SSLPort > 0)
                        {
                            url = "https://" + ip + ":" + BaseAPI_SSL.SSLPort + urlPath;
                        }
                        break;
                    default:
                        url = "https://" + ip + ":" + port + urlPath;
                        break;
                }
                return url;
            }
        }

        public virtual void download()
        {
            // Timing starts before prepareUrl, so the logged cost includes any server round trip
            // made to resolve the URL path.
            DateTime begTime = DateTime.Now;

            System.Net.WebClient webClient = new System.Net.WebClient();
            webClient.Proxy = ClientStub.SystemProxy;

            string url = prepareUrl();
            if (ClientStub.isDebug())
            {
                ClientStub.log("[ClientStubTrace] [request] ({0}) [method] ({1})", url, methodName());
            }
            download_filename = getDownloadFilename();
            // DownloadFile blocks until the transfer ends and throws on network or file errors.
            // The existence check below catches a return that left no file behind.
            webClient.DownloadFile(url, download_filename);
            bool exist = System.IO.File.Exists(download_filename);
            if (ClientStub.isDebug())
            {
                TimeSpan tSpan = DateTime.Now - begTime;
                ClientStub.log("[ClientStubTrace] [response] ({0}) [method] ({1}) filename({2}) exist({3}) costTime:({4} ms)", url, methodName(), download_filename, exist, tSpan.TotalMilliseconds);
            }
            if (!exist)
            {
                throw new Exception("Download DS file error!");
            }
        }

        /// <summary>
        /// Shows a modal DownloadDialog that has been handed this object, and returns -1 if the
        /// dialog reports cancel, else 0. A null owner shows the dialog without a parent window.
        /// </summary>
        public virtual int downloadWithUI(System.Windows.Forms.IWin32Window owner)
        {
            DownloadDialog downloadDialog = new DownloadDialog();
            downloadDialog.setDownloadAPI(this);
            if (owner != null)
            {
                downloadDialog.ShowDialog(owner);
            }
            else
            {
                downloadDialog.ShowDialog();
            }
            if (downloadDialog.isCancel)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Returns as soon as the transfer starts. Transfer errors reach the dialog through the
        /// completion event, while a failure in prepareUrl still throws here.
        /// </summary>
        public virtual void downloadAsync(DownloadDialog dialog)
        {
            if (ClientStub.isDebug())
            {
                // The traced address is always the http form built from ip and port, whatever
                // prepareUrl later picks.
                ClientStub.log("[ClientStubTrace] [request] ({0}) webPath({1}) [method] ({2})", "http://" + ip + ":" + port, webPath, methodName());
            }

            asyncClient = new System.Net.WebClient();
            asyncClient.Proxy = ClientStub.SystemProxy;

            string url = prepareUrl();
            download_filename = getDownloadFilename();

            dialog.setDownloadFilename(download_filename);
            // Both handlers are attached before DownloadFileAsync starts, so no progress or
            // completion event is raised before they are in place.
            asyncClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(dialog.downloadProgressChanged);
            asyncClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(dialog.downloadFileCompleted);
            asyncClient.DownloadFileAsync(new Uri(url), download_filename);
        }

        public virtual void cancelAsync()
        {
            // Does nothing when no async download was started. Nulling the field makes a second
            // call a no-op as well.
            if (asyncClient != null)
            {
                asyncClient.CancelAsync();
                asyncClient = null;
            }
        }
    }
}
