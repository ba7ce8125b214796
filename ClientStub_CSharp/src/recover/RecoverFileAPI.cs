/*
 * Asks the server to recover one file for an account. It posts fileID, fileName and
 * recoverAccountID exactly as given and stores the raw reply text in resultMsg.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
    public class RecoverFileAPI : BaseAPI
    {
        private String fileID;
        private String fileName;
        private String recoverAccountID;
        
        public String resultMsg;
        
        public RecoverFileAPI(String ip_str, int port_int, String webPath_str, String fileID_str, String fileName_str, String recoverAccountID_str)
            : base(ip_str, port_int, webPath_str, "RecoverFile")
        {
            this.fileID = fileID_str;
            this.fileName = fileName_str;
            this.recoverAccountID = recoverAccountID_str;
        }
        /// <summary>
        /// The base parameters are added first, then the three file values. A null value is passed
        /// to PostItems.Add unchanged.
        /// </summary>
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("fileID", fileID);
            httpClient.PostItems.Add("fileName", fileName);
            httpClient.PostItems.Add("recoverAccountID", recoverAccountID);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // The reply is not interpreted; the caller must read resultMsg to learn the outcome.
            resultMsg = resultPV.GetResultMsg();
        }
    }
}
