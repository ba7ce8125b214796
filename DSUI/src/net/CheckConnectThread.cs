/*
 * Checks whether a server answers, optionally behind a cancellable waiting dialog. startCheck runs
 * checkConnect on a new thread, then polls every 50 ms until that thread sets isComplete or the
 * user cancels the dialog. The worker stores the outcome in isConnect. The dialog's cancel state
 * is copied into isCancel before the dialog is closed, so callers read isConnect and isCancel
 * after startCheck returns.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.form;
using DSDebug = DSUI.com.lanmeno.dsclient.ui.DSDebug;
using System.Threading;

namespace DSUI.com.lanmeno.dsclient.ui.net
{
    public class CheckConnectThread 
    {        
        /// <summary>
        /// Set by the worker thread and polled by startCheck; it becomes true only after isConnect
        /// holds the result.
        /// </summary>
        public bool isComplete = false;
        public string ip;
        public int port;
        public string webPath;
        public bool isConnect;        

        public bool isShowMsg;
        /// <summary>
        /// Created only when isShowMsg is true. While it is null, startCheck waits until the check
        /// finishes, with no way to cancel.
        /// </summary>
        WaitingCancelForm wcForm;
        public bool isCancel;

        public CheckConnectThread(string ip, int port, string webPath, bool isShowMsg)
        {
            this.ip = ip;
            this.port = port;
            this.webPath = webPath;
            this.isShowMsg = isShowMsg;
        }
        
        public void startCheck()
        {
            if (isShowMsg)
            {
                wcForm = GUICtrl.getInstance().showWaitingCancelForm("");
                wcForm.CancelImmediate = true;
                
                string msg = String.Format(
                    GUICtrl.getInstance().getResString("InfoMsg_NetCtrl_Msg7"),
                    ip, port);

                wcForm.setMsg(msg);
            }

            GUICtrl.getInstance().newThread(new ThreadStart(this.checkConnect)).Start();
            while (!isComplete)
            {
                if (wcForm != null)
                {
                    if (wcForm.isCancel)
                    {
                        // Leaving on cancel returns without waiting for the worker, which keeps
                        // running and may still set isConnect later.
                        break;
                    }
                }

                System.Threading.Thread.Sleep(50);
            }

            if (wcForm != null)
            {
                isCancel = wcForm.isCancel;
                GUICtrl.getInstance().closeWaitingCancelForm(wcForm);
            }
        }

        protected void checkConnect()
        {
            isComplete = false;
            isConnect = IsNetworkAlive();
            isComplete = true;
        }

        protected bool IsNetworkAlive()
        {
            try
            {
                // Any exception from the post counts as unreachable; only a doPost that completes
                // yields true.
                IsAliveAPI api = new IsAliveAPI(ip, port, webPath);
                api.doPost();
                return true;
            }
            catch (Exception ex)
            {
                DSDebug.getInstance().logDebug("NetCtrl.IsNetworkAlive", 
                    "can not connect to (" + ip + ":" + port +")." );
                // The full exception is logged only in debug mode; otherwise only the address line
                // is recorded.
                if (DSSettingCtrl.getInstance().isDebug())
                {                    
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                }
                return false;
            }
        }
    }
}
