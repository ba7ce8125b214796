/*
 * Sends a "GenerateOrgtreeXML" request with no items beyond those of the base class, and stores
 * the reply, parsed as an integer, in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class GenerateOrgtreeXMLAPI : BaseAPI
    {
        public int retCode;

        public GenerateOrgtreeXMLAPI( string ip_str, int port_int, string webPath_str )
            : base( ip_str, port_int, webPath_str, "GenerateOrgtreeXML" )
        {

        }

        public override void handleResult( ProtocolVerifier resultPV )
        {
            retCode = Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
