/*
 * Wraps the CreateToken request: posts a name and description and stores the integer reply in
 * retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class CreateTokenAPI: BaseAPI
    {
        String name;
        String desc;

        public int retCode;

        public CreateTokenAPI(String ip_str, int port_int, String webPath_str, String name_str, String desc_str):base(ip_str, port_int, webPath_str, "CreateToken")
        {
            name = name_str;
            desc = desc_str;
        }


        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // Both items are added on every call with no null check, unlike the optional type
            // items of the sync requests.
            httpClient.PostItems.Add("name", name);
            httpClient.PostItems.Add("desc", desc);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // Int32.Parse throws on null or non-numeric text, so the reply must be a bare integer.
            retCode = Int32.Parse(resultPV.GetResultMsg());
        }
    }

}
