/*
 * Asks how many hash codes the server holds for one app, posting appName under the key "appID" and
 * parsing the reply as an int.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetAppHashCodeCountAPI : BaseAPI
    {

        string appName;
        public int count;

        public GetAppHashCodeCountAPI(string ip_str, int port_int, string webPath_str, string appName_str)
            : base(ip_str, port_int, webPath_str, "GetAppHashCodeCount")
        {
            this.appName = appName_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("appID", appName);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse throws on empty or non-numeric text, and count keeps its old value.
            count = int.Parse(resultPV.GetResultMsg());
        }
    } // end of class GetAppHashCodeCountAPI
} // end of com.lanmeno.clientstub.client
