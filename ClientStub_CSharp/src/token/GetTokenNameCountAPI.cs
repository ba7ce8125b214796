/*
 * Wraps the GetTokenNameCount request, which posts no extra items, and parses the reply as a
 * single integer into count.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class GetTokenNameCountAPI: BaseAPI
    {
        public int count;

        public GetTokenNameCountAPI(String ip_str, int port_int, String webPath_str):base(ip_str, port_int, webPath_str, "GetTokenNameCount")
        {
        }


        public override void handleResult(ProtocolVerifier resultPV)
        {
            count = Int32.Parse(resultPV.GetResultMsg());
        }
    }
}
