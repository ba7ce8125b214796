/*
 * Wraps the ModifyToken request: posts the token id with its new name and description and stores
 * the integer reply in retCode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class ModifyTokenAPI: BaseAPI
    {
        int tokenID;
        String name;
        String desc;

        public int retCode;

        public ModifyTokenAPI(String ip_str, int port_int, String webPath_str, int tokenID_int, String name_str, String desc_str):base(ip_str, port_int, webPath_str, "ModifyToken")
        {
            tokenID = tokenID_int;
            name = name_str;
            desc = desc_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // The id is posted under "tokenid" as decimal text, the same key DeleteTokenAPI uses,
            // and name and desc are posted on every call.
            httpClient.PostItems.Add("tokenid", "" + tokenID);
            httpClient.PostItems.Add("name", name);
            httpClient.PostItems.Add("desc", desc);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            retCode = Int32.Parse(resultPV.GetResultMsg());
        }
    }
}
