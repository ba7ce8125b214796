/*
 * Sends "GetReadOnlyFileLmt" and hands the reply text to a new DateLmt's Parse. Each reply
 * replaces dateLmt with a fresh object rather than updating the existing one.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetReadOnlyFileLmtAPI : BaseAPI
    {

        public DateLmt dateLmt;

        public GetReadOnlyFileLmtAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetReadOnlyFileLmt")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            dateLmt = new DateLmt();
            dateLmt.Parse(resultPV.GetResultMsg());
        }
    } // end of class GetReadOnlyFileLmtAPI
} // end of com.lanmeno.clientstub.client
