/*
 * Holds the backup tool's shared state: the backup server ini settings, the FTP controller
 * configured from them, the live FtpClient and the root of the browsed FTP tree. It is reached
 * through GUICtrl's single dataModel instance, not through a static of its own. initDataModel must
 * run before the other methods because they use backupFtpCtrl. Every reload disconnects first, and
 * connect also disconnects before starting a ConnectThread that later fills ftpClient and ftpRoot.
 */
using System;
using System.Threading;
using DSBackupUtil.com.lanmeno.deploy.backup;
using DSBackupUtil.com.lanmeno.deploy.backup.form;
using DSDeployShared.com.lanmeno.dsdeploy.backup;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using FluentFTP;

namespace DSBackupUtil.com.lanmeno.deploy.backup
{
    public class DataModel
    {
        public BackupServerCtrl bsIni;

        public static DataModel getInstance()
        {
            return GUICtrl.getInstance().dataModel;
        }

        public BackupFtpCtrl backupFtpCtrl;

        public FtpClient ftpClient;

        public FtpFileSystemInfo ftpRoot;
        
        public void initDataModel()
        {
            // The debug listener routes FTP trace output to the main form; it is set before the
            // controller is created and tracing is switched on.
            BackupFtpCtrl.TraceDebug = new DebugTraceListener();
            backupFtpCtrl = new BackupFtpCtrl();
            bsIni = BackupServerCtrl.getInstance();

            backupFtpCtrl.loadFromBackupServerIni(bsIni);
            backupFtpCtrl.Trace = true;
        }

        /// <summary>
        /// BackupServerIni를 수정하였을때 호출되는 event처리
        /// </summary>
        public void afterBackupServerIniUpdate()
        {
            backupFtpCtrl.loadFromBackupServerIni(bsIni);
            backupFtpCtrl.Trace = true;
        }

        /// <summary>
        /// ini file을 reload 할때
        /// FTP Connector도 reload 한다.
        /// </summary>
        public void reloadBackupServerIni()
        {
            // Disconnecting first clears ftpClient and tells the form, so the next connect uses
            // the reloaded settings.
            this.disconnect();

            bsIni = BackupServerCtrl.reloadInstance();
            backupFtpCtrl.loadFromBackupServerIni(bsIni);
            backupFtpCtrl.Trace = true;
        }

        public void reloadBackupServerIni(string filename)
        {
            this.disconnect();

            bsIni = BackupServerCtrl.reloadInstance(filename);
            backupFtpCtrl.loadFromBackupServerIni(bsIni);
            backupFtpCtrl.Trace = true;
        }

        public int connect()
        {
            this.disconnect();

            ConnectThread c = new ConnectThread(this.backupFtpCtrl);
            // startConnect returns 0 once its threads start, so this returns 0 before the
            // connection has succeeded or failed.
            int retValue = c.startConnect();
            if (retValue != 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Walks the path one segment at a time from ftpRoot, expanding each node in the form
        /// before its children are searched. For example, if "/a/b/c" is requested and b has no
        /// child c, node b is returned with isfind false. Empty segments are skipped, so "/"
        /// returns the root with isfind true.
        /// </summary>
        public FtpFileSystemInfo gotoFtpPath(String path, ref bool isfind)
        {
            isfind = false;
            if (ftpRoot == null)
            {
                return null;
            }
            FtpFileSystemInfo f = ftpRoot;
            GUICtrl.getInstance().mainForm.expendFtpFileSystemInfo(f);
            foreach (String d in path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                FtpFileSystemInfo ff = null;
                foreach(FtpFileSystemInfo x in f.children)
                {
                    if (x.Name == d)
                    {
                        ff = x; break;
                    }
                }
                if (ff == null)
                {
                    return f;
                }
                f = ff;
                GUICtrl.getInstance().mainForm.expendFtpFileSystemInfo(f);
            }

            isfind = true;
            return f;
        }

        public void disconnect()
        {
            if (this.ftpClient != null)
            {
                FtpClient closeClient = this.ftpClient;
                // Disconnect runs on its own thread so the caller does not wait on the server; the
                // local copy keeps that client reachable after the field is cleared.
                Thread t = new Thread(() => { closeClient.Disconnect(); });
                t.Start();

                this.ftpClient = null;
            }
            // The form is notified even when no client was connected.
            GUICtrl.getInstance().event_disconnected();
        }
        
        public void saveBackupServerIni(String filename, bool isEncrypt)
        {
            // The new file name stays on the ini object after writing, so later saves default to
            // it.
            bsIni.iniFileName = filename;
            FileCtrl fc = new FileCtrl();
            // Encryption is chosen by swapping the writer: DESFileCtrl when isEncrypt is true,
            // plain FileCtrl otherwise.
            if (isEncrypt)
            {
                fc = new DESFileCtrl();
            }
            bsIni.writeIni(fc);
        }
    }
}
