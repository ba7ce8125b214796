/*
 * Asks the server for the AD domain type and stores it as an integer in type.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetADDomainTypeAPI : BaseAPI
    {
        public int type;

        public GetADDomainTypeAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetADDomainType")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Convert.ToInt32 throws on non-numeric text, while a null message gives 0.
            type = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
