/*
 * Holds the numeric codes used in FileChangeEvent fields: event types for eventType, check states
 * for checkState, and result codes for resultCode. They are static fields rather than const, so
 * they cannot be used as switch case labels.
 */
namespace DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance
{
    partial class FileChangeEvent
    {
        public static int FileChangeEventType_Modify = 0;
        public static int FileChangeEventType_Delete = 1;
        public static int FileChangeEventType_Rename = 2;


        public static int FileChangeState_Init = 0;
        public static int FileChangeState_Doing = 1;

        /// <summary>
        /// In the shown code, checkSkipFile sets 100 to 102 and encryptDSFile sets 201 and 202.
        /// </summary>
        public static int ResultCode_Unknown = -1;
        public static int ResultCode_FileNotFound = 100;
        public static int ResultCode_HiddenDirectory = 101;
        public static int ResultCode_HiddenFile = 102;
        public static int ResultCode_ReadOnlyFile = 103;
        public static int ResultCode_AccessDeny = 104;
        public static int ResultCode_JMonitorFileSystemSkipPath = 105;
        public static int ResultCode_JMonitorFileSystemSkipFile = 106;
        public static int ResultCode_AlreadyInAction = 107;
        public static int ResultCode_CanNotUpdateFileFormat = 108;
        public static int ResultCode_NoChangeFileFormat = 109;
        public static int ResultCode_AlreadyDecryptFile = 110;
        public static int ResultCode_CanNotFindFolderActionToDoThisFile = 111;
        public static int ResultCode_Exception = 200;
        public static int ResultCode_FileInUsing = 201;
        public static int ResultCode_EncryptFileError = 202;
        public static int ResultCode_UpdateFileHeaderError = 203;
        public static int ResultCode_DecryptFileError = 204;


    }
}
