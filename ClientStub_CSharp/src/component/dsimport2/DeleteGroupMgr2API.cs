/*
 * Sends a DeleteGroupMgr2 call carrying a group ID and stores the numeric reply in retCode.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class DeleteGroupMgr2API : BaseAPI
    {
        private string groupID;
        public int retCode;

        public DeleteGroupMgr2API(string ip_str, int port_int, string webPath_str, string userAccount_str, string groupID_str)
            : base(ip_str, port_int, webPath_str, "DeleteGroupMgr2")
        {
            groupID = groupID_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // Only GroupID is posted besides the base items.
            httpClient.PostItems.Add("GroupID", groupID);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A null reply gives 0, and a non-numeric one throws.
            retCode = System.Convert.ToInt32(resultPV.GetResultMsg());
        }
    }
}
