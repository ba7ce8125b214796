/*
 * Holds one group record and converts it to and from "|"-separated text. Two parsers read lines of
 * downloaded group files: one takes four fields, the other six with the two import flags.
 * serializeObject builds the three-field text that is posted when a group is created or updated,
 * and "@NULL@" stands for null in both directions.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data
{
    public class GroupVO
    {
        public String mOrgID;
        public String mOrgName;
        public String mParentOrgID;
        public String mParentOrgPath;
        public int mAdOrgImportFlag;
        public int mAdGroupImportFlag;
        
        public override String ToString()
        {
            return mOrgID + "," + mOrgName + "," + 
                   mParentOrgID + "," + mParentOrgPath;
        }

        public void deserializeGroupVO( String orgObjStr )
        {
            String[] obj_splitted = orgObjStr.Split( "|".ToCharArray() );

            mOrgID = obj_splitted[0];
            mOrgName = obj_splitted[1];
            mParentOrgID = obj_splitted[2];
            // Only the parent fields map "@NULL@" back to null. The ID and the name are kept as
            // read.
            if (mParentOrgID == "@NULL@") mParentOrgID = null;
            mParentOrgPath = obj_splitted[3];
            if (mParentOrgPath == "@NULL@") mParentOrgPath = null;
        }

        public void deserializeGroupVO2( String orgObjStr )
        {
            String[] obj_splitted = orgObjStr.Split("|".ToCharArray());

            mOrgID = obj_splitted[0];
            mOrgName = obj_splitted[1];
            // The flags sit between the name and the parent ID, so "g1|Sales|1|0|@NULL@|@NULL@"
            // gives flags 1 and 0 and null parent fields.
            mAdOrgImportFlag = Convert.ToInt32(obj_splitted[2]);
            mAdGroupImportFlag = Convert.ToInt32(obj_splitted[3]);
            mParentOrgID = obj_splitted[4];
            if (mParentOrgID == "@NULL@") mParentOrgID = null;
            mParentOrgPath = obj_splitted[5];
            if (mParentOrgPath == "@NULL@") mParentOrgPath = null;
        }

        public String serializeObject()
        {
            String tmp_mOrgID = mOrgID;
            String tmp_mOrgName = mOrgName;
            String tmp_mParentOrgID = mParentOrgID;

            if (tmp_mParentOrgID == null) tmp_mParentOrgID = "@NULL@";

            return tmp_mOrgID + "|" + tmp_mOrgName + "|" + tmp_mParentOrgID;
        }
    }
}
