/*
 * Lists what the authorize form needs from its host: the private key, the user's first role, three
 * overloads that apply role and ACL arrays to a file in user mode, logging of the change, file
 * type and token checks, and vault membership.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using IOPath = System.IO.Path;

namespace DSLib.com.lanmeno.dslib.form.authorize {

    public interface IAuthorizeFormOwner
    {
        void debug(string msg, params object[] args);
        Boolean isDebug();

        String getPrivateKey();

        int getUserFirstRole();

        int authorizeFile_UserMode(IData data, System.IO.FileInfo fileInfo,
            Boolean isSourceDecrypt, String dst, String privatekey, int[] role);

        int authorizeFile_UserMode(IData data, System.IO.FileInfo fileInfo,
            Boolean isSourceDecrypt, String dst, String privatekey, int[] role, int[] acl);

        /// <summary>
        /// The out parameters must be assigned by every implementation before it returns, and they
        /// give the role and ACL arrays in the shape that logClientSetFileRoleToken takes.
        /// </summary>
        int authorizeFile_UserMode(IData data, System.IO.FileInfo fileInfo,
            Boolean isSourceDecrypt, String dst, String privatekey, int[] role, int[] acl,
            out int[] old_role, out int[] old_acl);

        
        int logClientSetFileRoleToken(int type,
            String filename, int[] role, int[] acl, int[] old_role, int[] old_acl, String dstFilename);

        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);

        Boolean checkFileToken(String filename);

        int[] getFileRoleList(String filename);

        Boolean isFilterData(IData data);
        
        

        void initBeforeShowForm();
        Boolean isInVault(String path);
    }
}
