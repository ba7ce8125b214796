/*
 * Wraps the ListUserRoleTokens request: posts the client information and reads the reply, one
 * integer token id per line, into tokenIds.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ListUserRoleTokensAPI: BaseAPI
    {
        CClientInfo clientInfo;

        public int[] tokenIds;
        public ListUserRoleTokensAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class):base(ip_str, port_int, webPath_str, "ListUserRoleTokens")
        {
            clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String[] lines = resultPV.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (lines != null && lines.Length == 1)
            {
                lines = lines[0].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }

            // Unlike the group and user lists, a sole "null" line yields an empty array, so
            // tokenIds is non-null after every call that completes.
            if (lines != null && lines.Length == 1 && lines[0].Equals("null"))
            {
                lines = new String[0];
            }

            tokenIds = new int[lines.Length];

            for (int i = 0; i < lines.Length; i++)
            {
                // Each line must be a bare integer: "4" and "9" on separate lines give [4, 9], and
                // other text raises FormatException.
                tokenIds[i] = Convert.ToInt32(lines[i]);
            }
        }
    }
}
