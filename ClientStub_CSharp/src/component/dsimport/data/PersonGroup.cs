/*
 * Packs an account ID and its group IDs into "account|id&id&" text, with each ID followed by "&".
 * A null or empty account, or a null or empty list, becomes "@NULL@".
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data
{
    public class PersonGroup
    {
        public String userAccountID;
        public String[] groupIDs;

        public String serializeObject()
        {
            String tmp_userAccountID = this.userAccountID;
            String[] tmp_groupIDs = this.groupIDs;
            String tmp_groupIDs_str = "";

            if (tmp_userAccountID == null || tmp_userAccountID == "") tmp_userAccountID = "@NULL@";

            if (tmp_groupIDs == null || tmp_groupIDs.Length == 0)
            {
                tmp_groupIDs_str = "@NULL@";
            }
            else
            {
                for (int i = 0; i < tmp_groupIDs.Length; i++)
                {
                    // For example, ["g1","g2"] gives "g1&g2&": the list ends with "&" rather than
                    // being joined.
                    tmp_groupIDs_str += tmp_groupIDs[i] + "&";
                }
            }

            return tmp_userAccountID + "|" + tmp_groupIDs_str;
        }
    }
}
