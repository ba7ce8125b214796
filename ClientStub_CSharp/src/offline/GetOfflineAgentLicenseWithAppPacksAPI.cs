/*
 * Requests the offline-agent license together with its app packs. The reply is either "<code>" or
 * "<code>,<license text>", so handleResult sets retCode in every case and builds offAgentLic only
 * when license text follows a comma.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.offline
{
    public class GetOfflineAgentLicenseWithAppPacksAPI : BaseAPI
    {
        private CClientInfo clientInfo;

        public int downloadStateCode;
        public int retCode;
        public OfflineAgentLicense offAgentLic;

        public GetOfflineAgentLicenseWithAppPacksAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetOfflineAgentLicenseWithAppPacks(1010)")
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
            String result = resultPV.GetResultMsg();
            String licStr = null;
            if (result == null || result.Length == 0)
            {
                // A null or empty reply is reported as -2 without parsing, and offAgentLic keeps
                // whatever value it had before.
                retCode = -2;
                return;
            }
            int idx = result.IndexOf(',');
            if (idx == -1)
            {
                retCode = Convert.ToInt32(result);
                return;
            }
            // The split is at the first comma only: "0,abc,def" gives retCode 0 and license text
            // "abc,def". The license is parsed whatever the sign of the code.
            retCode = Convert.ToInt32(result.Substring(0, idx));
            licStr = result.Substring(idx + 1);
            offAgentLic = new OfflineAgentLicense();
            offAgentLic.Parse(licStr);
        }
    }
}
