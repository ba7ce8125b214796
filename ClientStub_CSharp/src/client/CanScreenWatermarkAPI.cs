/*
 * Asks the server whether screen watermarking is allowed and stores the answer in
 * canScreenWatermark.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class CanScreenWatermarkAPI : BaseAPI
    {
        public bool canScreenWatermark;

        public CanScreenWatermarkAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "CanScreenWatermark")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Only the exact reply N yields false; any other text, including an empty one, counts
            // as true.
            canScreenWatermark = !(resultPV.GetResultMsg().Equals("N"));
        }
    }
}
