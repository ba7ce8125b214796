/*
 * Looks up a server by instance ID. It posts instanceID and fills the public connection fields
 * from the reply.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.probe
{
    public class LookupByInstanceIDAPI : BaseAPI
    {
        private String instanceID;
        
        public String ip;
        public int port;
        public String webRoot;
        public int testServer;
        public int serverState;
        
        public LookupByInstanceIDAPI(String ip_str, int port_int, String webPath_str, String instanceID_str)
            : base(ip_str, port_int, webPath_str, "LookupByInstanceID")
        {
            this.instanceID = instanceID_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("instanceID", instanceID);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            String str = resultPV.GetResultMsg();
            // An empty reply leaves every field at its default. Otherwise the reply must hold five
            // ';'-separated fields: "h;8080;Root;0;1" sets ip "h", port 8080, webRoot "Root",
            // testServer 0 and serverState 1.
            if (str.Length != 0)
            {
                // Fewer than five fields throws IndexOutOfRangeException. A port, testServer or
                // serverState that is not numeric throws FormatException.
                String[] strArr = str.Split(";".ToCharArray());
                this.ip = strArr[0];
                this.port = Convert.ToInt32(strArr[1]);
                this.webRoot = strArr[2];
                this.testServer = Convert.ToInt32(strArr[3]);
                this.serverState = Convert.ToInt32(strArr[4]);
            }
        }
    }
}
