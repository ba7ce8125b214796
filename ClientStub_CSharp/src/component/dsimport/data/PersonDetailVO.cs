/*
 * Holds one user record. Both parsers read eight "|"-separated fields: ID, account, name, status,
 * e-mail, import flag, member group list and supervised group list. The second form also carries a
 * flag after each member group ID. "@NULL@" marks null values, and serializeObject writes six
 * fields, with the password in place of the list fields.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data
{
    public class PersonDetailVO
    {
        public String mSysID;
        public String mAccount;
        public String mUserName;
        public String mUserPasswd;
        public bool mStatus;
        public bool mIsImport;
        public String mEMail;
        public String[] mGroupIDs;
        public int[] mGroupFlags;
        public String[] mSupervisedGroupIDs;
        
        public override String ToString()
        {
            // The group arrays are null when the record had "@NULL@"; they are then written as
            // empty text.
            return mSysID + "," + mAccount + "," + mUserName + "," +
                   mUserPasswd + "," + mStatus.ToString() + "," + mIsImport.ToString() + "," + mEMail + "," +
                   String.Join( "&", mGroupIDs ?? new String[0] ) + "," + String.Join( "&", mSupervisedGroupIDs ?? new String[0] );
        }

        public void deserializePersonDetailVO( String userObjStr )
        {
            String[] obj_splitted = userObjStr.Split( "|".ToCharArray() );
            
            mSysID = obj_splitted[0];
            mAccount = obj_splitted[1];
            mUserName = obj_splitted[2];

            // Any status text other than "N" counts as active, so "Y", "" and "true" all give
            // true.
            mStatus = true;
            if (obj_splitted[3] == "N") mStatus = false;

            mEMail = obj_splitted[4];
            if (mEMail == "@NULL@") mEMail = null;

            // The import flag follows the same rule: only "N" gives false.
            mIsImport = true;
            if (obj_splitted[5] == "N") mIsImport = false;

            // The last two fields hold group IDs joined by "&", and "@NULL@" leaves the array null
            // instead of empty.
            deserializeGroupIDs( obj_splitted[6] );
            deserializeSupervisorGroupIDs( obj_splitted[7] );
        }

        public void deserializePersonDetailVO2(String userObjStr)
        {
            String[] obj_splitted = userObjStr.Split("|".ToCharArray());

            mSysID = obj_splitted[0];
            mAccount = obj_splitted[1];
            mUserName = obj_splitted[2];

            mStatus = true;
            if (obj_splitted[3] == "N") mStatus = false;

            mEMail = obj_splitted[4];
            if (mEMail == "@NULL@") mEMail = null;

            mIsImport = true;
            if (obj_splitted[5] == "N") mIsImport = false;

            // This uses the flagged form of the member group list, so "g1,1&g2,0" gives IDs g1 and
            // g2 with flags 1 and 0.
            deserializeGroupIDs2(obj_splitted[6]);
            deserializeSupervisorGroupIDs(obj_splitted[7]);
        }

        public void deserializeGroupIDs( String grpIDs )
        {
            // Empty entries are dropped, so "g1&&g2&" yields two IDs and an empty field yields an
            // empty array.
            if (grpIDs == "@NULL@") { mGroupIDs = null; return; }

            mGroupIDs = grpIDs.Split( "&".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
        }

        public void deserializeGroupIDs2(String grpIDs)
        {
            if ( grpIDs == "@NULL@" ) { mGroupIDs = null; mGroupFlags = null; return; }

            String[] grp_splitted = grpIDs.Split( "&".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );

            mGroupIDs = new String[grp_splitted.Length];
            mGroupFlags = new int[grp_splitted.Length];

            int idx = 0;
            foreach (String gid in grp_splitted)
            {
                // The last comma splits the ID from the flag, so an ID that holds commas stays
                // whole: "a,b,3" gives ID "a,b" and flag 3.
                int comma_pos = gid.LastIndexOf( ',' );
                
                mGroupFlags[idx] = Convert.ToInt32(gid.Substring( comma_pos + 1, gid.Length - ( comma_pos + 1 ) ));
                mGroupIDs[idx] = gid.Substring( 0, comma_pos );
                
                idx++;
            }
        }

        public void deserializeSupervisorGroupIDs( String supervisedGrpIDs )
        {
            if (supervisedGrpIDs == "@NULL@") { mSupervisedGroupIDs = null; return; }
            
            mSupervisedGroupIDs = supervisedGrpIDs.Split( "&".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
        }

        public String serializeObject()
        {
            String tmp_mSysID = mSysID;
            String tmp_mAccount = mAccount;
            String tmp_mUserName = mUserName;
            bool tmp_mStatus = mStatus;
            String tmp_mEMail = mEMail;
            String tmp_mUserPasswd = mUserPasswd;

            // Null and empty values both become "@NULL@" for the ID, the e-mail and the password.
            // The account and the name are written as they are.
            if (tmp_mSysID == null || tmp_mSysID == "") tmp_mSysID = "@NULL@";
            if (tmp_mEMail == null || tmp_mEMail == "") tmp_mEMail = "@NULL@";
            if (tmp_mUserPasswd == null || tmp_mUserPasswd == "") tmp_mUserPasswd = "@NULL@";

            // Status is written with bool.ToString as "True" or "False", so a new user gives text
            // like "@NULL@|acct|Name|True|@NULL@|pw".
            return tmp_mSysID + "|" + tmp_mAccount + "|" + tmp_mUserName + "|" + tmp_mStatus.ToString() + 
                "|" + tmp_mEMail + "|" + tmp_mUserPasswd;
        }
    }
}
