/*
 * Fetches a key string under "GetPrivateKey(1016)". Before storing it in privateKey, it passes the
 * string through decryptWithJavaEncryptStr with a fixed string key.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.client;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetPrivateKeyAPI : BaseAPI
    {

        public string privateKey;

        public GetPrivateKeyAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetPrivateKey(1016)")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            privateKey = resultPV.GetResultMsg();
            privateKey = decryptWithJavaEncryptStr(privateKey, "CHANGE_ME_KEY_16");
        }
    }
} // end of com.lanmeno.clientstub.client
