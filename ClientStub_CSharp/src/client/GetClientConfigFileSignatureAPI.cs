/*
 * Fetches the signature of a named config file under "GetClientConfigFileSignature". The file name
 * is sent as the "filename" post item and the reply text becomes fileSignature unchanged.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetClientConfigFileSignatureAPI : BaseAPI
    {

        string filename;
        public string fileSignature;

        public GetClientConfigFileSignatureAPI(string ip_str, int port_int, string webPath_str, string filename_str)
            : base(ip_str, port_int, webPath_str, "GetClientConfigFileSignature")
        {
            filename = filename_str;
        }

        /// <summary>
        /// Sends the same request as the ip and port constructor, but the address comes from
        /// http_str through the base overload that takes it.
        /// </summary>
        public GetClientConfigFileSignatureAPI(string http_str, string webPath_str, string filename_str)
            : base(http_str, webPath_str, "GetClientConfigFileSignature")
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
