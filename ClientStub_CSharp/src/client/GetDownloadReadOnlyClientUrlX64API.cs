/*
 * Sends "GetDownloadReadOnlyClientUrlX64" with only the base parameters. The reply text is stored
 * unchanged in url, which is null until a reply is handled.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetDownloadReadOnlyClientUrlX64API : BaseAPI
    {

        public string url;

        public GetDownloadReadOnlyClientUrlX64API(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetDownloadReadOnlyClientUrlX64")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            url = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
