/*
 * Wraps the ListUserGroups request. It posts the client information as text, parses one group per
 * reply line through DSGroup.Parse, and sorts the result by group id without regard to case.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ListUserGroupsAPI: BaseAPI
    {
        CClientInfo clientInfo;

        public DSGroup[] groups;
        public ListUserGroupsAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class):base(ip_str, port_int, webPath_str, "ListUserGroups")
        {
            clientInfo = clientInfo_class;
        }


        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // client_info is the text from clientInfo.ToString(); a null clientInfo throws
            // NullReferenceException here.
            httpClient.PostItems.Add("client_info", clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String[] lines = resultPV.GetResultMsg().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (lines != null && lines.Length == 1)
            {
                lines = lines[0].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }

            // A sole "null" line leaves groups as it was, which is null on first use.
            if (lines != null && lines.Length == 1 && lines[0].Equals("null"))
                return ;

            groups = new DSGroup[lines.Length];
              

            for (int i = 0; i < lines.Length; i++)
            {
                DSGroup group = new DSGroup();
                group.Parse(lines[i]);

                groups[i] = group;
            }

            // Comparing upper-cased ids makes the order case-insensitive, so ids "b" and "A" sort
            // as "A", "b". Array.Sort is not stable, so groups with equal ids may end in any
            // order.
            Array.Sort(groups, delegate(DSGroup group1, DSGroup group2)
            {
                return group1.ID.ToUpper().CompareTo(group2.ID.ToUpper());
            });
        }
    }
}
