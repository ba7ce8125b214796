/*
 * Fetches this client's security policies. The first reply line is a last-update number and each
 * later line is parsed into a SecurityPolicy; both are wrapped in a new SecurityPolicys.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListPolicysAPI : BaseAPI
    {

        CClientInfo clientInfo;
        public SecurityPolicys securityPolicys;

        public ListPolicysAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "ListPolicys")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String[] ary = resultPV.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (ary != null && ary.Length == 1)
            {
                ary = ary[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // An empty reply skips everything, so securityPolicys keeps its previous value, which
            // is null on a new instance.
            if (ary != null && ary.Length != 0)
            {
                // A non-numeric first line throws FormatException.
                long lastUpdate = long.Parse(ary[0]);
                SecurityPolicy[] policys;
                // "5\nnull" passes null policies with lastUpdate 5, while "5" alone passes an
                // empty array.
                if (ary.Length == 2 && ary[1].Equals("null"))
                {
                    policys = null;
                }
                else
                {
                    policys = new SecurityPolicy[ary.Length - 1];
                    for (int i = 1; i < ary.Length; i++)
                    {
                        SecurityPolicy curSecurityPolicy = new SecurityPolicy();
                        // If Parse throws, the exception leaves handleResult and securityPolicys
                        // is not replaced.
                        curSecurityPolicy.Parse(ary[i]);
                        policys[i - 1] = curSecurityPolicy;
                    }
                }
                securityPolicys = new SecurityPolicys(lastUpdate, policys);
            }
        }
    } // end of class ListPolicysAPI
} // end of com.lanmeno.clientstub.client
