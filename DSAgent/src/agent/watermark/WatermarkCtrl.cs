using System;
using System.Drawing;
using System.Threading;
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark.wnd;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.watermark;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
    /// <summary>
    /// The watermark shown behind the policy processes' windows when the whole screen is marked.
    /// </summary>
    public class BackgroundWMTemplate
    {
        private WatermarkInfo wmInfo = null;

        public void setWMInfo(WatermarkInfo info)
        {
            wmInfo = (info == null) ? null : WMInfoUtil.getInstance().cloneWatermarkInfo(info);
        }

        public WatermarkInfo getWMInfo()
        {
            return wmInfo;
        }
    }

    /// <summary>
    /// The screen watermark of the first engine: while policy processes ask for it, the windows
    /// to mark are found (WndCtrl_New2) on every ScreenWatermarkRepaintInterval, or at once on
    /// triggerUpdateWatermark, and the watermark window is drawn over them. Runs in the agent's
    /// UI thread for the window itself.
    /// </summary>
    public class WatermarkCtrl
    {
        public WatermarkWindow wmWindow;
        public WndCtrl_New2 wndCtrl;
        public BackgroundWMTemplate backgroundWMTemplate = new BackgroundWMTemplate();

        private Thread thread;
        private bool isWork = false;
        private AutoResetEvent triggerEvent = new AutoResetEvent(false);

        public WatermarkCtrl()
        {
            wmWindow = new WatermarkWindow();
            wndCtrl = new WndCtrl_New2(wmWindow);
        }

        public void startCtrl()
        {
            if (thread != null)
            {
                return;
            }
            isWork = true;
            thread = new Thread(new ThreadStart(run));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stopCtrl()
        {
            isWork = false;
            triggerEvent.Set();
            thread = null;
            onUIThread(delegate { if (wmWindow.isShown) wmWindow.Close(); });
        }

        /// <summary>
        /// A policy process's watermark changed: the engine that runs draws again now.
        /// </summary>
        public void triggerUpdateWatermark()
        {
            triggerEvent.Set();
            AgentMgr.getInstance().swatermarkCtrl.triggerUpdate();
        }

        protected void run()
        {
            while (isWork)
            {
                triggerEvent.WaitOne(ConfigListCtrl.getInstance().ScreenWatermarkRepaintInterval);
                if (!isWork)
                {
                    break;
                }
                try
                {
                    updateWatermark();
                }
                catch (Exception e)
                {
                    if (AgentDebugConfig.watermark_Debug == 1)
                    {
                        DebugConsole.writeException(e);
                    }
                    Logger.getInstance().logException(e);
                }
            }
        }

        protected void updateWatermark()
        {
            if (!PolicyMgr.getInstance().haveDisplayWatermarkProcess())
            {
                hideWatermark();
                return;
            }
            wndCtrl.getShowList();
            if (wndCtrl.showList.Count == 0)
            {
                hideWatermark();
                return;
            }
            ScreenWatermark sw;
            if (wndCtrl.screenWMType == 1)
            {
                WatermarkInfo info = backgroundWMTemplate.getWMInfo();
                if (info == null)
                {
                    info = SessionMgr.getInstance().screenWatermark;
                }
                if (info == null || info.Text == null || info.Text.Length == 0)
                {
                    hideWatermark();
                    return;
                }
                FullScreenSW fsw = new FullScreenSW(wmWindow);
                fsw.frameSW = FrameSW.factoryFrameSWByWatermarkInfo(info);
                fsw.frameSW.initFrameSWByWMInfo(info);
                fsw.frameSW.prepareWatermark(null);
                sw = fsw;
            }
            else
            {
                sw = new ScreenWatermark(wmWindow);
            }
            sw.showList = wndCtrl.showList;
            sw.hidenList = wndCtrl.hidenList;
            wmWindow.watermark = sw;
            onUIThread(delegate
            {
                if (!wmWindow.isShown)
                    wmWindow.Show();
                else
                    wmWindow.updateWatermark();
            });
        }

        protected void hideWatermark()
        {
            onUIThread(delegate { if (wmWindow.isShown) wmWindow.Hide(); });
        }

        protected void onUIThread(Form1.DoVoidFunc func)
        {
            Form1 mainForm = AgentMgr.getInstance().guiCtrl.mainForm;
            if (mainForm != null && mainForm.IsHandleCreated)
            {
                mainForm.clickMenu(func);
            }
        }

        public void dumpScreenWatermark()
        {
            DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "Screen-Watermark", wndCtrl.screenWMType == 1 ? "全螢幕" : (wndCtrl.screenWMType == 2 ? "應用程式視窗" : "無")));
            DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "Shown", wmWindow.isShown));
            int i = 0;
            foreach (ShowRectangle sr in wndCtrl.showList)
            {
                String pp = sr.policyProcess == null ? "" : sr.policyProcess.processName + "/" + sr.policyProcess.pid;
                DebugConsole.debug(DebugConsole.debugColor, String.Format("({0}) Wnd[{1}] {2} Fore:{3} ({4})", i++, sr.windowWnd.ToString("X8"), sr.window, sr.isForeWindowWnd, pp));
                foreach (Rectangle c in sr.clientList)
                {
                    DebugConsole.debug(DebugConsole.debugColor, "      " + c);
                }
            }
            if (wndCtrl.hidenList_DebugString != null && wndCtrl.hidenList_DebugString.Length != 0)
            {
                DebugConsole.debug(DebugConsole.debugColor, wndCtrl.hidenList_DebugString);
            }
        }
    }
}
