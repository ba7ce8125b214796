/*
 * Posts a session logout with client info and session ID. Only addParameter is overridden, so
 * reply handling is left to BaseAPI.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class Logout2API : BaseAPI
    {
	    private string sessionID;
	    private CClientInfo clientInfo;
	
	    public Logout2API(string ip_str, int port_int, string webPath_str,
	        CClientInfo clientInfo_class, string sessionID_str)
            : base(ip_str, port_int, webPath_str, "Logout2")
	    {
		    this.clientInfo = clientInfo_class;
		    this.sessionID = sessionID_str;
	    }
	
	    public override void addParameter(CHttpClient httpClient)
	    {
		    base.addParameter(httpClient);
		    httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		    // The key is 'sessionID' with a capital ID, as in the keep-alive request.
		    httpClient.PostItems.Add("sessionID",this.sessionID);
	    }
    }
}
