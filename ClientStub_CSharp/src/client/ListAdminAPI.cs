/*
 * Fetches the admin user list and stores it in retList as UserInfo objects, one per pipe-separated
 * entry, sorted by account ID.
 */
using System;
using System.Collections.Generic;
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListAdminAPI : BaseAPI
    {
        public List<UserInfo> retList;

        public ListAdminAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "ListAdmin")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.retList = new List<UserInfo>();
            // Empty entries are dropped, so a||b or a trailing pipe adds no blank users, and an
            // empty message gives an empty list.
            string[] ret = resultPV.GetResultMsg().Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string ret_str in ret)
            {
                UserInfo ui = new UserInfo();
                ui.Parse(ret_str);
                retList.Add(ui);
            }
            // Both IDs are upper-cased before comparing, so admin and ADMIN sort as equal. A null
            // AccountID would throw.
            retList.Sort(delegate(UserInfo group1, UserInfo group2)
            {
                return group1.AccountID.ToUpper().CompareTo(group2.AccountID.ToUpper());
            });
        }
    }
}
