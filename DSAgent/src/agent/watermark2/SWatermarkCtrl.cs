using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.wnjframe3;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    /// <summary>
    /// The CysatoFrames the agent made, by the window each lies over.
    /// </summary>
    public class SWnjFrameCtrl
    {
        private Hashtable frameTable = new Hashtable();

        public SCysatoFrame getCysatoFrameByTargetWnd(IntPtr targetWnd)
        {
            lock (frameTable)
            {
                return frameTable[targetWnd] as SCysatoFrame;
            }
        }

        public void addCysatoFrame(SCysatoFrame frame)
        {
            lock (frameTable)
            {
                frameTable[frame.m_hTargetWnd] = frame;
            }
        }
    }

    /// <summary>
    /// The second screen-watermark engine: on every ScreenWatermarkRepaintInterval (or at once on
    /// triggerUpdate) the desktop's windows are scanned into a window list; when the marked
    /// windows, the windows over them or their watermarks changed, the watermark window is drawn
    /// again. The foreground target's view point follows the mouse (swViewPointCtrl).
    /// </summary>
    public class SWatermarkCtrl
    {
        public static SWatermarkCtrl getInstance()
        {
            return AgentMgr.getInstance().swatermarkCtrl;
        }

        public SWFloatingWindow wmWindow;
        public SWnjFrameCtrl swnjFrameCtrl = new SWnjFrameCtrl();
        public SWViewPointCtrl swViewPointCtrl;
        /// <summary>Watermarks drawn over every marked window after its own.</summary>
        public List<WatermarkInfo> layerWMList = new List<WatermarkInfo>();
        public SWindowList windowList = new SWindowList();

        private Thread thread;
        private bool isWork = false;
        private AutoResetEvent triggerEvent = new AutoResetEvent(false);

        public SWatermarkCtrl()
        {
            swViewPointCtrl = new SWViewPointCtrl(this);
        }

        /// <summary>The policy process of pid when it shows a screen watermark, else null.</summary>
        public ISWPolicyProcess isWatermarkProcess(int pid)
        {
            PolicyProcess pp = PolicyMgr.getInstance().getPolicyProcessByPid(pid);
            if (pp != null && pp.isDisplaySWM())
            {
                return pp;
            }
            return null;
        }

        public void startCtrl()
        {
            if (thread != null)
            {
                return;
            }
            isWork = true;
            swViewPointCtrl.startHandleViewPoint();
            thread = new Thread(new ThreadStart(run));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stopCtrl()
        {
            if (thread == null)
            {
                return;
            }
            isWork = false;
            triggerEvent.Set();
            thread = null;
            swViewPointCtrl.stopHandleViewPoint();
            onUIThread(delegate { if (wmWindow != null && wmWindow.isShown) wmWindow.Hide(); });
        }

        public void triggerUpdate()
        {
            triggerEvent.Set();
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
                    scan();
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

        protected void scan()
        {
            MainWindowScanner scanner = new MainWindowScanner(this);
            scanner.getShowList();
            SWindowList list = scanner.windowList;
            list.prepareSWList();
            list.setSWInfo();
            list.updateSWInfo(windowList);

            bool isBackChange = list.isBackChange(windowList);
            bool isForeChange = list.isForeChange(windowList);
            bool isWatermarkChange = list.isForeWatermarkChange(windowList, isBackChange, isForeChange);
            windowList = list;

            SWMain fore = list.TopLevel.foreSWMain;
            swViewPointCtrl.setViewPoint(fore != null && fore.swViewPointPaint != null, 1d, fore == null ? null : fore.swViewPointPaint);

            if (!list.needDetectScreenWatermark())
            {
                onUIThread(delegate { if (wmWindow != null && wmWindow.isShown) wmWindow.Hide(); });
                return;
            }
            if (isBackChange || isForeChange || isWatermarkChange)
            {
                onUIThread(delegate
                {
                    if (wmWindow == null)
                    {
                        wmWindow = new SWFloatingWindow();
                    }
                    wmWindow.updateWatermark(list);
                });
            }
        }

        protected void onUIThread(DSAgent.Form1.DoVoidFunc func)
        {
            DSAgent.Form1 mainForm = AgentMgr.getInstance().guiCtrl.mainForm;
            if (mainForm != null && mainForm.IsHandleCreated)
            {
                mainForm.clickMenu(func);
            }
        }

        public void dumpFile(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Screen Watermark ==================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg(String.Format("{0, -25} {1}", "Enable:", AgentDebugConfig.watermark_AgentEnableSW == 1));
            dumpFile.dumpMsg(String.Format("{0, -25} {1}", "Running:", thread != null));
            windowList.dumpTargetWindow(dumpFile);
        }
    }
}
