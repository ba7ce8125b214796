/*
 * Base for the form-posting server calls: each subclass fixes a method name, adds its own form
 * items in addParameter and reads the reply in handleResult. doPost picks the target URL through
 * prepareUrl, posts the items with CHttpClient and checks the reply with ProtocolVerifier. It
 * calls handleResult only when the error code is zero, so results land in public fields of the
 * same instance. doPostAsync runs doPost on a new thread and keeps any exception in
 * workingException, which doPostWithCancelForm rethrows after its modal dialog returns.
 */
using System;
using System.Text;
using System.Threading;

using ClientStub_CSharp.com.lanmeno.clientstub.client.form;
using ClientStub_CSharp.com.lanmeno.rest.exception;

using Newtonsoft.Json;
using System.Security.Cryptography;

namespace ClientStub_CSharp.com.lanmeno.clientstub
{
    public class BaseAPI
    {
        public const int ErrorCode_SC_NOT_IMPLEMENTED = 501;
        public const int ErrorCode_SC_NO_CONTENT = 204;

        /// <summary>
        /// Endpoint sources, each filled by a different constructor; prepareUrl tries httpUrl
        /// first, then dlpServer, then ip, port and webPath.
        /// </summary>
        public String httpUrl = null;
        public String ip = null;
        public int port = 0;
        public String webPath = null;
        public CDlpServer dlpServer = null;
        /// <summary>
        /// Sent as the "method" form item on every post; subclasses pass a fixed name such as
        /// "GetUserTokens".
        /// </summary>
        public String method = null;

        /// <summary>
        /// Holds the URL chosen by the latest doPost or doPost_NoRes; the catch blocks log it, so
        /// it may still be null if prepareUrl itself threw.
        /// </summary>
        public String preparedUrl = null;

        /// <summary>
        /// Both flags are read from ClientStub.isDebug() once, when the instance is created;
        /// methodTrace logs every request and response with timing, methodLog logs only failures.
        /// </summary>
        public Boolean methodLog = ClientStub.isDebug();
        public Boolean methodTrace = ClientStub.isDebug();

        public Boolean keepAlive = true;

		private WorkingCancelDialog workingCancelDialog = null;
        private Exception workingException = null;

        public BaseAPI(String ip_str, int port_int, String webPath_str, String method_str)
        {
            this.ip = ip_str;
            this.port = port_int;
            this.webPath = webPath_str;
            this.method = method_str;
        }

        public BaseAPI(String http_str, String webPath_str, String method_str)
        {
            this.httpUrl = http_str;
            this.webPath = webPath_str;
            this.method = method_str;
        }

        public BaseAPI(CDlpServer server, String method_str)
        {
            this.dlpServer = server;
            this.method = method_str;
        }

        /// <summary>
        /// Subclasses override this and call the base first, so every post carries "method" before
        /// their own items.
        /// </summary>
        virtual public void addParameter(CHttpClient httpClient)
        {
            httpClient.PostItems.Add("method", this.method);
        }

        virtual public String prepareUrl(CHttpClient httpClient)
        {
            if (this.httpUrl != null)
            {
                return this.httpUrl + this.webPath;
            }
            else if (this.dlpServer != null)
            {
                return this.dlpServer.prepareUrl();
            }
            else
            {
                if (ClientStub.httpProtocol == HttpProtocol.HTTP)
                    return "http://" + this.ip + ":" + this.port + this.webPath;
                else
                    return "https://" + this.ip + ":" + this.port + this.webPath;
            }
        }

		virtual public void doPost()
		{
			try
			{
				DateTime beginTime = DateTime.Now;

				CHttpClient httpClient = new CHttpClient(this.keepAlive);

				// The URL is fixed before addParameter runs, so an override of prepareUrl that
				// posts its own request, as BaseAPI_SSL does, finishes before this client is
				// filled.
				this.preparedUrl = prepareUrl(httpClient);

				httpClient.Url = this.preparedUrl;

				addParameter(httpClient);

				httpClient.Type = CHttpClient.PostTypeEnum.Post;

				if (this.methodTrace)
					ClientStub.log("[ClientStubTrace] [request] ({0}) [method] ({1}) ({2})", httpClient.Url, this.method, httpClient.getPostString());

				String resultStr = httpClient.Post();

				if (this.methodTrace)
				{
					TimeSpan ts = DateTime.Now - beginTime;
					ClientStub.log("[ClientStubTrace] [response] ({0}) [method] ({1}) result({2}) costTime:({3} ms)",
							httpClient.Url, this.method, resultStr, ts.TotalMilliseconds);
				}

				// A non-zero error code never reaches handleResult; it becomes a plain Exception,
				// which the catch below logs and rethrows.
				ProtocolVerifier pv = new ProtocolVerifier(resultStr);

				if (pv.GetErrorCode() == 0)
					handleResult(pv);
				else
				{
					if (this.methodLog)
						ClientStub.log("[ClientStubLog] [response] ({0}) [method] ({1}) ProtocolVerifier error.(resultStr:({2})",
							httpClient.Url, this.method, resultStr);

					throw new Exception("Parse DS protocol error!");
				}

			}
			catch (Exception ex)
			{
				if (this.methodLog)
				{
					ClientStub.log("[ClientStubLog] [response] ({0}) [method] ({1}) exception.({2})",
						preparedUrl, this.method, ex.Message);

					ClientStub.log(ex);
				}

				throw ex;
			}

			finally
			{
                // Runs on success and failure alike, so a dialog opened by doPostWithCancelForm is
                // closed once this post ends; without a dialog the field is null and nothing
                // happens.
                if(this.workingCancelDialog != null)
					this.workingCancelDialog.Close();
			}
		}


		/// <summary>
		/// Same request path as doPost, but the reply is discarded: no ProtocolVerifier check, no
		/// handleResult and no dialog close, so only transport errors surface.
		/// </summary>
		virtual public void doPost_NoRes()
		{
			try
			{
				DateTime beginTime = DateTime.Now;

				CHttpClient httpClient = new CHttpClient(this.keepAlive);

				this.preparedUrl = prepareUrl(httpClient);

				httpClient.Url = this.preparedUrl;

                addParameter(httpClient);

				httpClient.Type = CHttpClient.PostTypeEnum.Post;

				if (this.methodTrace)
					ClientStub.log("[ClientStubTrace] [request] ({0}) [method] ({1}) ({2})", httpClient.Url, this.method, httpClient.getPostString());

				httpClient.Post();

				if (this.methodTrace)
				{
					TimeSpan ts = DateTime.Now - beginTime;
					ClientStub.log("[ClientStubTrace] [response] ({0}) [method] ({1}) costTime:({2} ms)",
							httpClient.Url, this.method, ts.TotalMilliseconds);
				}
			}
			catch (Exception ex)
			{
				if (this.methodLog)
				{
					ClientStub.log("[ClientStubLog] [response] ({0}) [method] ({1}) exception.({2})",
						preparedUrl, this.method, ex.Message);

					ClientStub.log(ex);
				}

				throw ex;
			}
		}


        /// <summary>
        /// Empty by default; subclasses parse resultPV.GetResultMsg() into their public fields
        /// here.
        /// </summary>
        virtual public void handleResult(ProtocolVerifier resultPV)
        { }


		/// <summary>
		/// ShowDialog blocks until the dialog closes. An exception stored by doPostAsync is thrown
		/// before the cancel state is read; otherwise the result is true unless the dialog reports
		/// isCancel.
		/// </summary>
		virtual public Boolean doPostWithCancelForm(String message)
		{
            this.workingCancelDialog = new WorkingCancelDialog();
            this.workingCancelDialog.setBaseAPI(this, message);
            this.workingCancelDialog.ShowDialog();

			if (this.workingException != null)
				throw this.workingException;

			return !this.workingCancelDialog.isCancel;
		}

		virtual public void doPostAsync()
		{
			// Exceptions are caught on the worker thread and kept in workingException, because
			// nothing on the calling thread joins the worker.
			Thread newThread = new Thread(() =>
			{
				try
				{
					doPost();
				}
				catch (Exception ex)
				{
					this.workingException = ex;
				}
			});
			newThread.Start();
		}


		public String decryptWithJavaEncryptStr(String textToDecrypt, String key)
		{
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 0x80;
            rijndaelCipher.BlockSize = 0x80;
            byte[] encryptedData = Convert.FromBase64String(textToDecrypt);
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);

            byte[] keyBytes = new byte[0x10];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            Array.Copy(pwdBytes, keyBytes, len);

            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;

            ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
            byte[] plainText = transform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);

            return Encoding.UTF8.GetString(plainText);
		}

		public String encryptForJavaDecryptStr(String textToEncrypt, String key)
		{
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 0x80;
            rijndaelCipher.BlockSize = 0x80;
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[0x10];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = Encoding.UTF8.GetBytes(textToEncrypt);

            return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
		}
	}
}
