/*
 * Checks that the server answers. Any reply other than the number 1 throws an Exception, and
 * non-numeric text fails first with int.Parse's FormatException.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class IsAliveAPI : BaseAPI
    {

        public IsAliveAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "IsAlive")
        {
        }

public override void handleResult(ProtocolVerifier resultPV) {
        if (int.Parse(resultPV.GetResultMsg()) != 1)
        {
            throw new Exception("Server no response!");
        }
}
    } // end of class IsAliveAPI
} // end of com.lanmeno.clientstub.client
