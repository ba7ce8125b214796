/*
 * Triggers the GenerateOrgtreeXMLByThread call and stores the numeric reply in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class GenerateOrgtreeXMLByThreadAPI : BaseAPI
    {
        public int retCode;

        public GenerateOrgtreeXMLByThreadAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GenerateOrgtreeXMLByThread")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A null reply gives 0, and non-numeric text throws.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
