using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;
using ClientStub_CSharp.com.lanmeno.clientstub.component.basic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport2
{
    public class ClientStub_DSImport2
    {
        /**
         * This is a internal method that reads group object's information from a temporary file.
         * For User call.
         */
        protected static List<GroupVO> listAllGroups( String local_temp_filename )
        {
            List<GroupVO> resultList = new List<GroupVO>();
            
            try
            {
                // Reads the six-field group layout through deserializeGroupVO2.
                FileStream fs = new FileStream( local_temp_filename, FileMode.Open, FileAccess.Read );
                StreamReader sr = new StreamReader( fs, Encoding.UTF8 );

                try
                {
                    String orgObjStr = sr.ReadLine();

                    while (orgObjStr != null)
                    {
                        GroupVO orgObj = new GroupVO();
                        orgObj.deserializeGroupVO2( orgObjStr );
                        resultList.Add( orgObj );

                        orgObjStr = sr.ReadLine();
                    }
                }
                finally
                {
                    sr.Close(); fs.Close();
                }
            }
            finally
            {
                // The temporary file is deleted even when parsing fails.
                if (File.Exists( local_temp_filename )) File.Delete( local_temp_filename );
            }
            
            return resultList;
        }

        /**
         * This is a external method to retrieve all the org object.
         * The org object are to be stored inside a List object and return.
         * Considering the size of the org objects, all the returned org object are read from a
         * temporary file on client side. The file is to be automatically clean up after all the
         * objects are read into the List object.
         * For User call.
         * @return A List object which contain all the org object.
         */
        public static List<GroupVO> listAllGroups( String ip_str, int port_int, string webPath_str, String local_temp_filename )
        {
            ListAllGroups2API listGroupsAPI = new ListAllGroups2API( ip_str, port_int, webPath_str );
            listGroupsAPI.doPost();

            // When the count is zero, webRoot and filename are unset, so the download is skipped.
            if (listGroupsAPI.personCount == 0) return new List<GroupVO>();

            ClientStub.DownloadMethodFile( ip_str, port_int, webPath_str, listGroupsAPI.webRoot, listGroupsAPI.filename, local_temp_filename );

            return listAllGroups( local_temp_filename );
        }

        /**
         * This is a internal method that reads user object's information from a temporary file.
         * For User call.
         */
        protected static List<PersonDetailVO> listAllUsers( String local_temp_filename )
        {
            List<PersonDetailVO> resultList = new List<PersonDetailVO>();
            
            try
            {
                FileStream fs = new FileStream( local_temp_filename, FileMode.Open, FileAccess.Read );
                StreamReader sr = new StreamReader( fs, Encoding.UTF8 );

                try
                {
                    String userObjStr = sr.ReadLine();

                    while (userObjStr != null)
                    {
                        PersonDetailVO personObj = new PersonDetailVO();
                        // Uses the second parser, which splits "id,flag" pairs into mGroupIDs and
                        // mGroupFlags.
                        personObj.deserializePersonDetailVO2( userObjStr );
                        resultList.Add( personObj );

                        userObjStr = sr.ReadLine();
                    }
                }
                finally
                {
                    sr.Close(); fs.Close();
                }
            }
            finally
            {
                // The temporary file is deleted in every case.
                if (File.Exists( local_temp_filename )) File.Delete( local_temp_filename );
            }
            
            return resultList;
        }

        /**
         * This is a external method to retrieve all the user object.
         * The user object are to be stored inside a List object and return.
         * Considering the size of the user objects, all the returned user object are read from a
         * temporary file on client side. The file is to be automatically clean up after all the
         * objects are read into the List object.
         * For User call.
         * @return A List object which contain all the user object.
         */
        public static List<PersonDetailVO> listAllUsers( String ip_str, int port_int, string webPath_str, String local_temp_filename )
        {
            ListAllUsers2API listUsersAPI = new ListAllUsers2API( ip_str, port_int, webPath_str );
            listUsersAPI.doPost();

            // An empty listing returns a new empty list without downloading anything.
            if (listUsersAPI.personCount == 0) return new List<PersonDetailVO>();

            ClientStub.DownloadMethodFile( ip_str, port_int, webPath_str, listUsersAPI.webRoot, listUsersAPI.filename, local_temp_filename );

            return listAllUsers( local_temp_filename );
        }

        public static String updateUser( String ip_str, int port_int, string webPath_str, String sysId_str,
                                      String accountId_str, String accountName_str, bool status_bool, String email_str, String passwd_str )
        {
            UpdateUser2API updateUserAPI = new UpdateUser2API( ip_str, port_int, webPath_str, sysId_str, 
                                                             accountId_str, accountName_str, status_bool, email_str, passwd_str );

            updateUserAPI.doPost();

            // Only the system ID is returned to the caller; the result code is not.
            return updateUserAPI.sysID;
        }

        public static int createGroup( string ip_str, int port_int, string webPath_str, string orgID_str, string orgName_str, string parentOrgID_str, int adImportOrgFlag, int adImportGroupFlag )
        {
            CreateGroup2API createGrpAPI = new CreateGroup2API( ip_str, port_int, webPath_str, orgID_str, orgName_str, parentOrgID_str, adImportOrgFlag, adImportGroupFlag );

            createGrpAPI.doPost();

            return createGrpAPI.retCode;
        }

        public static int updateGroupInfo( string ip_str, int port_int, string webPath_str, string orgID_str, string orgName_str, int adImportOrgFlag, int adImportGroupFlag )
        {
            UpdateGroupInfo2API updateGrpAPI = new UpdateGroupInfo2API( ip_str, port_int, webPath_str, orgID_str, orgName_str, adImportOrgFlag, adImportGroupFlag );

            updateGrpAPI.doPost();

            return updateGrpAPI.retCode;
        }

        public static int batchUpdateUserGroup(string ip_str, int port_int, string webPath_str, string webUpload_str, string tempFilename, string groupID_str)
        {
            String[] uploadedFiles = new string[1];
            uploadedFiles[0] = tempFilename;

            // The file is uploaded first, and the server-side import then refers to it only by the
            // returned upload ID.
            String uploadId = ClientStub.UploadFiles(ip_str, port_int, webUpload_str, uploadedFiles, null, null);

            try
            {
                BatchUpdateUserGroupAPI addUserWithGroupsAPI = new BatchUpdateUserGroupAPI(ip_str, port_int, webPath_str, tempFilename, uploadId, groupID_str);
                addUserWithGroupsAPI.doPost();

                // The reply's error message is not returned, only the numeric code.
                return addUserWithGroupsAPI.retCode;
            }
            finally
            {
                // The cleanup request runs even if the batch call throws, so the uploaded file is
                // removed from the server. If the cleanup request itself throws, that exception
                // replaces the original one.
                CleanUpdateFileByUploadIDAPI cleanupAPI = new CleanUpdateFileByUploadIDAPI(ip_str, port_int, webPath_str, uploadId);
                cleanupAPI.doPost();
            }
        }
    }
}
