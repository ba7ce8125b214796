using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;
using ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.component.dsimport
{
    public class ClientStub_DSImport
    {
        /**
         * This is a internal method that reads user object's information from a temporary file.
         * For User call.
         */
        protected static List<PersonDetailVO> listAllUsers(String local_temp_filename )
        {
            // The list is built up line by line, so a failure part way through discards everything
            // read so far and only the exception reaches the caller.
            List<PersonDetailVO> resultList = new List<PersonDetailVO>();
            
            try
            {
                // The file is opened read-only and read as UTF-8, which has to match the encoding
                // the downloaded listing uses.
                FileStream fs = new FileStream( local_temp_filename, FileMode.Open, FileAccess.Read );
                StreamReader sr = new StreamReader( fs, Encoding.UTF8 );

                try
                {
                    // Each line holds one serialized user record, and reading stops at the end of
                    // the file.
                    String userObjStr = sr.ReadLine();

                    while (userObjStr != null)
                    {
                        PersonDetailVO personObj = new PersonDetailVO();
                        personObj.deserializePersonDetailVO( userObjStr );
                        resultList.Add( personObj );

                        userObjStr = sr.ReadLine();
                    }
                }
                finally
                {
                    // The reader and stream are closed before the outer finally runs, because a
                    // file that is still open cannot be deleted.
                    sr.Close(); fs.Close();
                }
            }
            finally
            {
                // The temporary file is removed whether parsing succeeded or threw, so a malformed
                // line still leaves no download behind.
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
            ListAllUsersAPI listUsersAPI = new ListAllUsersAPI( ip_str, port_int, webPath_str );
            // The listing call returns only a count and a file location; the records themselves
            // come in the separate download below.
            listUsersAPI.doPost();

            // When the count is zero the server supplies no web root or file name, so nothing is
            // downloaded and a new empty list is returned.
            if (listUsersAPI.personCount == 0) return new List<PersonDetailVO>();

            // The downloaded file is written to local_temp_filename, and the reader below deletes
            // it once it has been read.
            ClientStub.DownloadMethodFile( ip_str, port_int, webPath_str, listUsersAPI.webRoot, listUsersAPI.filename, local_temp_filename );

            return listAllUsers( local_temp_filename );
        }

        public static String createUser( String ip_str, int port_int, string webPath_str, String sysId_str, 
                                      String accountId_str, String accountName_str, bool status_bool, String email_str, String passwd_str )
        {
            CreateUserAPI createUserAPI = new CreateUserAPI( ip_str, port_int, webPath_str, sysId_str, 
                                                             accountId_str, accountName_str, status_bool, email_str, passwd_str );

            createUserAPI.doPost();

            // Returns the system ID reported by the server, which may differ from sysId_str, for
            // example when a null or empty ID was sent as "@NULL@".
            return createUserAPI.sysID;
        }

        public static String updateUser( String ip_str, int port_int, string webPath_str, String sysId_str,
                                      String accountId_str, String accountName_str, bool status_bool, String email_str, String passwd_str )
        {
            UpdateUserAPI updateUserAPI = new UpdateUserAPI( ip_str, port_int, webPath_str, sysId_str, 
                                                             accountId_str, accountName_str, status_bool, email_str, passwd_str );

            updateUserAPI.doPost();

            // As with createUser, this returns the server's system ID; the numeric result code is
            // not passed back to the caller.
            return updateUserAPI.sysID;
        }
        public static int deleteUser( string ip_str, int port_int, string webPath_str, string sysId_str )
        {
            DeleteUserAPI delUserAPI = new DeleteUserAPI(ip_str, port_int, webPath_str, sysId_str );

            delUserAPI.doPost();
            // The result code is the server's numeric reply; this method does not interpret it.
            return delUserAPI.retCode;
        }
        public static int updateGroups(string ip_str, int port_int, string webPath_str, string accountId_str, string[] groupIDs )
        {
            // The whole array of group IDs is sent in one request; a null or empty array is
            // serialized as "@NULL@".
            UpdateGroupsAPI updateGrpAPI = new UpdateGroupsAPI( ip_str, port_int, webPath_str, accountId_str, groupIDs );

            updateGrpAPI.doPost();
            return updateGrpAPI.retCode;
        }
        public static int updateGroupMgrs(string ip_str, int port_int, string webPath_str, string accountId_str, string[] groupIDs )
        {
            // Takes the same arguments as updateGroups, but targets the "UpdateGroupMgrs" action.
            UpdateGroupMgrsAPI updateGrpMgrsAPI = new UpdateGroupMgrsAPI(ip_str, port_int, webPath_str, accountId_str,groupIDs );

            updateGrpMgrsAPI.doPost();
            return updateGrpMgrsAPI.retCode;
        }

        /**
         * This is a internal method that reads group object's information from a temporary file.
         * For User call.
         */
        protected static List<GroupVO> listAllGroups( String local_temp_filename )
        {
            List<GroupVO> resultList = new List<GroupVO>();
            
            try
            {
                // Same reading pattern as listAllUsers, with each line parsed as a group record
                // instead.
                FileStream fs = new FileStream( local_temp_filename, FileMode.Open, FileAccess.Read );
                StreamReader sr = new StreamReader( fs, Encoding.UTF8 );

                try
                {
                    String orgObjStr = sr.ReadLine();

                    while (orgObjStr != null)
                    {
                        GroupVO orgObj = new GroupVO();
                        orgObj.deserializeGroupVO( orgObjStr );
                        resultList.Add( orgObj );

                        orgObjStr = sr.ReadLine();
                    }
                }
                finally
                {
                    // Closed before the outer finally so that the file can then be deleted.
                    sr.Close(); fs.Close();
                }
            }
            finally
            {
                // Deleted even when parsing throws.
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
            ListAllGroupsAPI listGroupsAPI = new ListAllGroupsAPI( ip_str, port_int, webPath_str );
            listGroupsAPI.doPost();

            // The group listing reports its row count in a field named personCount; when it is
            // zero the download is skipped.
            if (listGroupsAPI.personCount == 0) return new List<GroupVO>();

            ClientStub.DownloadMethodFile( ip_str, port_int, webPath_str, listGroupsAPI.webRoot, listGroupsAPI.filename, local_temp_filename );

            return listAllGroups( local_temp_filename );
        }

        public static int createGroup( string ip_str, int port_int, string webPath_str, string orgID_str, string orgName_str, string parentOrgID_str )
        {
            CreateGroupAPI createGrpAPI = new CreateGroupAPI( ip_str, port_int, webPath_str, orgID_str, orgName_str, parentOrgID_str );

            createGrpAPI.doPost();

            return createGrpAPI.retCode;
        }

        public static int updateGroupInfo( string ip_str, int port_int, string webPath_str, string orgID_str, string orgName_str )
        {
            UpdateGroupInfoAPI updateGrpAPI = new UpdateGroupInfoAPI( ip_str, port_int, webPath_str, orgID_str, orgName_str );

            updateGrpAPI.doPost();

            return updateGrpAPI.retCode;
        }
        public static int deleteGroup( string ip_str, int port_int, string webPath_str, string orgID_str )
        {
            DeleteGroupAPI delGrpAPI = new DeleteGroupAPI( ip_str, port_int, webPath_str, orgID_str );

            delGrpAPI.doPost();
            return delGrpAPI.retCode;
        }
        public static int generateOrgtreeXML(string ip_str, int port_int, string webPath_str)
        {
            GenerateOrgtreeXMLAPI gendOrgtreeAPI = new GenerateOrgtreeXMLAPI(ip_str, port_int, webPath_str);

            gendOrgtreeAPI.doPost();
            // Returns only the server's result code; this client receives no XML.
            return gendOrgtreeAPI.retCode;
        }
    }
}
