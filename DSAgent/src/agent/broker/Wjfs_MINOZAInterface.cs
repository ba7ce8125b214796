/*
 * Supplies the agent's MINOZAInterface. It detects secured files, reports WJFS5 files whose write
 * token differs from the session user's as not secured, encrypts with the user's write token
 * stamped in, decrypts through FileFormat, and forwards icon refresh notices to the socket client.
 * MINOZAInterfaceException carries static code and message strings for its two error cases.
 */
using System;
using MINOZA;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.mode;

using LorviTo.Sockets;

namespace DSAgent.com.lanmeno.dsclient.agent.broker
{
    public class MINOZAInterfaceException : Exception
    {
        // ex-code
        public static String Exception_1 = "1";
        public static String Exception_1_Msg = "user write token is different the file token.";
        public static String Exception_2 = "2";
        public static String Exception_2_Msg = "dst file exist.";

        public String getResString()
        {
            return Message;
        }

        public MINOZAInterfaceException()
            : base("MINOZAInterfaceException")
        {
        }

        public MINOZAInterfaceException(String message)
            : base(message)
        {
        }
    }

    public class Wjfs_MINOZAInterface : MINOZAInterface
    {
        protected int getUserWriteToken()
        {
            return SessionMgr.getInstance().getUserWriteToken();
        }

        public bool isSecuFileEx(string fullname)
        {
            bool b = MINOZA.FileFormat.IsSecuFileEx(fullname);
            if (b)
            {
                // Only WJFS5 files get the token check; other secured formats keep the plain
                // IsSecuFileEx result.
                if (MINOZA.FileFormat.WJFS5.IsSecuFile(fullname))
                {
                    int fileToken = AgentMgr.getInstance().getDSCoreBroker().getFileToken(fullname);
                    // The header token is mapped to a write token; a result of 0 skips the
                    // comparison, so the file counts as secured for every user.
                    fileToken = SessionMgr.GetWriteToken(fileToken);
                    if (0 != fileToken)
                    {
                        int UserWriteToken = getUserWriteToken();
                        if (fileToken != UserWriteToken)
                        {
                            // A write token that differs from the user's makes the file count as
                            // not secured for this user.
                            b = false;
                        }
                    }
                }
            }
            return b;
        }

        public bool encryptFileEx(string privatekey, string src, string dst, bool isBackup)
        {
            DSEncryptor encryptor = new DSEncryptor(src, privatekey);
            encryptor.BackupZip = isBackup;
            // 1048576 bytes is a 1 MiB block size.
            encryptor.DefaultBlockSize = 1048576;
            // The current user's write token is stamped into the file, and isSecuFileEx later
            // compares against it.
            encryptor.TokenId = getUserWriteToken();
            return encryptor.Encrypt();
        }

        public bool decryptFileEx(string privatekey, string src, string dst)
        {
            return FileFormat.DecryptFileEx(privatekey, src, dst);
        }

        public void iconChangeNotify(String fullpath)
        {
            DSSocketClient.IconChangeNotify(fullpath);
        }

        public bool isWarning(Exception ex)
        {
            // Only MINOZAWarning instances count as warnings; any other exception type returns
            // false.
            if (ex is MINOZAWarning) return true;
            return false;
        }
    }
}
