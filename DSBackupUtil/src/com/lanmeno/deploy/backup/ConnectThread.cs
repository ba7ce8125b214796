/*
 * Runs an FTP connection attempt on a background STA thread while a cancellable waiting dialog is
 * shown, and a second thread polls that dialog to abandon the attempt. On success the connected
 * client and a fresh root directory node go into the shared DataModel and the GUI is notified. On
 * failure the exception is shown unless the user already cancelled. The isEnd flag set at the end
 * of run is what stops the polling loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;
using FluentFTP;
using DSDeployShared.com.lanmeno.dsdeploy.backup;

namespace DSBackupUtil.com.lanmeno.deploy.backup
{
    public class ConnectThread
    {
        WaitingCancelForm wcform;
        BackupFtpCtrl bfCtrl;
        bool isEnd;
        Exception connectEx;
        Thread connectThread;
        public ConnectThread(BackupFtpCtrl ctrl)
        {
            bfCtrl = ctrl;
        }

        public int startConnect()
        {
            connectThread = new Thread(() => { run(); });
            connectThread.ApartmentState = ApartmentState.STA;
            connectThread.Start();
            new Thread(() => { checkCancel(); }) { ApartmentState = ApartmentState.STA }.Start();
            // The result is 0 whenever the threads start; the connection outcome arrives later
            // through event_connected or the exception output.
            return 0;
        }

        public void run()
        {
            // The dialog is created on this worker thread, so checkCancel sees it only after this
            // assignment and polls on until then.
            wcform = GUICtrl.getInstance().dsFormLib.showWaitingCancelForm(GUICtrl.getInstance().mainForm, "Connect to " + bfCtrl.ftpHost + ":" + bfCtrl.ftpPort + " ...");

            try
            {
                DataModel.getInstance().ftpClient = bfCtrl.connectFtpClient();
                DataModel.getInstance().ftpRoot = new com.lanmeno.deploy.backup.form.FtpFileSystemInfo(null);
                GUICtrl.getInstance().event_connected();
            }
            catch (Exception ex)
            {
                if (wcform != null && !wcform.IsCancel)
                {
                    GUICtrl.getInstance().mainForm.outputException(ex);
                }
            }

            // After a cancel, closing the dialog is left to checkCancel so the dialog is not
            // closed twice here.
            if (wcform != null && !wcform.IsCancel)
            {
                GUICtrl.getInstance().dsFormLib.closeWaitingCancelForm(wcform);
                wcform = null;
            }
            isEnd = true;
        }

        public void checkCancel()
        {
            // Polls every 100 ms; if run finishes first, isEnd ends the loop quietly without any
            // message.
            while (!isEnd)
            {
                if (wcform != null && wcform.IsCancel)
                {
                    GUICtrl.getInstance().dsFormLib.closeWaitingCancelForm(wcform);
                    try { this.connectThread.Abort(); } catch (Exception) { }

                    GUICtrl.getInstance().dsFormLib.showSystemMsgBox(GUICtrl.getInstance().mainForm, "Canceled connect to the " + bfCtrl.ftpHost + ":" + bfCtrl.ftpPort + ".");
                    return;
                }
                Thread.Sleep(100);
            }
        }
    }
}
