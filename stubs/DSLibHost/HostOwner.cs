/*
 * Stand-in for the programs that host DSLib.dll (DSUI's DSFormLib_Owner and mode controllers,
 * DSAgent's idle check, the tools' DSLibOwner): the smallest owner that serves DSLib's strings,
 * images and paths from one folder, and answers the dialogs' owner calls as a logged-in client
 * with nothing to filter would. Protecting, decrypting, authorizing and uploading files is the
 * work of DSUI and the MINOZA library, not of DSLib: here each such call only copies the file to
 * its destination and reports success, so that the dialogs' flows can run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.authorize;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt;
using DSLib.com.lanmeno.dslib.form.encrypt;
using DSLib.com.lanmeno.dslib.form.exchange;
using DSLib.com.lanmeno.dslib.form.include;
using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form.sysinfo;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSLib.com.lanmeno.dslib.form.vault.outofvault;

namespace DSLibHost
{
    public class HostOwner : I_DSFormLib_Owner, IEncryptFormOwner, IDecryptFormOwner, IAuthorizeFormOwner,
        IExchangeFormOwner, IOutOfVaultFormOwner, IIncludeListFormOwner, ISystemInfoForm_Owner,
        IEnforceLogoutFormOwner, IEnforceReloginFormOwner, ICheckTimeOutFormOwner
    {
        private readonly string dataDir;
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public long timeOutLeft = 90 * 1000;

        public event OnLanguageChange LanguageChange;

        /// <summary>
        /// dataDir holds strings.ini (key=text), the program config files and res\ images; the
        /// user's files go to its user\ folder.
        /// </summary>
        public HostOwner(string dir)
        {
            dataDir = dir;
            string file = Path.Combine(dataDir, "strings.ini");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("#") || eq <= 0)
                        continue;
                    strings[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
        }

        public void fireLanguageChange(CultureInfo info)
        {
            if (LanguageChange != null)
                LanguageChange(info);
        }

        // I_DSLib_Owner
        public string getProgramConfigPath(string filename) { return Path.Combine(dataDir, filename.Replace('\\', Path.DirectorySeparatorChar)); }
        public string getUserConfigPath(string filename) { return Path.Combine(dataDir, "user", filename); }
        public string getResourcePath(string filename) { return getProgramConfigPath(Path.Combine("res", filename)); }
        public void debug(string str) { Console.Error.WriteLine(str); }
        public void writeException(Exception ex) { Console.Error.WriteLine(ex); }
        public void logException(Exception ex) { Console.Error.WriteLine(ex); }
        public void logMsg(string msg) { Console.Error.WriteLine(msg); }
        public string getResString(string name)
        {
            string text;
            return strings.TryGetValue(name, out text) ? text : name;
        }
        public Image getResImage(string name)
        {
            string file = getResourcePath(name + ".png");
            return File.Exists(file) ? Image.FromFile(file) : null;
        }
        public string getProductName() { return "D-Security"; }

        // I_DSFormLib_Owner
        public void setWorkingUI() { }
        public void setWorkedUI() { }
        public CultureInfo getCurrentCultureInfo() { return CultureInfo.CurrentCulture; }
        public IExceptionInfo factoryExceptionInfo(Exception ex) { return new DefaultExceptionInfo(ex); }
        public bool isRightToLeft() { return false; }
        public bool isNetworkAlive() { return true; }
        public void setNotifyIconBalloonTip(string msg) { Console.WriteLine("balloon: " + msg); }
        public int getEncryptedFileType(string filename) { return 0; }
        public bool isGodMode() { return false; }
        public bool isUIDebug() { return false; }
        public int getWorkingDialogDelaySecond() { return 1; }
        public bool isShowWorkingDialog() { return true; }
        public bool isEnableTaskbarMsg() { return true; }
        public bool isDontShowNotSelectFileMsg() { return false; }
        public void setDontShowNotSelectFileMsg(int flag) { }
        public bool isFlashWindow() { return true; }
        public bool isAlwaysOnTop() { return false; }

        // the dialogs' owners
        public void debug(string msg, params object[] args) { Console.Error.WriteLine(msg, args); }
        public bool isDebug() { return false; }
        public string getPrivateKey() { return ""; }
        public string getFileSubIconByEncryptedFileType(string fullname) { return null; }
        public bool isFilterData(IData data) { return false; }
        public bool isFilterData_Upload(IData data) { return false; }
        public bool isFilterData_Request(IData data) { return false; }
        public void triggerSyncLogToServer() { }
        public void initBeforeShowForm() { }
        public bool isInVault(string path) { return false; }
        public bool isGeneralErrorCode(int errCode) { return false; }

        /// <summary>
        /// The host's stand-in for producing a file: a copy to the destination, recorded as the
        /// row's output.
        /// </summary>
        private int copyTo(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst)
        {
            string target = isSourceDecrypt ? fileInfo.FullName : data.getDestFileInfo(dst).FullName;
            if (!isSourceDecrypt)
                File.Copy(fileInfo.FullName, target, true);
            data.dstFilename = target;
            Console.WriteLine("done: " + fileInfo.FullName + " -> " + target);
            return 0;
        }

        public int encryptFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey) { return copyTo(data, fileInfo, isSourceDecrypt, dst); }
        public void logClientEncryptFiles_Fail(string filename) { Console.WriteLine("fail: " + filename); }
        public void logClientEncryptFiles_Success(string filename, string dstFilename) { }

        public int decryptFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey) { return copyTo(data, fileInfo, isSourceDecrypt, dst); }
        public void logClientDecryptFiles_Fail(string filename) { Console.WriteLine("fail: " + filename); }
        public void logClientDecryptFiles_Success(string filename, string dstFilename) { }
        public bool UISetting_isDontShowDecryptMsg() { return true; }
        public void UISetting_setDontShowDecryptMsg(int flag) { }
        public bool UIMode_isShowAfterDecryptMsg() { return false; }
        public string uploadFiles(IUploadData data, string fullfilename) { return "upload-1"; }
        public int uploadFilesByUploadID(IUploadData data, string fulfilename, string uploadID) { return 0; }
        public GroupInfo[] listUserGroup() { return new GroupInfo[] { new GroupInfo { Name = "總公司", ID = "HQ" } }; }
        public int requestDecryptFiles(List<IData> requestList, string groupID, string groupName, long startTime, string because, string uploadID)
        {
            Console.WriteLine("request decrypt: " + requestList.Count + " files to " + groupID);
            return 0;
        }
        public int maxOnceDecryptFiles() { return -1; }
        public int maxOnceRequestDecryptFiles() { return -1; }
        public long maxUploadFileSize() { return -1; }
        public bool canDo(IData data) { return true; }
        public string getAlertLockReason() { return ""; }

        public int getUserFirstRole() { return 3001; }
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role) { return copyTo(data, fileInfo, isSourceDecrypt, dst); }
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role, int[] acl) { return copyTo(data, fileInfo, isSourceDecrypt, dst); }
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role, int[] acl, out int[] old_role, out int[] old_acl)
        {
            old_role = new int[0];
            old_acl = new int[0];
            return copyTo(data, fileInfo, isSourceDecrypt, dst);
        }
        public int logClientSetFileRoleToken(int type, string filename, int[] role, int[] acl, int[] old_role, int[] old_acl, string dstFilename) { return 0; }
        public bool checkFileToken(string filename) { return true; }
        public int[] getFileRoleList(string filename) { return new int[0]; }

        public string getKeyFromHostKeyFile(string filename) { return Path.GetFileNameWithoutExtension(filename); }
        public int getLimitUnit() { return 0; }
        public int getLimitQty() { return 30; }
        public string getServerHttpUrl() { return "http://127.0.0.1/"; }
        public string getDownloadViewerUrl() { return "viewer/x86"; }
        public string getDownloadViewerUrlX64() { return "viewer/x64"; }
        public int exchangeFile(IData data, FileInfo file, long s, long e, int t, string m, string p, SecuIDFile secuID, string dst, string privateKey, int acl, string wmTemplate)
        {
            return copyTo(data, file, false, dst);
        }
        public void log_InfoForFreeViewer(int type, long startTime, long endTime, int openTimes, string hostID, string fileSignature, string filename, string dstFilename) { }
        public int requestDistributeFiles(List<IData> requestList, string groupID, string groupName, string reason, long startTime, long endTime, int openTimes, string password, string macAddress, int acl, string wmTemplate, string[] filenames, string uploadId)
        {
            Console.WriteLine("request exchange: " + requestList.Count + " files to " + groupID);
            return 0;
        }
        public int maxOnceFreeViewFiles() { return -1; }
        public int maxOnceRequestFreeViewFiles() { return -1; }
        public List<string> listWMTemplate() { return new List<string> { "Default" }; }

        public int outofVaultDecrypt_UserMode(IData data, FileInfo fileInfo, string dst, string privatekey, ref string dst_filename) { copyTo(data, fileInfo, false, dst); dst_filename = data.dstFilename; return 0; }
        public int outofVaultEncrypt_UserMode(IData data, FileInfo fileInfo, string dst, string privatekey, ref string dst_filename) { copyTo(data, fileInfo, false, dst); dst_filename = data.dstFilename; return 0; }
        public void logOutofVault_Encrypt_Fail(string vfile, string ofile) { }
        public void logOutofVault_Encrypt_Success(string vfile, string ofile) { }
        public void logOutofVault_Decrypt_Fail(string vfile, string ofile) { }
        public void logOutofVault_Decrypt_Success(string vfile, string ofile) { }

        public DSLibResult checkPathExist(string path)
        {
            return Directory.Exists(Environment.ExpandEnvironmentVariables(path)) ? new DSLibResult(0) : new DSLibResult(1, "not found: " + path);
        }

        public List<InfoData> loadSysInfo()
        {
            SystemInfoCtrl names = new SystemInfoCtrl(null, this);
            string mode = names.getTypeStr(SystemInfoCtrl.TYPE_ID_1, "模式");
            string session = names.getTypeStr((int)SystemInfoCtrl.INFO_TYPE.SessionData, "登入資訊");
            return new List<InfoData> {
                new InfoData(mode, names.getNameStr(1, "模式"), "線上"),
                new InfoData(mode, names.getNameStr(2, "帳號"), Environment.UserName),
                new InfoData(session, names.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_WRITE, "寫入權杖"), "一般(1)"),
                new InfoData(session, names.getNameStr((int)SystemInfoCtrl.SESSION_DATA_SN.USER_TOKENS_READ, "讀取權杖"), "一般(1)"),
            };
        }

        public void userLogout() { Console.WriteLine("userLogout"); }
        public void enforceLogout(string reason) { Console.WriteLine("enforceLogout: " + reason); }
        public void userRelogin() { Console.WriteLine("userRelogin"); }
        public void enforceRelogin() { Console.WriteLine("enforceRelogin"); }
        public long getTimeOut() { return timeOutLeft; }
        public void closeForm() { Console.WriteLine("closeForm"); }
    }
}
