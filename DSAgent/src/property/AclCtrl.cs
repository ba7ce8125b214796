using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.property
{
    /// <summary>
    /// Rules between two active-file rights (acl and security level) of a process.
    /// </summary>
    public class AclCtrl
    {
        private static AclCtrl thisInstance = new AclCtrl();

        public static AclCtrl getInstance()
        {
            return thisInstance;
        }

        /// <summary>
        /// Whether data held from a file opened with srcAcl/srcLevel may be pasted into the file
        /// now active with dstAcl/dstLevel: with paste-to-all rights always; with copy-paste rights
        /// only into a file of the same or a higher security level; without them not at all. An
        /// unknown acl (-1) sets no limit.
        /// </summary>
        public bool canCopyPaste(int srcAcl, int srcLevel, int dstAcl, int dstLevel)
        {
            if (dstAcl == -1)
            {
                return true;
            }
            if ((dstAcl & Global.ACTION_COPY_PASTE_ALL) != 0)
            {
                return true;
            }
            if ((dstAcl & Global.ACTION_COPY_PASTE) == 0)
            {
                return false;
            }
            return srcAcl == -1 || srcLevel <= dstLevel;
        }
    }
}
