/*
 * Fetches the signature string of a named config file: the name is posted as "filename" and the
 * reply is stored as is in fileSignature.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetClientConfig5FileSignatureAPI : BaseAPI
    {

        string filename;
        public string fileSignature;

        public GetClientConfig5FileSignatureAPI(string ip_str, int port_int, string webPath_str, string filename_str)
            : base(ip_str, port_int, webPath_str, "GetClientConfig5FileSignature")
        {
            filename = filename_str;
        }

        /// <summary>
        /// Works like the ip and port form, except that http_str goes to the matching base
        /// constructor. The request and reply handling are the same.
        /// </summary>
        public GetClientConfig5FileSignatureAPI(string http_str, string webPath_str, string filename_str)
            : base(http_str, webPath_str, "GetClientConfig5FileSignature")
        {
            filename = filename_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("filename", filename);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            fileSignature = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
