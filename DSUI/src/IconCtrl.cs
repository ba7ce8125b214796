/*
 * Blinks the tray icon for incoming messages; initIconCtrl must run first, since every other
 * method uses the worker it creates and starts.
 */
using System;
namespace DSUI.com.lanmeno.dsclient.ui
{
    public class IconCtrl
    {
        public IconWorkerThread inMsgWorkerThread;
        private bool isInMsg = false;
        public IconCtrl()
        {
        }
        public void initIconCtrl()
        {
            inMsgWorkerThread = new IconWorkerThread();
            inMsgWorkerThread.setIcons(new String[] { "InMsgIcon1", "InMsgIcon2" });
            inMsgWorkerThread.newThread();
        }
        public void notifyInMsg()
        {
            // Repeated notifications while already flagged do nothing, so the worker is signalled
            // once per message run.
            if (!isInMsg)
            {
                isInMsg = true;
                inMsgWorkerThread.startWorker();
            }
        }
        public void cleanInMsg()
        {
            inMsgWorkerThread.stopWorker();
            // Restores the default icon at once, without waiting for the worker to end its loop.
            GUICtrl.getInstance().setNotifyIconIcon();
            isInMsg = false;
        }
        public void clickNotifyIcon()
        {
            if (isInMsg)
            {
                GUICtrl.getInstance().menuHistoryServerEvent();
            }
        }
    }
}
