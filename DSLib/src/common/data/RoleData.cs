/*
 * Serializable record for a group or user together with its ACL bits. Type 1 is used for groups,
 * and type 2 for users and unknown roles. setValueByACL unpacks acl into the five flags and
 * setACLByValue packs them back, so callers edit the flags between the two calls.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    [Serializable]
    public class RoleData
    {
        public int type;

        public String name;

        public String id;

        public String path;

        public String roleID;

        public int acl;

        /// <summary>
        /// Defaults to true, which matches acl 0, where bit 0x4000 is clear.
        /// </summary>
        public bool isROValue = true;

        public bool isCPValue;

        public bool isPValue;

        public bool isPSValue;

        public bool isSWValue;

        public static RoleData createUnknownRoleByRoleID(int rid)
        {
            RoleData data = new RoleData();
            data.type = 2;
            data.name = "Unknown";
            data.id = "Unknown";
            data.path = "Unknown";
            data.roleID = "" + rid;
            return data;
        }

        public String getName()
        {
            return name;
        }

        public String getID()
        {
            return id;
        }

        public String getPath()
        {
            return path;
        }

        public void setValueByACL()
        {
            // The 0x4000 bit is inverted: when it is clear, isROValue is true. Example: acl 16640
            // (0x4000 | 256) gives isRO false, isCP true and the other three flags false.
            isROValue = ((this.acl & 0x4000) == 0);
            isCPValue = ((this.acl & 256) != 0);
            isPValue = ((this.acl & 512) != 0);
            isPSValue = ((this.acl & 1024) != 0);
            isSWValue = ((this.acl & 4096) != 0);
        }

        public void setACLByValue()
        {

            // acl is rebuilt from zero, so any bits other than the five flags are dropped on the
            // way back.
            this.acl = 0;
            if (!isROValue)
            {
                this.acl = this.acl | 0x4000;
            }
            if (isCPValue)
            {
                this.acl = this.acl | 256;
            }
            if (isPValue)
            {
                this.acl = this.acl | 512;
            }
            if (isPSValue)
            {
                this.acl = this.acl | 1024;
            }
            if (isSWValue)
            {
                this.acl = this.acl | 4096;
            }
        }

        public bool isRO()
        {
            return this.isROValue;
        }

        public bool isCP()
        {
            return this.isCPValue;
        }

        public bool isP()
        {
            return this.isPValue;
        }

        public bool isPS()
        {
            return this.isPSValue;
        }

        public bool isSW()
        {
            return this.isSWValue;
        }
    }
}
