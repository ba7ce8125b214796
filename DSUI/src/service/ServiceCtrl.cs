using System;
using System.ServiceProcess;
using System.Threading;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.service
{
    /// <summary>
    /// The front end's calls to the DS Update Service (Global.DSUpdateServiceName): waiting at
    /// start until it runs, and asking it to install a downloaded client update.
    /// </summary>
    public class ServiceCtrl
    {
        /// <summary>
        /// The service, or null when the service manager has none of that name (or none at all).
        /// </summary>
        protected ServiceController findDSUpdateService()
        {
            try
            {
                foreach (ServiceController sc in ServiceController.GetServices())
                {
                    if (sc.ServiceName == Global.DSUpdateServiceName || sc.DisplayName == Global.DSUpdateServiceName)
                    {
                        return sc;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return null;
        }

        /// <summary>
        /// 0 once the service runs, -1 when there is no such service, -2 when it does not run within
        /// the timeout.
        /// </summary>
        public int waitForDSUpdateServiceReady(TimeSpan timeout)
        {
            ServiceController sc = findDSUpdateService();
            if (sc == null)
            {
                return -1;
            }
            try
            {
                sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                return 0;
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                return -2;
            }
        }

        /// <summary>
        /// As waitForDSUpdateServiceReady, with a waiting dialog whose cancel button ends the wait
        /// as a timeout (-2).
        /// </summary>
        public int waitForDSUpdateServiceReady_CanCancel(TimeSpan timeout)
        {
            ServiceController sc = findDSUpdateService();
            if (sc == null)
            {
                return -1;
            }
            WaitingCancelForm wcForm = GUICtrl.getInstance().showWaitingCancelForm(GUICtrl.getInstance().getResString("InfoMsg_ServiceCtrl_Msg1"));
            try
            {
                DateTime end = DateTime.Now + timeout;
                while (DateTime.Now < end)
                {
                    sc.Refresh();
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        return 0;
                    }
                    if (wcForm != null && wcForm.isCancel)
                    {
                        return -2;
                    }
                    Thread.Sleep(500);
                }
                return -2;
            }
            finally
            {
                GUICtrl.getInstance().closeWaitingCancelForm(wcForm);
            }
        }

        protected void executeCommand(int command)
        {
            ServiceController sc = findDSUpdateService();
            if (sc == null)
            {
                Logger.getInstance().logMsg("[ServiceCtrl] 找不到 " + Global.DSUpdateServiceName + ", 無法執行命令 " + command + ".");
                return;
            }
            try
            {
                sc.ExecuteCommand(command);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// The service installs the downloaded update and shows its progress.
        /// </summary>
        public void installPatchFile()
        {
            executeCommand(Global.PS_CMD_InstallPatchFile);
        }

        public void installPatchFile_NoGUI()
        {
            executeCommand(Global.PS_CMD_InstallPatchFile_NoGUI);
        }
    }
}
